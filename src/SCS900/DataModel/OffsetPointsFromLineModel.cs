/*
 * Generates a list of points along an alignment, shifted by the model's horizontal offset and,
 * optionally, its vertical offset, and shows them as red points on the plan. The creation method
 * and interval are set through properties that raise a data-changed notification only when the
 * value actually changes. CreateOffsetPoints then rebuilds the list from those settings. The state
 * and readiness checks, the single Point and the Points list all read that same list, and Reset or
 * Undo empties it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
	public class OffsetPointsFromLineModel : BaseLineStationOffsetModel
	{
		private List<IGCPoint>   m_offsetPoints;
		private PointCreationType m_pointCreationType;
		private double           m_pointInterval;

		#region Properties
		/// <summary>
		/// Returns true if this model is in initial state.
		/// </summary>
		public override bool IsIntialState
		{
			get
			{
				return m_offsetPoints.Count <= 0;
			}
		}

		/// <summary>
		/// Returns true if the model is ready to commit the result.
		/// </summary>
		public override bool IsReadyToSave
		{
			get
			{
				return m_offsetPoints.Count > 0;
			}
		}

        
		public override IGCPoint Point
		{
			get
			{
				// Gives the first generated point, or null while the list is empty.
				return m_offsetPoints.Count > 0 ? m_offsetPoints[0] : null;
			}
		}
            
		public List<IGCPoint> Points 
		{ 
			get 
			{ 
				return m_offsetPoints; 
			}
		}

		public PointCreationType PointCreationMethod 
		{ 
			get 
			{ 
				return m_pointCreationType; 
			}
			set
			{
				if (m_pointCreationType == value)
				{
					return;
				}
				m_pointCreationType = value;
				NotifyDataChanged();
			}
		}
		public double PointInterval 
		{ 
			get 
			{ 
				return m_pointInterval; 
			}
			set
			{
				if (m_pointInterval == value)
				{
					return;
				}
				m_pointInterval = value;
				NotifyDataChanged();
			}
		}
		#endregion

		#region Constructor
        public OffsetPointsFromLineModel(AlignmentSelectionModel alignmentSelectionModel) : base (alignmentSelectionModel)
		{
			// The defaults are nodes plus interval with a zero interval, so CreateOffsetPoints
			// returns false until a positive interval is set or nodes-only is chosen.
			m_pointCreationType = PointCreationType.LineNodesAndInterval;
			m_offsetPoints      = new List<IGCPoint>();
			m_pointInterval     = 0.0;
		}
		#endregion

		public override void Reset()
		{
			m_offsetPoints.Clear();
		}

		public override void Undo()
		{
			Reset();
		}

		public bool CreateOffsetPoints(WorkflowCommand command, Action updateProgress, Action finishCallback)
		{
			if (m_offsetPoints.Count > 0)
			{
				Reset();
			}

			// An interval is needed only when points are spaced along the line; nodes-only runs
			// with any interval. Example: an interval of 0 with LineNodesAndInterval returns false
			// and leaves the list empty.
			if (!(PointInterval > 0.0 || PointCreationMethod == PointCreationType.LineNodesOnly))
			{
				return false;
			}

			SCS900PolyAlignment polyAlignment = Alignment as SCS900PolyAlignment;
			// Only poly alignments produce points. For any other alignment the list stays empty,
			// yet the finish callback still runs and true is returned.
			if (polyAlignment != null)
			{
				// The vertical offset is passed as 0 when offsets are not in use. A failed
				// parameter setup returns false without calling the finish callback.
				if (!polyAlignment.SetParameters(HOffset, ShouldUseOffset ? VOffset : 0, Alignment.StartStationPoint.Station, true))
				{
					return false;
				}
				polyAlignment.StationInterval = PointInterval;

				List<NLLocation> locations = new List<NLLocation>();
				if (PointCreationMethod == PointCreationType.LineNodesOnly)
				{
					polyAlignment.ComputeNodePoints(locations);
				}
				else
				{
					polyAlignment.ComputeLinePoints(locations);
				}

				for (int i = 0; i < locations.Count; ++i)
				{
					// Without offsets, the computed height is replaced by the model's Elevation,
					// and only x and y are kept.
					m_offsetPoints.Add(new LocationPoint(ShouldUseOffset ? locations[i] : new NLLocation(locations[i].x, locations[i].y, Elevation)));
					// Progress is reported on the first point and on every hundredth after it
					// (indices 0, 100, 200 and so on), and only when both a command and a callback
					// are given.
					if (i % 100 == 0 && command != null && updateProgress != null)
					{
						updateProgress();
					}
				}
			}

			if (finishCallback != null)
			{
				finishCallback();
			}
			return true;
		}

		public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
		{
			List<IMapObject> mapObjects = new List<IMapObject>();
			foreach (IGCPoint point in m_offsetPoints)
			{
				mapObjects.Add(CreateSelectedPlanMapPointObject(point, Color.Red, UI));
			}
			return mapObjects;
		}

		public override Report GenerateReport()
		{
			return null;
		}

        public enum PointCreationType
        {
            LineNodesAndInterval,
            LineNodesOnly,
        }
    }
}
