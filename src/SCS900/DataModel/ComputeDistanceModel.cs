/*
 * Holds up to two picked points for a COGO compute-distance task and turns them into map graphics
 * and a report of horizontal and vertical distance, slope and bearing between them. Points come in
 * through AddNewPoint or AddNewSegment: the first fills the start, and later ones replace the end.
 * Undo removes the end first and then the start, while Reset clears both. GetPlanMapObjects draws
 * whatever is set, and GenerateReport reads both points without null checks, so both must be set
 * first, which IsReadyToSave reports. The angle units given at construction decide how the bearing
 * is laid out in the report.
 */
using System.Collections.Generic;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Class for COGO Compute Distance.
    /// </summary>
    public class ComputeDistanceModel : BaseCogoModel
    {
        #region Fields

        /// <summary>
        /// Store the start point.
        /// </summary>
        private IGCPoint p1;

        /// <summary>
        /// Store the end point.
        /// </summary>
        private IGCPoint p2;

        /// <summary>
        /// Store input angle units.
        /// </summary>
        private AngleUnits userAngleUnits;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the start point.
        /// </summary>
        /// <value>The start point.</value>
        public IGCPoint Point1
        {
            get { return p1; }
            set { p1 = value; }
        }

        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        /// <value>The end point.</value>
        public IGCPoint Point2
        {
            get { return p2; }
            set { p2 = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the Compute Distance is in
        /// its initial state or not.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this model is in its initial state; otherwise, <c>false</c>.
        /// </value>
        public override bool IsIntialState
        {
            // The model is initial only when neither point is set, so an Undo that empties both
            // points returns it to this state.
            get { return p1 == null && p2 == null; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ready to save.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if both point1 and 2 are set; otherwise, <c>false</c>.
        /// </value>
        public override bool IsReadyToSave
        {
            get
            {
                // This needs both points because GenerateReport dereferences Point1 and Point2
                // directly.
                return p1 != null && p2 != null;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputeDistanceModel"/> 
        /// class.
        /// </summary>
        /// <param name="angleUnits">The input angle unit.</param>
        public ComputeDistanceModel(AngleUnits angleUnits)
        {
            // The units are stored before Reset, and only GenerateReport reads them, to choose the
            // bearing layout. Reset then leaves a new model in its initial state.
            userAngleUnits = angleUnits;
            this.Reset();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the specified new point.
        /// </summary>
        /// <param name="point">The new point to add.</param>
        /// <param name="errorMsg">The error message.</param>
        /// <returns>If the add is completed.</returns>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;
            // An empty model always takes the first point as the start, whatever it is.
            if (Point1 == null)
            {
                Point1 = point;
                return true;
            }

            // On interface-typed operands, == compares references. Picking the same start object
            // again is accepted but ignored, so a point is not both start and end.
            if (point == Point1)
            {
                return true;
            }

            // Any other point overwrites the end while the start stays fixed. For example, picking
            // A, then B, then C leaves start A and end C.
            Point2 = point;

            return true;
        }

        /// <summary>
        /// Adds the specified new segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="errorMsg">The error message.</param>
        /// <returns>If the add process is successful.</returns>
        public override bool AddNewSegment(IGCSegment segment, out NLSmartString errorMsg)
        {
            errorMsg = null;
            // AddNewPoint returns true on every path, so both segment ends always reach it in
            // order. On an empty model, segment A-B gives start A and end B. If start X is already
            // set, A briefly becomes the end and B then replaces it, unless A is X, in which case
            // B simply becomes the end.
            if (AddNewPoint(segment.Point1, out errorMsg) == false)
            {
                return false;
            }

            return AddNewPoint(segment.Point2, out errorMsg);
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            Point1 = null;
            Point2 = null;
        }

        /// <summary>
        /// Undoes the last added point.
        /// </summary>
        public override void Undo()
        {
            // Points are removed in the reverse of the order they were filled: the end first, then
            // the start on the next call. On an empty model nothing happens.
            if (Point2 != null)
            {
                Point2 = null;
                return;
            }

            if (Point1 != null)
            {
                Point1 = null;
            }
        }

        /// <summary>
        /// Gets the map plan objects.
        /// </summary>
        /// <param name="UI">The UI factory.</param>
        /// <returns>A list of Map objects.</returns>
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            // A new list is built on every call, so the graphics always reflect the current
            // points.
            List<IMapObject> mapObjectList = new List<IMapObject>();
            if (Point1 != null)
            {
                mapObjectList.Add(CreateSelectedPlanMapPointObject(Point1, System.Drawing.Color.Lime, UI));
            }

            if (Point2 != null)
            {
                mapObjectList.Add(CreateSelectedPlanMapPointObject(Point2, System.Drawing.Color.Blue, UI));
            }

            // The joining line is drawn only when both ends exist, from start location to end
            // location.
            if (Point1 != null && Point2 != null)
            {
                mapObjectList.Add(CreateMapLineObject(Point1.Location, Point2.Location, System.Drawing.Color.Blue, true, 2));
            }

            return mapObjectList;
        }

        /// <summary>
        /// Generates the COGO report.
        /// </summary>
        /// <returns>The COGO report.</returns>
        public override Report GenerateReport()
        {
            Report report = new Report(SCS900Strings.Lbl_ComputeDistance);

            IDoubleFormatter eastingFormatter;
            IDoubleFormatter northingFormatter;
            IDoubleFormatter elevationFormatter;

            // The azimuth starts as the missing marker and is filled through Inverse's out
            // parameter.
            double az = NLConstants.NL_MISSING_DOUBLE;
            // The value returned here is the distance reported under the HD label, and az is the
            // direction later formatted as the bearing.
            double hd = Point1.Location.Inverse(Point2.Location, out az);
            double vd = NLConstants.NL_MISSING_DOUBLE;
            double slp = NLConstants.NL_MISSING_DOUBLE;
            // useZ tells whether a vertical difference could be computed, and vd holds it.
            bool useZ = Point1.Location.VerticalDistance(Point2.Location, out vd);

            // The slope is vd divided by hd only when a vertical difference exists and hd is
            // nonzero. For example, vd 2 over hd 50 gives 0.04. Points that coincide in plan (hd
            // 0) leave the slope as the missing marker instead of dividing by zero.
            if (useZ && vd != NLConstants.NL_MISSING_DOUBLE && hd != 0.0)
            {
                slp = vd / hd;
            }

            // The short report has two groups: first the start and end point labels, then the
            // distance, slope and bearing items.
            if (ReportType == ReportType.Short)
            {
                ReportGroupItem itemGroup = new ReportGroupItem();
                eastingFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting);
                northingFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing);
                elevationFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);

                NLSmartString item1Str;
                // A point is labelled by its name if it has one. Otherwise it is labelled by its
                // northing and easting, with elevation added when z is not the missing marker.
                // Northing is passed before easting.
                if (!string.IsNullOrEmpty(Point1.Name))
                {
                    item1Str = NLSmartString.FromFixedText(Point1.Name);
                }
                else if (Point1.Location.z == NLConstants.NL_MISSING_DOUBLE)
                {
                    item1Str = SCS900Strings.Lbl_NE_ValueFormat(
                        northingFormatter.ToString(Point1.Location.y),
                        eastingFormatter.ToString(Point1.Location.x, false, true));
                }
                else
                {
                    item1Str = SCS900Strings.Lbl_NEZ_ValueFormat(
                        northingFormatter.ToString(Point1.Location.y),
                        eastingFormatter.ToString(Point1.Location.x, false, true),
                        elevationFormatter.ToString(Point1.Location.z));
                }

                ReportItem point1Item = new ReportItem(
                    SCS900Strings.Lbl_Start_Point,
                    item1Str);
                itemGroup.AddItem(point1Item);

                NLSmartString item2Str;
                // The end point is labelled by the same name-then-coordinates rule as the start
                // point.
                if (!string.IsNullOrEmpty(Point2.Name))
                {
                    item2Str = NLSmartString.FromFixedText(Point2.Name);
                }
                else if (Point2.Location.z == NLConstants.NL_MISSING_DOUBLE)
                {
                    item2Str = SCS900Strings.Lbl_NE_ValueFormat(
                        northingFormatter.ToString(Point2.Location.y),
                        eastingFormatter.ToString(Point2.Location.x, false, true));
                }
                else
                {
                    item2Str = SCS900Strings.Lbl_NEZ_ValueFormat(
                        northingFormatter.ToString(Point2.Location.y),
                        eastingFormatter.ToString(Point2.Location.x, false, true),
                        elevationFormatter.ToString(Point2.Location.z));
                }

                ReportItem point2Item = new ReportItem(
                    SCS900Strings.Lbl_End_Point,
                    item2Str);
                itemGroup.AddItem(point2Item);

                report.AddGroupItem(itemGroup);

                ReportItem hor = new ReportItem(
                    SCS900Strings.Lbl_HD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(hd, false, true));

                ReportItem vert = new ReportItem(
                    SCS900Strings.Lbl_VD,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PhotoLevel).ToString(vd, false, true));

                ReportItem slpItem = new ReportItem(
                    SCS900Strings.Slope_Prompt,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Slope).ToString(slp, false, true));

                // The bearing is formatted once with the Bearings formatter and reused by both
                // unit branches below.
                NLSmartString bearingStr = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Bearings).ToString(az, false, true);

                ReportGroupItem slopeGroup = new ReportGroupItem();
                slopeGroup.AddItem(hor);
                slopeGroup.AddItem(vert);
                slopeGroup.AddItem(slpItem);
                // With radian input, the bearing appears twice: the Bearings text under the DMS
                // label, and a BearingsDegrees formatting of the same az under the degrees label.
                // Any other unit gives a single bearing item.
                if (userAngleUnits == AngleUnits.Radians)
                {
                    ReportItem bearingDmsItem = new ReportItem(
                        SCS900Strings.Lbl_Bearing_DMS,
                        bearingStr);
                    slopeGroup.AddItem(bearingDmsItem);

                    ReportItem bearingDegItem = new ReportItem(
                        SCS900Strings.Lbl_Bearing_Deg,
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.BearingsDegrees).ToString(az, false, true));

                    slopeGroup.AddItem(bearingDegItem);
                }
                else
                {
                    ReportItem bearingItem = new ReportItem(
                        SCS900Strings.Item_Bearing,
                        bearingStr);
                    slopeGroup.AddItem(bearingItem);
                }

                report.AddGroupItem(slopeGroup);
            }
            else
            {
                // Other report types format the same values with the last formatter flag false
                // instead of true, and pack them into two row strings rather than separate items.
                NLSmartString delta_NorthEast = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(hd, false, false);
                NLSmartString delta_Z = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PhotoLevel).ToString(vd, false, false);
                NLSmartString slopeStr = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Slope).ToString(slp, false, false);
                NLSmartString secondRowStr;
                NLSmartString bearingDMS = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Bearings).ToString(az, false, false);
                // Radian input uses a dedicated second-row format around the bearing. Other units
                // use the generic label-and-value format with the bearing abbreviation.
                if (userAngleUnits == AngleUnits.Radians)
                {
                    secondRowStr = SCS900Strings.Lbl_ComputeDistanceSecondRowFormat(bearingDMS);
                }
                else
                {
                    secondRowStr = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Bearing_Abbr, bearingDMS);
                }
                // The distance row is added before the bearing row, so the report lists it first.
                ReportGroupItem itemGroup = new ReportGroupItem(
                    0,
                    secondRowStr,
                    null);

                // The first row combines the horizontal distance, vertical difference and slope
                // into one formatted string.
                ReportGroupItem subGroupString = new ReportGroupItem(
                    0,
                    SCS900Strings.Lbl_ComputeDistanceFirstRowFormat(delta_NorthEast, delta_Z, slopeStr),
                    null);

                report.AddGroupItem(subGroupString);
                report.AddGroupItem(itemGroup);
            }

            // The returned report has two groups in either branch, matching the shape the report
            // type selected.
            return report;
        }

        #endregion
    }
}
