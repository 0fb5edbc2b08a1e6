/*
 * Implements the COGO computations. Each command builds a compute model and feeds it points, or
 * line segments, named by its words. It then either prints the model's report through ShowReport
 * or adds a computed point with AddJobPoint and saves the database. IsSegment decides whether a
 * pair of words means a segment of a job line or a point, and Require turns a refusal by the model
 * into a CommandException. Commands that create points also set lastModel.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The COGO computation commands.
    /// </summary>
    public partial class CommandShell
    {
        private void AddCogoCommands()
        {
            AddCommand("distance", "distance P1 P2 | distance LINE N", "distance between two points or along segment N of a line", Distance);
            AddCommand("angle", "angle P1 P2 P3", "the angle at P2, turned clockwise from P1 to P3", ComputeAngle);
            AddCommand("area", "area P1 P2 P3 … | area LINE [thickness T]", "area and perimeter of the closed shape; with a thickness, its volume", Area);
            AddCommand("downout", "downout START END P | downout LINE N P", "station along and offset from the line to P", DownAndOut);
            AddCommand("totaldist", "totaldist P1 P2 …", "total horizontal and slope distance, net vertical distance", TotalDistance);
            AddCommand("intersect", "intersect P1 P2 P3 P4 | intersect LINE1 N1 LINE2 N2", "adds where the lines or segments meet to the job", Intersect);
            AddCommand("direction", "direction BASE AZIMUTH DISTANCE | direction BASE TOWARD [DISTANCE]", "adds the point at the distance from BASE in the direction", Direction);
            AddCommand("radiuspoint", "radiuspoint LINE N", "adds the centre of the arc segment N of the line to the job", RadiusPoint);
            AddCommand("pick", "pick P1 P2 …", "lists the picked points", Pick);
        }

        /// <summary>True when the two words name segment N of a job line rather than a point.</summary>
        private bool IsSegment(string[] args, int index)
        {
            // A name that is both a line and a point counts as a point. A line name also needs a
            // following word for the segment number.
            return args.Length > index + 1 && db.GetPolyline(args[index]) != null && db.GetPointByName(args[index]) == null;
        }

        /// <summary>Picks the named points into the model in order; the models that take any points ignore the answer.</summary>
        private void AddPoints(BaseCogoModel model, IEnumerable<string> names)
        {
            NLSmartString errorMsg;
            foreach (string name in names)
            {
                // Refusals are ignored here; models that need a fixed number of points check for
                // it themselves.
                model.AddNewPoint(Point(name), out errorMsg);
            }
        }

        /// <summary>
        /// The model's own message is preferred over the fallback text.
        /// </summary>
        private static void Require(bool added, NLSmartString errorMsg, string otherwise)
        {
            if (!added)
            {
                throw new CommandException(errorMsg != null ? errorMsg.ToString() : otherwise);
            }
        }

        private void Distance(string[] args)
        {
            if (args.Length != 2)
            {
                throw new CommandException("distance takes two points, or a line and a segment number");
            }
            ComputeDistanceModel model = new ComputeDistanceModel(AngleUnits);
            model.ReportType = Form(ReportType.Short);
            NLSmartString errorMsg;
            // For two points, && stops at the first refused point, so errorMsg holds that point's
            // message.
            Require(IsSegment(args, 0)
                ? model.AddNewSegment(Segment(args[0], args[1]), out errorMsg)
                : model.AddNewPoint(Point(args[0]), out errorMsg) && model.AddNewPoint(Point(args[1]), out errorMsg), errorMsg, "the points are refused");
            // Points can be accepted and still leave the model without its second point. This case
            // is reported separately.
            if (!model.IsReadyToSave)
            {
                throw new CommandException("distance needs a second point");
            }
            ShowReport(model);
        }

        private void ComputeAngle(string[] args)
        {
            if (args.Length != 3)
            {
                throw new CommandException("angle takes three points");
            }
            ComputeAngleModel model = new ComputeAngleModel();
            model.ReportType = Form(ReportType.Detailed);
            AddPoints(model, args);
            ShowReport(model);
        }

        private void Area(string[] args)
        {
            int count = args.Length;
            // "thickness T" is recognised only as the last two words, and count then leaves them
            // out. For "area A B C thickness 0.2", count goes from 5 to 3, and T is read from
            // args[4].
            bool withThickness = count > 2 && args[count - 2] == "thickness";
            if (withThickness)
            {
                count -= 2;
            }
            ComputeAreaModel model = new ComputeAreaModel(this);
            NLSmartString errorMsg = null;
            // A single word that is not a point is read as a closed job line.
            if (count == 1 && db.GetPointByName(args[0]) == null)
            {
                Require(model.AddNewLine(Polyline(args[0]), out errorMsg), errorMsg, "line " + args[0] + " repeats a vertex");
            }
            else
            {
                foreach (string name in args.Take(count))
                {
                    Require(model.AddNewPoint(Point(name), out errorMsg), errorMsg, "point " + name + " repeats a vertex just before it");
                }
            }
            // If adding the points did not already close the shape, the area is closed here.
            // Closing fails with fewer than three points.
            if (!model.IsReadyToSave)
            {
                Require(model.CloseArea(out errorMsg), errorMsg, "an area needs three points");
            }
            if (withThickness)
            {
                model.Thickness = NumberArgument(args[count + 1]);
            }
            // With a thickness the Simple report is used as it is, without going through Form.
            model.ReportType = withThickness ? ReportType.Simple : Form(ReportType.Simple);
            ShowReport(model);
        }

        private void DownAndOut(string[] args)
        {
            if (args.Length != 3)
            {
                throw new CommandException("downout takes a start, an end and a measured point, or a line, a segment number and a point");
            }
            ComputeDownAndOutModel model = new ComputeDownAndOutModel();
            model.ReportType = Form(ReportType.Long);
            NLSmartString errorMsg;
            // The first two words define the line, either as a segment or as two points. The third
            // word is the measured point; refusals are not checked.
            if (IsSegment(args, 0))
            {
                model.AddNewSegment(Segment(args[0], args[1]), out errorMsg);
            }
            else
            {
                model.AddNewPoint(Point(args[0]), out errorMsg);
                model.AddNewPoint(Point(args[1]), out errorMsg);
            }
            model.AddNewPoint(Point(args[2]), out errorMsg);
            ShowReport(model);
        }

        private void TotalDistance(string[] args)
        {
            if (args.Length < 2)
            {
                throw new CommandException("totaldist takes two points or more");
            }
            ComputeTotalDistanceModel model = new ComputeTotalDistanceModel();
            model.ReportType = Form(ReportType.Instruct);
            AddPoints(model, args);
            ShowReport(model);
        }

        private void Intersect(string[] args)
        {
            if (args.Length != 4)
            {
                throw new CommandException("intersect takes four points, or two lines each with a segment number");
            }
            IntersectionOfLinesModel model = new IntersectionOfLinesModel();
            lastModel = model;
            NLSmartString errorMsg = null;
            bool intersected = false;
            // Segment mode is used only when both pairs name segments. Any other mix is read as
            // four point names.
            if (IsSegment(args, 0) && IsSegment(args, 2))
            {
                model.CurrentMode = IntersectionOfLinesModel.Mode.SegmentMode;
                foreach (IGCSegment segment in new[] { Segment(args[0], args[1]), Segment(args[2], args[3]) })
                {
                    // Only the result of the last addition is kept in intersected, and it decides
                    // whether the command fails.
                    intersected = model.AddNewSegment(segment, out errorMsg);
                    model.AutoAdvanceToNextItem();
                }
            }
            else
            {
                foreach (string name in args)
                {
                    intersected = model.AddNewPoint(Point(name), out errorMsg);
                    model.AutoAdvanceToNextItem();
                }
            }
            Require(intersected, errorMsg, "the lines do not meet");

            // Every intersection point the model reports becomes a job point, after both of its
            // elevations are printed.
            for (int i = 0; i < model.IntersectionPoints.Count; i++)
            {
                // The new point takes its elevation on the first line, else on the second.
                double z = NLConstants.IsMissingValue(model.Line1Elevations[i]) ? model.Line2Elevations[i] : model.Line1Elevations[i];
                NLLocation location = model.IntersectionPoints[i].Location;
                output.WriteLine("elevation on line 1: {0}  on line 2: {1}", ValueText(DoubleFormatTypes.Elevation, model.Line1Elevations[i]),
                    ValueText(DoubleFormatTypes.Elevation, model.Line2Elevations[i]));
                AddJobPoint(new NLLocation(location.x, location.y, z));
            }
            db.Save();
        }

        private void Direction(string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                throw new CommandException("direction takes a base point and an azimuth and distance, or a point to turn toward");
            }
            BasePointSelectionModel selection = new BasePointSelectionModel();
            NLSmartString errorMsg;
            selection.AddNewPoint(Point(args[0]), out errorMsg);
            PointInDirectionModel model = new PointInDirectionModel(selection);
            lastModel = model;
            // If the second word names a point, the direction is toward that point and the
            // distance is optional. Otherwise three words are needed, and the second is read as an
            // azimuth.
            if (db.GetPointByName(args[1]) != null)
            {
                model.AddNewPoint(Point(args[1]), out errorMsg);
            }
            else if (args.Length == 3)
            {
                model.DeflectionAngle = AzimuthArgument(args[1]);
            }
            else
            {
                throw new CommandException("no point named " + args[1]);
            }
            if (args.Length == 3)
            {
                // Without a distance, HOffset keeps whatever value the model already has.
                model.HOffset = DistanceArgument(args[2]);
            }
            model.CreatePointInDirection();
            // The azimuth and distance are printed after the point is created, so they show the
            // values the model ended up using.
            output.WriteLine("azimuth {0}  distance {1}", Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Bearings).ToString(model.DeflectionAngle),
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(model.HOffset, false, true));
            AddJobPoint(model.Point.Location);
            db.Save();
        }

        private void RadiusPoint(string[] args)
        {
            if (args.Length != 2)
            {
                throw new CommandException("radiuspoint takes a line and a segment number");
            }
            RadiusPointModel model = new RadiusPointModel();
            NLSmartString errorMsg;
            // The segment is refused, and the command fails, when it is not an arc. The arc's
            // centre is added as a job point.
            Require(model.AddNewSegment(Segment(args[0], args[1]), out errorMsg), errorMsg, "segment " + args[1] + " of " + args[0] + " is not an arc");
            lastModel = model;
            output.WriteLine("radius {0}", Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(model.Radius, false, true));
            AddJobPoint(model.RadiusLoc);
            db.Save();
        }

        private void Pick(string[] args)
        {
            FreePointPickModel model = new FreePointPickModel();
            lastModel = model;
            AddPoints(model, args);
            // The points are listed in the order the model holds them.
            foreach (IGCPoint point in model.Points)
            {
                output.WriteLine(PointText(point));
            }
        }
    }
}
