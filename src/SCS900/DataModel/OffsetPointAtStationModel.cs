/*
 * Computes a point at a chosen station and horizontal offset from an alignment, together with a
 * design point on the alignment at zero offset. CreateStationOffsetPoint fills both points. The
 * offset point's being null is what IsIntialState and IsReadyToSave report, so the model is ready
 * to save only after a successful create. Reset and Undo clear both points but keep the station.
 * Changing Station only raises a data change and does not recompute the points, so
 * CreateStationOffsetPoint must run again. GetPlanMapObjects draws the points only once they
 * exist.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Offset Point At Station data model
    /// </summary>
    public class OffsetPointAtStationModel : BaseLineStationOffsetModel
    {
        #region Private fields

        /// <summary>
        /// Computed offset point; null until CreateStationOffsetPoint succeeds and again after
        /// Reset.
        /// </summary>
        private IGCPoint m_point;
        /// <summary>
        /// Location on the alignment at the station with zero offset; the offset point is measured
        /// from it and the map draws a line from it.
        /// </summary>
        private IGCPoint m_designPoint;
        /// <summary>
        /// Station to compute at, starting from the alignment's start station.
        /// </summary>
        private double m_station;

        #endregion

        #region Properties

        public override bool IsIntialState
        {
            get { return m_point == null; }
        }

        public override bool IsReadyToSave
        {
            get { return m_point != null; }
        }

        public override IGCPoint Point
        {
            get { return m_point; }
        }

        public double Station
        {
            get { return m_station; }
            set 
            {
                // An unchanged value returns early, so no data-change notification is raised.
                if (m_station == value)
                {
                    return;
                }
                m_station = value;
                NotifyDataChanged();
            }
        }

        #endregion

        #region Constructor

        public OffsetPointAtStationModel(AlignmentSelectionModel alignmentSelectionModel)
            : base(alignmentSelectionModel)
        {
            m_station = alignmentSelectionModel.Alignment.StartStationPoint.Station;
            m_point = null;
            m_designPoint = null;
        }

        #endregion

        #region Public methods

        public override void Reset()
        {
            m_point = null;
            m_designPoint = null;
        }

        public override void Undo()
        {
            Reset();
        }

        /// <summary>
        /// Create Offset Point At Station
        /// </summary>
        /// <returns>True if it's created successfully</returns>
        public bool CreateStationOffsetPoint()
        {
            if (m_point != null)
            {
                Reset();
            }

            // If the zero-offset location is invalid, this returns false with both points null,
            // leaving the model in its initial state.
            NLLocation loc = Alignment.GetOffsetLocToOriginal(m_station, 0);
            if (!loc.IsValid())
            {
                return false;
            }
            m_designPoint = new LocationPoint(loc);

            m_point = null;
            NLLocation newLoc = null;
            // A poly alignment gets corner handling and takes its elevation from the vertical
            // offset; any other alignment takes its elevation from the road cross-section.
            SCS900PolyAlignment alignment = Alignment as SCS900PolyAlignment;

            if (alignment != null)
            {
                double angle, leftOffset;
                CornerType cornerType;
                double vOffset = ShouldUseOffset ? VOffset : 0;
                // Passes the vertical offset only when ShouldUseOffset is on, before the corner
                // test and the offset lookup below use the alignment.
                alignment.SetParametersIfDifferent(0, vOffset, Alignment.StartStationPoint.Station, true);
                // At a corner the point is traversed from the design point along the returned
                // angle by the absolute HOffset, with no height change, instead of using the
                // alignment's own offset lookup.
                if (alignment.IsCorner(m_station, HOffset, true, out angle, out leftOffset, out cornerType))
                {
                    newLoc = m_designPoint.Location.Traverse3D(angle, System.Math.Abs(HOffset), 0);
                }
                else
                {
                    newLoc = alignment.GetOffsetLocToOriginal(m_station, HOffset);
                }

                // Without offsets the height is forced to Elevation; with offsets the height the
                // alignment returned is kept.
                if (!ShouldUseOffset && newLoc.z != Elevation)
                {
                    newLoc = new NLLocation(newLoc.x, newLoc.y, Elevation);
                }
            }
            else
            {
                newLoc = Alignment.GetOffsetLocToOriginal(m_station, HOffset);
                double elevation;
                // With offsets, the height is the cross-section surface grade at the design point,
                // using the road settings' subgrade and offset type, plus VOffset; for example,
                // grade 100.0 and VOffset 0.5 give 100.5.
                if (ShouldUseOffset)
                {
                    ShapeOffsetType roadOffsetType = (ShapeOffsetType)StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;
                    double subgrade = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
                    elevation = Alignment.GetSurfaceGradeFromXSection(m_designPoint.Location, subgrade, roadOffsetType) + VOffset;
                }
                else
                {
                    elevation = Elevation;
                }

                if (newLoc.z != elevation)
                {
                    newLoc = new NLLocation(newLoc.x, newLoc.y, elevation);
                }
            }

            m_point = new LocationPoint(newLoc);
            return true;
        }

        /// <summary>
        /// Returns an empty list until a point exists. A station before the start or past the end
        /// of the alignment also gets a blue line from that end of the alignment to the design
        /// point.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(UI.IGCUIFactory UI)
        {
            List<IMapObject> ret = new List<IMapObject>();

            if (m_point != null)
            {
                if (m_station < Alignment.StartStationPoint.Station)
                {
                    ret.Add(CreateMapLineObject(Alignment.StartStationPoint.Point, m_designPoint.Location, System.Drawing.Color.Blue, false, 2));
                }
                else if (m_station > Alignment.EndStationPoint.Station)
                {
                    ret.Add(CreateMapLineObject(Alignment.EndStationPoint.Point, m_designPoint.Location, System.Drawing.Color.Blue, false, 2));
                }

                ret.Add(CreateSelectedPlanMapPointObject(m_designPoint, System.Drawing.Color.Blue, UI));

                ret.Add(CreateSelectedPlanMapPointObject(m_point, System.Drawing.Color.Red, UI));
                ret.Add(CreateMapLineObject(m_designPoint.Location, m_point.Location, System.Drawing.Color.Red,true, 2));
            }

            return ret;
        }

        public override Report GenerateReport()
        {
            return null;
        }

        #endregion
    }
}
