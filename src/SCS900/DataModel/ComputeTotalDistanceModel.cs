/*
 * Keeps an ordered list of points, draws them as a connected blue polyline on the plan map, and
 * reports the horizontal, slope and vertical distance totals over the legs between consecutive
 * points. AddNewPoint appends to the list, Undo removes the newest point and Reset empties it.
 * GetPlanMapObjects and GenerateReport both read that same list in insertion order, so the drawing
 * and the report always describe the same legs. The report layout depends on the inherited
 * ReportType.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Class that compuates the total distance between a list of points
    /// </summary>
    public class ComputeTotalDistanceModel : BaseCogoModel
    {
        /// <summary>
        /// Value used when a distance cannot be computed
        /// </summary>
        private const double NoValue = NLConstants.NL_MISSING_DOUBLE;

        /// <summary>
        /// Variable List of points in the model
        /// </summary>
        private List<IGCPoint> points;

        /// <summary>
        /// Property to check the model is intialized
        /// </summary>
        public override bool IsIntialState
        {
            // True after construction and after Reset, because both leave the list empty.
            get { return points.Count == 0; }
        }

        /// <summary>
        /// Property to check the model is ready to save
        /// </summary>
        public override bool IsReadyToSave
        {
            // Distances come from legs between consecutive points, so a single point gives nothing
            // to report; two points give one leg.
            get { return points.Count >= 2; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComputeTotalDistanceModel"/> class.
        /// </summary>
        public ComputeTotalDistanceModel()
        {
            points = new List<IGCPoint>();
        }

        /// <summary>
        /// Add a new Point to Model
        /// </summary>
        /// <param name="point">IGCPoint</param>
        /// <param name="errorMsg">Error Message if unsuccesfull</param>
        /// <returns>Indicates the process has been succesfull</returns>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            // Every point is accepted without checks, so duplicates are appended too, and the
            // error message is always null.
            errorMsg = null;
            points.Add(point);
            return true;
        }

        /// <summary>
        /// Reset the model
        /// </summary>
        public override void Reset()
        {
            points.Clear();
        }

        /// <summary>
        /// Undo the last added point
        /// </summary>
        public override void Undo()
        {
            // Guard makes Undo on an empty list a no-op instead of removing at index -1.
            if (points.Count > 0)
            {
                points.RemoveAt(points.Count - 1);
            }
        }

        /// <summary>
        /// Get list of map objects
        /// </summary>
        /// <param name="UI">UI Factory</param>
        /// <returns>IMap Object</returns>
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> maps = new List<IMapObject>();
            for (int i = 0; i < points.Count; i++)
            {
                // Each point gets a marker, and from the second point on a segment back to its
                // predecessor, so n points yield n markers and n-1 segments; for example, 3 points
                // give 5 map objects.
                maps.Add(CreateSelectedPlanMapPointObject(points[i], Color.Blue, UI));
                if (i != 0)
                {
                    maps.Add(CreateMapLineObject(points[i - 1].Location, points[i].Location, Color.Blue, true, 2));
                }
            }
            return maps;
        }

        /// <summary>
        /// Generate the report
        /// </summary>
        /// <returns>Report</returns>
        public override Report GenerateReport()
        {
            double hd = 0;
            double sd = 0;
            double vd = 0;
            // Starting at 1 makes each pass handle the leg from point i-1 to point i; with fewer
            // than two points the loop never runs and all three totals stay 0.
            for (int i = 1; i < points.Count; i++)
            {
                NLLocation from = points[i - 1].Location;
                NLLocation to = points[i].Location;
                // The horizontal total has no failure path, so it is summed over every leg.
                hd += from.Inverse(to);
                double legSlopeDistance;
                // Once any leg's slope distance cannot be computed, sd becomes NoValue and this
                // guard stops later legs from adding to it; legs of 10, failed and 5 give NoValue,
                // not 15.
                if (sd != NoValue)
                {
                    if (from.SlopeDistance(to, out legSlopeDistance) == false)
                    {
                        sd = NoValue;
                    }
                    else
                    {
                        sd += legSlopeDistance;
                    }
                }
                double legVerticalDistance;
                // Vertical total follows the same rule: one failed leg leaves NoValue for the
                // whole result.
                if (vd != NoValue)
                {
                    if (from.VerticalDistance(to, out legVerticalDistance) == false)
                    {
                        vd = NoValue;
                    }
                    else
                    {
                        vd += legVerticalDistance;
                    }
                }
            }
            // Instruct is the constructor's default and builds one group holding three labelled
            // items; any other type builds two text-line groups.
            if (ReportType == ReportType.Instruct)
            {
                NLSmartString hdString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(hd, false, true);
                NLSmartString sdString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SlopeDistance).ToString(sd, false, true);
                NLSmartString vdString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(vd, false, true);

                ReportGroupItem grpItem = new ReportGroupItem();
                grpItem.AddItem(new ReportItem(SCS900Strings.Lbl_Total_HD, hdString));
                grpItem.AddItem(new ReportItem(SCS900Strings.Lbl_Total_SD, sdString));
                grpItem.AddItem(new ReportItem(SCS900Strings.Lbl_Net_VD, vdString));

                Report report = new Report(SCS900Strings.Lbl_ComputeTotalDistance);
                report.AddGroupItem(grpItem);
                return report;

            }
            else
            {
                NLSmartString hd1 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(hd, false, false);
                NLSmartString sd1 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SlopeDistance).ToString(sd, false, false);
                NLSmartString vd1 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(vd, false, false);

                Report report = new Report(SCS900Strings.Lbl_ComputeTotalDistance);

                // The horizontal total gets its own group line, built from the label and the
                // formatted value.
                NLSmartString hdString1 =
                    SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Total_HD, hd1);
                ReportGroupItem grpItem = new ReportGroupItem(0, hdString1, null);
                report.AddGroupItem(grpItem);

                // Vertical and slope totals share a single line in this layout, with vertical
                // passed first.
                NLSmartString vdSdString = SCS900Strings.Lbl_VDSDFormat(vd1, sd1);
                ReportGroupItem grpItem1 = new ReportGroupItem(0, vdSdString, null);
                report.AddGroupItem(grpItem1);

                return report;
            }
        }

    }
}
