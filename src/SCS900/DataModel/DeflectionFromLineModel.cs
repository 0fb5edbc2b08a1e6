/*
 * Computes a point at a deflection angle from an alignment at the selected station.
 * CreateDeflectionPoint takes the station point as the line point and finds the azimuth toward a
 * location offset from the alignment there. It adds DeflectionAngle, moves |HOffset| along that
 * heading, then sets the height from the offset or the elevation. Any input change resets the
 * model and clears the result, so CreateDeflectionPoint has to run again. GetPlanMapObjects draws
 * the result and, for a station outside the alignment's range, a line to the nearest end.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using System.Collections.Generic;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.DataModel
{
    public class DeflectionFromLineModel : BaseLineStationOffsetModel
    {
        #region private members

        private IGCPoint m_point;
        private IGCPoint m_linePoint;
        private double m_deflectionAngle;

        #endregion

        #region Properties

        public override bool IsIntialState
        {
            // The initial state and ready to save both depend only on whether a point has been
            // computed.
            get { return (m_point == null); }
        }

        public override bool IsReadyToSave
        {
            get { return (m_point != null); }
        }

        public override IGCPoint Point
        {
            get
            {
                return m_point;
            }
        }

        public double DeflectionAngle
        {
            get { return m_deflectionAngle; }
            set
            {
                if (m_deflectionAngle == value)
                    return;
                m_deflectionAngle = value;
                NotifyDataChanged();
            }
        }

        #endregion

        #region Constructors

        public DeflectionFromLineModel(AlignmentSelectionModel alignmentSelectionModel):base (alignmentSelectionModel)
        {
            m_point = null;
            // Defaults to a right angle, Math.PI/2 radians, adjusted for grid direction. This goes
            // through the setter, so it also triggers a Reset.
            DeflectionAngle = Formatters.Instance.AdjustForGridDirection(Math.PI/2D);
            m_linePoint = null;
        }

        #endregion

        #region public implementation

        public override void Reset()
        {
            // Clears the line point together with the result, so m_point and m_linePoint are
            // always both set or both null.
            m_point = null;
            m_linePoint = null;
        }

        public override void Undo()
        {
            this.Reset();
        }

        public bool CreateDeflectionPoint()
        {
            Double Azimuth;
            NLLocation loc;
            double elevation;
            if (m_point != null)
                Reset();
            m_linePoint = new LocationPoint(m_alignmentSelectionModel.StationPoint.Point);
            // The reference location is offset from the alignment at the same station. When
            // HOffset is effectively zero, 10 is used so the reference differs from the line point
            // and the azimuth to it is defined.
            NLLocation LocationOnLine = Alignment.GetOffsetLocToOriginal(m_alignmentSelectionModel.StationPoint.Station, NLMath.IsZeroDistance(HOffset) ? 10D : HOffset);
            m_linePoint.Location.Inverse(LocationOnLine, out Azimuth);
            // For example, an azimuth of 0 to the reference with the default π/2 deflection gives
            // a heading of π/2.
            Azimuth = Azimuth + DeflectionAngle;
            // The distance is unsigned. A negative HOffset chooses its side only through the
            // reference location above: at -5 the reference lies on the negative side, and the
            // point is 5 units along the deflected heading.
            loc = m_linePoint.Location.Traverse2D(Azimuth, Math.Abs(HOffset));
            // In offset mode, a poly alignment keeps the traversed z. Other alignments take the
            // surface grade from the cross-section at the line point, using the stakeout subgrade
            // and offset type settings.
            if (ShouldUseOffset)
            {
                SCS900PolyAlignment alignment = Alignment as SCS900PolyAlignment;
                if (alignment != null)
                {
                    elevation = loc.z;
                }
                else
                {
                    elevation = Alignment.GetSurfaceGradeFromXSection(m_linePoint.Location, StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue, (ShapeOffsetType)StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue);
                }
                // The vertical offset is added only when a grade was found and the offset is
                // nonzero.
                if (elevation != NullValue && VOffset != 0.0)
                    elevation += VOffset;
                if(elevation!=loc.z)
                loc = new NLLocation(loc.x, loc.y, elevation);
            }
            else
                loc = new NLLocation(loc.x, loc.y, Elevation);
            m_point = new LocationPoint(loc);

            // Always returns true.
            return true;
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> Result = new List<IMapObject>();
            // If the station lies before the start or after the end of the alignment, a green line
            // joins it to that end.
            if (m_alignmentSelectionModel != null)
            {
                if (m_alignmentSelectionModel.StationPoint.Station < m_alignmentSelectionModel.Alignment.StartStationPoint.Station)
                    Result.Add(CreateMapLineObject(m_alignmentSelectionModel.StationPoint.Point, m_alignmentSelectionModel.Alignment.StartStationPoint.Point,
                        System.Drawing.Color.LightGreen, true, 2));
                else if (m_alignmentSelectionModel.StationPoint.Station > m_alignmentSelectionModel.Alignment.EndStationPoint.Station)
                    Result.Add(CreateMapLineObject(m_alignmentSelectionModel.StationPoint.Point, m_alignmentSelectionModel.Alignment.EndStationPoint.Point,
                        System.Drawing.Color.LightGreen, true, 2));
            }
            // m_linePoint is non-null here because CreateDeflectionPoint sets both points
            // together.
            if (m_point != null)
            {
                Result.Add(CreateMapLineObject(m_linePoint.Location, m_point.Location, System.Drawing.Color.Red, true, 2, true));
                Result.Add(CreateSelectedPlanMapPointObject(m_point, System.Drawing.Color.Red, UI));
            }
            return Result;
        }
        public override Report GenerateReport()
        {
            return null;
        }

        #endregion
    }
}
