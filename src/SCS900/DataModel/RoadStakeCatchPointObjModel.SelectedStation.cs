/*
 * Supplies the slopes used for catch-point work on the current cross-section and limits map-object
 * creation to the station the user selected. AllSlopesForCatch takes its slopes from a setting.
 * The two map-object iterators pass through to CreateMapObjects only when the working station
 * equals the selected station.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using IXSectionSlope = Brimeto.SCS900.Framework.Data.IXSectionSlope;

namespace Brimeto.SCS900.DataModel
{
	public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel
	{
		public IEnumerable<IXSectionSlope> AllSlopesForCatch
		{
			get
			{
				IGCXSection currentXSection = WorkingXSection;
				if (currentXSection == null)
				{
					yield break;
				}
				// The source is chosen each time the property is enumerated. If the
				// outer-segment-as-tie setting is on and user-defined slopes exist, those slopes
				// are yielded; otherwise the design and tie slopes of the working cross-section
				// are yielded.
				if (StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue && m_UserDefinedSlopes != null)
				{
					foreach (var slope in m_UserDefinedSlopes)
					{
						yield return slope;
					}
				}
				else
				{
					// ToList takes a copy of the slopes before the first one is yielded.
					foreach (var slope in WorkingXSection.GetSlopes((uint)SlopeType.DESIGN_AND_TIE).ToList())
					{
						yield return slope;
					}
				}
			}
		}

		private IEnumerable<IMapObject> CreateMapObjectsForSelectedStation(NLLocation location,
			IGCUIFactory uiFactory,
			bool bSelection,
			bool bShowCatch)
		{
			// A station difference within the zero-distance tolerance counts as the same station,
			// and any other station yields nothing. Because this is an iterator, the check runs
			// when the caller enumerates, not when the method is called.
			if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
			{
				yield break;
			}
			foreach (IMapObject mapObject in CreateMapObjects(location, uiFactory, bSelection, bShowCatch))
			{
				yield return mapObject;
			}
		}

		private IEnumerable<IMapObject> CreateMapObjectsForSelectedStation(NLLocation location,
			IGCUIFactory uiFactory,
			bool bSelection,
			NLLocation locTangent)
		{
			if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
			{
				yield break;
			}
			foreach (IMapObject mapObject in CreateMapObjects(location, uiFactory, bSelection, locTangent))
			{
				yield return mapObject;
			}
		}
	}
}
