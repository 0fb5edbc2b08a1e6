/*
 * The manhole command takes a manhole type from its single argument, builds a three-point
 * inspection model and routes each later position to ManholeShot through positionJob. Each shot is
 * added to the model, which advances itself; once the model reports it is ready to save,
 * ManholeEdge or ManholeCover runs, depending on the model's current measurement type. For every
 * type except concentric, the edge stage first fixes the manhole centre, from a circle through
 * three edge shots or a rectangle from three box corners. It then switches the same model to cover
 * points and rewinds its point index. Collinear shots reset the model and raise an error asking
 * for them again.
 */
using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The manhole command: three shots of the outer edge (or of box corners) for an eccentric or
    /// box manhole, then three of the cover.
    /// </summary>
    public partial class CommandShell
    {
        private void Manhole(string[] args)
        {
            ManholeInspectionModel.ManholeType type;
            // A wrong number of words falls to the default case through the empty string, so
            // "manhole" alone or with two words gives the usage error.
            switch (args.Length == 1 ? args[0] : string.Empty)
            {
                case "concentric": type = ManholeInspectionModel.ManholeType.Concentric; break;
                case "eccentric": type = ManholeInspectionModel.ManholeType.Eccentric; break;
                case "box": type = ManholeInspectionModel.ManholeType.BoxConcentric; break;
                case "boxeccentric": type = ManholeInspectionModel.ManholeType.BoxEccentric; break;
                default: throw new CommandException("manhole takes concentric, eccentric, box or boxeccentric");
            }
            ManholeInspectionModel model = new ManholeInspectionModel(3);
            model.CurrentManholeType = type;
            // Only concentric starts on the cover; eccentric starts on the outer edge, and the two
            // box types start on box corners.
            bool edgeFirst = type != ManholeInspectionModel.ManholeType.Concentric;
            model.CurrentMeasurementType = edgeFirst ? ManholeInspectionModel.MeasurementType.OuterEdgePoint : ManholeInspectionModel.MeasurementType.CoverPoint;
            // Clearing storeJob drops any store action left by an earlier command, and each later
            // position goes to ManholeShot with this model captured in the lambda.
            lastModel = model;
            storeJob = null;
            positionJob = position => ManholeShot(model, position);
            // Both box types print "corners of the box"; only eccentric asks for the outer edge.
            output.WriteLine("shoot three {0}", edgeFirst ? (type == ManholeInspectionModel.ManholeType.Eccentric ? "points of the outer edge" : "corners of the box") : "points of the cover");
        }

        private void ManholeShot(ManholeInspectionModel model, NLLocation position)
        {
            NLSmartString errorMsg;
            // The same point object is passed to both model calls, once as a plain point and once
            // with the receiver's device data.
            IGCPoint shot = new LocationPoint(position);
            model.AddNewPoint(shot, out errorMsg);
            model.AddNewMeasuredPoint(shot, GpsReceiver.Instance.DeviceData, out errorMsg);
            // The stage and the count are read after the advance, so the message shows the model's
            // own PointCount.
            model.AutoAdvanceToNextItem();
            bool cover = model.CurrentMeasurementType == ManholeInspectionModel.MeasurementType.CoverPoint;
            output.WriteLine("{0} shot {1} of 3", cover ? "cover" : "edge", model.PointCount);
            // Until the model is ready, the handler only reports the count and waits for the next
            // position.
            if (!model.IsReadyToSave)
            {
                return;
            }
            if (cover)
            {
                ManholeCover(model);
            }
            else
            {
                ManholeEdge(model);
            }
        }

        /// <summary>The outer edge circle (its centre is the manhole's) or the box from three corners.</summary>
        private void ManholeEdge(ManholeInspectionModel model)
        {
            // The three shots of the edge stage, in the order the model holds them.
            NLLocation first = model.FirstPoint.Location;
            NLLocation second = model.SecondPoint.Location;
            NLLocation third = model.ThirdPoint.Location;
            IDoubleFormatter distance = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);
            if (model.CurrentManholeType == ManholeInspectionModel.ManholeType.Eccentric)
            {
                double x, y, radius;
                // GetCircleFrom3Pts fits the circle through the three points and returns false
                // when they lie in one line. For example, (0,0), (2,0) and (0,2) give centre (1,1)
                // and radius √2.
                if (!NLMath.GetCircleFrom3Pts(Coordinate(first), Coordinate(second), Coordinate(third), out x, out y, out radius))
                {
                    // The model is reset before the error is raised, so the shots can be taken
                    // again as the message asks.
                    model.Reset();
                    throw new CommandException("the edge shots lie in one line: shoot them again");
                }
                model.ManholeCenterMeasuredLoc = new NLLocation(x, y);
                // UpdateOuterEdge is given the fitted centre, and the radius printed next is read
                // back from the model.
                model.UpdateOuterEdge(model.ManholeCenterMeasuredLoc);
                output.WriteLine("manhole radius {0}", distance.ToString(model.ManholeMeasuredRadius, false, true));
            }
            else
            {
                model.ManholeCenterMeasuredLoc = ManholeInspectionModel.ComputeEccentricBoxedManholeCenter(first, second, third);
                // Example: with corners (0,0), (4,0) and (4,2), the missing corner is (0,2). If
                // the centre is (2,1), the corner computed next is (4,0), which is the one between
                // the other two.
                NLLocation missing = NLMath.FindMissingCornerOfRectangle(first, second, third);
                // The corner between the other two faces the missing one across the centre.
                NLLocation between = new NLLocation(2.0 * model.ManholeCenterMeasuredLoc.x - missing.x, 2.0 * model.ManholeCenterMeasuredLoc.y - missing.y);
                // The corner between the others is at distance 0 from itself, so Take(2) keeps
                // only the two outer corners, farther first. From (4,0), (0,0) lies 4 away and
                // (4,2) lies 2 away, giving length 4 and width 2.
                NLLocation[] ends = new[] { first, second, third }.OrderByDescending(p => between.Inverse(p)).Take(2).ToArray();
                model.BoxMeasuredLength = between.Inverse(ends[0]);
                model.BoxMeasuredWidth = between.Inverse(ends[1]);
                // The orientation shown is the long side's, its grid azimuth below 180°; the model
                // turns a box drawn lengthwise along +y by the angle from +y to that side.
                double longSide = between.Azimuth(ends[0]);
                // When the grid azimuth is 180° or more, the direction is turned half a turn, so
                // measuring the side from either end gives the same orientation.
                longSide = NLMath.GridAzimuth(longSide) >= Math.PI ? NLMath.Mod2PI(longSide + Math.PI) : longSide;
                model.BoxOrientation = NLMath.Mod2PI(longSide - Math.PI / 2.0);
                output.WriteLine("box {0} by {1}, orientation {2}", distance.ToString(model.BoxMeasuredLength, false, true), distance.ToString(model.BoxMeasuredWidth, false, true),
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Bearings).ToString(longSide));
            }
            // Printed for both the circle and the box branch.
            output.WriteLine("manhole centre " + PointText(new LocationPoint(model.ManholeCenterMeasuredLoc)));
            // The same model switches to cover points, and the index rewinds so the next shots
            // fill the cover stage and ManholeShot routes to ManholeCover.
            model.CurrentMeasurementType = ManholeInspectionModel.MeasurementType.CoverPoint;
            model.SetCurrentPointIndex(0);
            output.WriteLine("shoot three points of the cover");
        }

        /// <summary>
        /// Copies x, y and z into the VCOORD form that the circle fit takes.
        /// </summary>
        private static VCOORD Coordinate(NLLocation location)
        {
            return new VCOORD { x = location.x, y = location.y, z = location.z };
        }

        /// <summary>The cover circle, then what it gives: the centre, and for an eccentric manhole the entrance.</summary>
        private void ManholeCover(ManholeInspectionModel model)
        {
            // Cleared first, so a null after UpdateRadius means no cover circle could be fitted
            // from these shots.
            model.ManholeCoverMeasuredLoc = null;
            // A concentric manhole has no measured centre yet, so the first cover point is passed
            // in its place.
            model.UpdateRadius(model.ManholeCenterMeasuredLoc ?? model.FirstPoint.Location);
            if (model.ManholeCoverMeasuredLoc == null)
            {
                model.Reset();
                throw new CommandException("the cover shots lie in one line: shoot them again");
            }
            IDoubleFormatter distance = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);
            IDoubleFormatter bearing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Bearings);
            output.WriteLine("cover centre " + PointText(new LocationPoint(model.ManholeCoverMeasuredLoc)));
            output.WriteLine("cover radius {0}", distance.ToString(model.ManholeCoverMeasuredRadius, false, true));
            output.WriteLine("manhole centre " + PointText(new LocationPoint(model.ManholeCenterMeasuredLoc)));
            // The entrance bearing and distance, like the orientation below, are printed only when
            // the model has set them.
            if (model.MeasuredBearingToEntrance.HasValue)
            {
                output.WriteLine("bearing to entrance {0}", bearing.ToString(model.MeasuredBearingToEntrance.Value));
                output.WriteLine("distance to entrance {0}", distance.ToString(model.MeasuredDistanceToEntrance.Value, false, true));
            }
            if (model.MeasuredOrientation.HasValue)
            {
                output.WriteLine("orientation {0}", bearing.ToString(model.MeasuredOrientation.Value));
            }
        }
    }
}
