/*
 * Collects up to three picked points and computes how far the third lies along the line through
 * the first two (down) and how far off it (out). The first two points become a one-segment
 * SCS900Polyline, and the third point is projected onto it, first within the segment and then past
 * its ends. The points list and the derived station, offset and projection are the shared state.
 * Every add or undo clears the derived values, so they only ever describe the current three
 * points. The plan map and the long or short report both read this state.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Model for compute down &amp; out cogo.
    /// </summary>
    public class ComputeDownAndOutModel : BaseCogoModel
    {
        /// <summary>
        /// Picks in order: index 0 is the start point, 1 the end point and 2 the offset point;
        /// AddNewPoint keeps the count at three or fewer.
        /// </summary>
        private List<IGCPoint> points;
        private SCS900Polyline polyline;
        /// <summary>
        /// Together with offset and pointProjection this holds the result for the current three
        /// points; they are NL_MISSING_DOUBLE or null while no result exists.
        /// </summary>
        private double station;
        private double offset;
        private NLLocation pointProjection;

        /// <summary>
        /// True if no point has been selected yet.
        /// </summary>
        public override bool IsIntialState
        {
            get { return points.Count == 0; }
        }

        /// <summary>
        /// True if all the required points have been selected.
        /// </summary>
        public override bool IsReadyToSave
        {
            get { return points.Count == 3; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputeDownAndOutModel"/> class.
        /// </summary>
        public ComputeDownAndOutModel()
            : base()
        {
            points = new List<IGCPoint>();
            initializeComputeDownAndOut();
        }

        private void initializeComputeDownAndOut()
        {
            // Only the derived results are cleared here, not the picked points; Reset clears both.
            polyline = null;
            station = NLConstants.NL_MISSING_DOUBLE;
            offset = NLConstants.NL_MISSING_DOUBLE;
            pointProjection = null;
        }

        /// <summary>
        /// Add a new point to the model.
        /// </summary>
        /// <param name="point">The point to add.</param>
        /// <param name="errorMsg">A message stating why we could not add the point.</param>
        /// <returns>true if the point was successfully added.</returns>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Results are dropped on every add so a previous offset point's values never survive;
            // they are refilled only once three points exist.
            initializeComputeDownAndOut();

            // A fourth pick replaces the offset point and keeps the baseline, e.g. A,B,C plus D
            // gives A,B,D.
            if (points.Count == 3)
                points.RemoveAt(2);
            points.Add(point);

            if(points.Count == 3)
            {
                // The baseline from the start point to the end point is wrapped in a polyline so
                // the polyline's station/offset queries can be used on it.
                NLLineSegment lineSegment = new NLLineSegment(points[0].Location, points[1].Location, false, 0d, 0d);
                polyline = new SCS900Polyline();
                polyline.AddSegment(lineSegment);
                // Stations are assigned to the new polyline before it is queried for a station and
                // offset.
                polyline.ReStation();

                double projectedStation;
                double projectedOffset;
                NLLocation projectedPoint;
                SCS900PLineSegment tmpSeg;
                // This first tries to project the offset point within the segment's extent.
                if (polyline.StationOffsetOfPoint(points[2].Location, out projectedStation, out projectedOffset, out projectedPoint, out tmpSeg))
                {
                    station = projectedStation;
                    offset = projectedOffset;
                    pointProjection = projectedPoint;
                    return true;
                }
                
                // If the point falls beyond either end, the search continues past the ends; if
                // that also fails, station, offset and projection stay missing, the point is still
                // kept and the map draws no projection legs.
                if (!polyline.SeekStationOffsetOfPointPastEnds(points[2].Location, out projectedStation, out projectedOffset, out projectedPoint))
                {
                    return true;
                }
                station = projectedStation;
                offset = projectedOffset;
                pointProjection = projectedPoint;
            }

            return true;
        }

        /// <summary>
        /// Attach a segment to this model.
        /// </summary>
        /// <param name="segment">The new segment.</param>
        /// <param name="errorMsg">A message stating why we could not add the point.</param>
        /// <returns>True if the segment was successfully added to the model.</returns>
        public override bool AddNewSegment(IGCSegment segment, out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Both endpoints go through AddNewPoint in order, e.g. with A,B already picked,
            // segment P-Q gives A,B,P and then A,B,Q.
            if(AddNewPoint(segment.Point1, out errorMsg))
                if (AddNewPoint(segment.Point2, out errorMsg))
                    return true;

            return false;
        }

        /// <summary>
        /// Clears the model and resets all state back to default.
        /// </summary>
        public override void Reset()
        {
            points.Clear();
            initializeComputeDownAndOut();
        }

        /// <summary>
        /// Remove the last added point from this model
        /// </summary>
        public override void Undo()
        {
            // Undo on an empty model does nothing.
            if (points.Count <= 0)
                return;

            // Removing any point leaves fewer than three, so the derived result no longer applies.
            initializeComputeDownAndOut();
            points.RemoveAt(points.Count - 1);
        }

        /// <summary>
        /// Gets map objects to display when the model is in plan mode.
        /// </summary>
        /// <param name="UI">An instance of the IGCUIFactory to use.</param>
        /// <returns>Currently active map objects.</returns>
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            // The start point is drawn lime, the end point blue with a blue baseline, and the
            // offset point red.
            List<IMapObject> mapObjects = new List<IMapObject>();

            if (points.Count >= 1)
                mapObjects.Add(CreateSelectedPlanMapPointObject(points[0], System.Drawing.Color.Lime, UI));

            if (points.Count >= 2)
            {
                mapObjects.Add(CreateSelectedPlanMapPointObject(points[1], System.Drawing.Color.Blue, UI));

                mapObjects.Add(CreateMapLineObject(points[0].Location, points[1].Location, System.Drawing.Color.Blue, true, 2, true));
            }

            if (points.Count == 3)
            {
                mapObjects.Add(CreateSelectedPlanMapPointObject(points[2], System.Drawing.Color.Red, UI));
                // The legs are drawn only when a projection was found: lime from the start point
                // to the foot, red from the foot to the offset point.
                if (pointProjection != null)
                {
                    mapObjects.Add(CreateMapLineObject(points[0].Location, pointProjection, System.Drawing.Color.Lime, true, 2));
                    mapObjects.Add(CreateMapLineObject(pointProjection, points[2].Location, System.Drawing.Color.Red, true, 2));
                }
            }

            return mapObjects;
        }

        /// <summary>
        /// Generates the report.
        /// </summary>
        /// <returns>A report.</returns>
        public override Report GenerateReport()
        {
            Report report = new Report(SCS900Strings.Lbl_ComputeDownAndOut);

            // Long reports list the values and each point; any other report type gives a single
            // down/out line.
            switch (ReportType)
            {                
                case ReportType.Long:
                    {
                        NLSmartString stationString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ALIGNMENT_STATION).ToString(station, false, true);
                        NLSmartString offsetString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ALIGNMENT_STATION).ToString(offset, false, true);

                        ReportGroupItem group = new ReportGroupItem();
                        group.AddItem(new ReportItem(SCS900Strings.Lbl_Down, stationString));
                        group.AddItem(new ReportItem(SCS900Strings.Lbl_Out, offsetString));
                        report.AddGroupItem(group);

                        // Points are listed in pick order, so the list may hold fewer than three
                        // entries before the model is ready.
                        ReportGroupItem pointsGroup = new ReportGroupItem();

                        IDoubleFormatter eastingFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING);
                        IDoubleFormatter northingFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING);

                        for (int n = 0; n < points.Count; n++)
                        {
                            IGCPoint point = points[n];

                            NLSmartString northEastString;

                            // An unnamed point is shown by its formatted northing (y) and easting
                            // (x); a named point is shown by its name only.
                            if (string.IsNullOrEmpty(point.Name))
                            {
                                northEastString = SCS900Strings.Lbl_NE_ValueFormat(northingFormatter.ToString(point.Location.y), eastingFormatter.ToString(point.Location.x, false, true));                                
                            }
                            else
                            {
                                northEastString = NLSmartString.FromFixedText(point.Name);
                            }

                            // Index 0 is labelled start, 1 end, and any later index offset.
                            NLSmartString itemLabel = n == 0 ? SCS900Strings.Lbl_Start_Point :
                                                        n == 1 ? SCS900Strings.Lbl_End_Point :
                                                                    SCS900Strings.Lbl_Offset_Point;

                            ReportItem item = new ReportItem(itemLabel, northEastString);

                            pointsGroup.AddItem(item);
                        }

                        report.AddGroupItem(pointsGroup);
                    }
                    break;
                default:
                    {
                        NLSmartString stationString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ALIGNMENT_STATION).ToString(station, false, false);

                        NLSmartString ofsetString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ALIGNMENT_STATION).ToString(offset, false, false);

                        NLSmartString resultValue = SCS900Strings.Lbl_DownOut_ValueFormat(stationString, ofsetString);
                        
                        ReportGroupItem shortGroupItem = new ReportGroupItem(0, resultValue, null);
                        
                        report.AddGroupItem(shortGroupItem);
                    }
                    break;
            }

            return report;
        }
    }
}
