/*
 * Holds one alignment selected from a polyline, plus a current station point on it, and turns that
 * point into plan-map markers. AddNewLine must run first: it stores the polyline, builds the
 * alignment and places the station at the alignment's start. AddNewPoint, the station-stepping
 * methods and ReverseAlignment then move the current station along that alignment. Reset and Undo
 * clear all four state fields, which returns the model to its initial state. GetPlanMapObjects
 * draws the labelled station marker and, for a station before the start or past the end, a line to
 * the nearer end.
 */
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using System.Drawing;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    public class AlignmentSelectionModel : BaseCogoModel
    {
        protected IGCAlignment m_alignment = null;
        private IGCPolyline m_polyline = null;
        private Dictionary<StationPoint, AlignmentPointType> m_tangentPoints = null;
        protected StationPoint m_stationPoint = null;
        /// <summary>
        /// Set to true by the constructor; when false, GetPlanMapObjects returns null instead of a
        /// list.
        /// </summary>
        private bool m_shouldShowStation;
        /// <summary>
        /// To be used to Optionally overwrite the default value of ShouldShowStation.
        /// </summary>
        public bool ShouldShowStation { get => m_shouldShowStation; set => m_shouldShowStation = value; }

        public IGCAlignment Alignment
        {
            get { return m_alignment; }
        }

        public IGCPolyline Polyline
        {
            get { return m_polyline; }
        }

        public Dictionary<StationPoint, AlignmentPointType> TangentPoints
        {
            get { return m_tangentPoints; }
        }

        /// <summary>
        /// IsIntialState and IsReadyToSave both test only m_alignment, so they are always
        /// opposites.
        /// </summary>
        public override bool IsIntialState
        {
            get { return m_alignment == null; }
        }

        public override bool IsReadyToSave
        {
            get { return m_alignment != null; }
        }

        public StationPoint StationPoint
        {
            get { return m_stationPoint; }
            set { m_stationPoint = value; }
        }

        public AlignmentSelectionModel() : base()
        {
            m_alignment = null;
            m_polyline = null;
            m_tangentPoints = null;
            m_stationPoint = null;
            m_shouldShowStation = true;
        }

        /// <summary>
        /// Replaces any earlier selection and always returns true with a null errorMsg; the
        /// polyline must be non-null, because PointCount is read at once.
        /// </summary>
        public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            errorMsg = null;

            m_polyline = polyline;
            m_tangentPoints = new Dictionary<StationPoint, AlignmentPointType>();
            for (int i = 0; i < polyline.PointCount; i++)
            {
                // Every vertex is keyed with station 0 and typed Regular here; no real stations are
                // assigned in this loop.
                StationPoint point = new StationPoint(polyline.GetPoint(i).Location, 0);
                AlignmentPointType type = AlignmentPointType.Regular;
                m_tangentPoints.Add(point, type);
            }

            m_alignment = new SCS900PolyAlignment(polyline);
            // The alignment is built after the tangent-point table is filled, and its start
            // station becomes the current station.
            m_stationPoint = Alignment.StartStationPoint;


            return true;
        }

        /// <summary>
        /// Projects the point onto the alignment as a station and offset; only the station point is
        /// kept. Returns false, leaving the current station unchanged, when no line has been added
        /// yet or the projection fails.
        /// </summary>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;

            if (Alignment == null)
            {
                return false;
            }

            StationPoint pointIdx;
            double offset;
            if (!Alignment.GetStationOffsetOfPoint(point.Location, out pointIdx, out offset, true))
            {
                return false;
            }

            m_stationPoint = pointIdx;
            return true;
        }

        public override void Reset()
        {
            m_alignment = null;
            m_polyline = null;
            m_tangentPoints = null;
            m_stationPoint = null;
        }


        public override void Undo()
        {
            Reset();
        }

        /// <summary>
        /// Checks run in a fixed order and return after the first match, so at most one marker is
        /// added per call. The order is start, then end, then tangent point, then a plain marker. A
        /// start or end match needs both the same 2D location and a station difference that
        /// NLMath.IsZeroStationDistance treats as zero. For example, with the start at station 0 at
        /// (10,20), a point at (10,20) with station 0 gets the start-station label. A point at that
        /// location with another station falls through to the end check.
        /// </summary>
        protected void AddStationPointMapObject(List<IMapObject> mapObjects, IGCUIFactory UI)
        {
            if (m_alignment != null && m_stationPoint != null)
            {
                if (m_alignment.StartStationPoint.Point.IsEqual2d(m_stationPoint.Point))
                {
                    if (NLMath.IsZeroStationDistance(m_alignment.StartStationPoint.Station - m_stationPoint.Station))
                    {
                        mapObjects.Add(CreatePlanMapPointObject(m_stationPoint.Point, SCS900Strings.Lbl_StartStation.ToString(), Color.LightGreen, true, UI));
                        return;
                    }
                }
                if (m_alignment.EndStationPoint.Point.IsEqual2d(m_stationPoint.Point))
                {
                    if (NLMath.IsZeroStationDistance(m_alignment.EndStationPoint.Station - m_stationPoint.Station))
                    {
                        mapObjects.Add(CreatePlanMapPointObject(m_stationPoint.Point, SCS900Strings.Lbl_EndStation.ToString(), Color.LightGreen, true, UI));
                        return;
                    }
                }

                if (m_alignment.IsTangentPointStation(m_stationPoint))
                {
                    mapObjects.Add(CreatePlanMapPointObject(m_stationPoint.Point, SCS900Strings.Lbl_Tangent_abbr.ToString(), Color.LightGreen, true, UI));
                }
                else
                {
                    mapObjects.Add(CreatePlanMapPointObject(m_stationPoint.Point, Color.LightGreen, true, UI));
                }
            }
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            if (!ShouldShowStation)
                return null;

            List<IMapObject> mapObjects = new List<IMapObject>();

            if (m_alignment != null && m_stationPoint != null)
            {
                AddStationPointMapObject(mapObjects, UI);

                // With start station 0 and end station 100, a station of -5 adds a line to the
                // start point, and 120 adds one to the end point. A station of 50 adds only the
                // marker.
                if (m_stationPoint.Station < m_alignment.StartStationPoint.Station)
                {
                    mapObjects.Add(CreateMapLineObject(m_stationPoint.Point, m_alignment.StartStationPoint.Point, Color.LightGreen, true, 2));
                }
                else
                {
                    if (m_stationPoint.Station > m_alignment.EndStationPoint.Station)
                    {
                        mapObjects.Add(CreateMapLineObject(m_stationPoint.Point, m_alignment.EndStationPoint.Point, Color.LightGreen, true, 2));
                    }
                }
            }

            return mapObjects;
        }

        /// <summary>
        /// No report is produced for this model; callers receive null.
        /// </summary>
        public override Report GenerateReport()
        {
            return null;
        }

        /// <summary>
        /// Reverse the direction of the alignment
        /// </summary>
        public virtual void ReverseAlignment()
        {
            m_alignment.ReversePolyline(); // reverse the polyline
            m_alignment = new SCS900PolyAlignment(m_alignment.PolyLine); // Need to regenerate the Alignement to re-Init members.
            if (m_stationPoint != null) // Recalc the StationPoints station back to original station
            {
                // The station value is kept and only its location is recomputed on the rebuilt
                // alignment at offset 0. This keeps the point at the same station number after the
                // direction flips. An alignment must already be set, since m_alignment is
                // dereferenced without a check.
                m_stationPoint = new StationPoint(m_alignment.GetOffsetLocToOriginal(m_stationPoint.Station, 0), m_stationPoint.Station);
            }
        }

        /// <summary>
        /// Move to the next station
        /// </summary>
        /// <returns>True if the next station was found; false otherwise.</returns>
        public virtual bool GoToNextStation()
        {
            // Needs an alignment and a current station. On a null result from GetNextStation,
            // StationPoint stays as it was and false is returned.
            bool lookBackwards = false;
            StationPoint nextStation = Alignment.GetNextStation(StationPoint, lookBackwards);
            if (nextStation != null)
            {
                StationPoint = nextStation;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Move to the previous station
        /// </summary>
        /// <returns>True if the previous station was found; false otherwise.</returns>
        public virtual bool GoToPreviousStation()
        {
            // Mirrors GoToNextStation. The current station is replaced only when
            // GetPreviousStation returns a non-null point.
            bool lookBackwards = false;
            StationPoint previousStation = Alignment.GetPreviousStation(StationPoint, lookBackwards);
            if (previousStation != null)
            {
                StationPoint = previousStation;
                return true;
            }
            return false;
        }
    }
}
