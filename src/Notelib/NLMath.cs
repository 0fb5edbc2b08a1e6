using System;

namespace Brimeto.Notelib
{
    /// <summary>
    /// Plane geometry: angles, line crossings and circles. Directions are radians anticlockwise
    /// from the +x axis.
    /// </summary>
    public static class NLMath
    {
        /// <summary>Distances below this (metres) count as zero.</summary>
        private const double DistanceTolerance = 1e-4;

        /// <summary>The angle brought into [0, 2π).</summary>
        public static double Mod2PI(double angle)
        {
            double result = angle % (2.0 * Math.PI);
            if (result < 0.0)
            {
                result += 2.0 * Math.PI;
            }
            return result >= 2.0 * Math.PI ? 0.0 : result;
        }

        /// <summary>
        /// The grid azimuth (clockwise from north) of a direction anticlockwise from +x, in
        /// [0, 2π); as the turn is its own inverse, it also gives the direction of an azimuth.
        /// </summary>
        public static double GridAzimuth(double angle)
        {
            return Mod2PI(HalfPI - angle);
        }

        /// <summary>Angles closer than this (radians) count as the same.</summary>
        private const double AngleTolerance = 1e-9;

        /// <summary>The side of a line something lies on, looking along the line.</summary>
        public enum SideType
        {
            Left,
            Right
        }

        public static double DEG2RAD(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>True when the two directions differ by no more than the tolerance (radians).</summary>
        public static bool IsSameAngle(double angle1, double angle2, double tolerance)
        {
            double difference = Mod2PI(angle1 - angle2);
            return Math.Min(difference, 2.0 * Math.PI - difference) <= Math.Abs(tolerance) + AngleTolerance;
        }

        /// <summary>
        /// The location reached from the origin by going down (in the direction) and then out
        /// (square to it, right positive); the elevation stays.
        /// </summary>
        public static NLLocation ComputeLocationFromDownAndOut(NLLocation origin, double angle, double down, double offset)
        {
            return origin.Traverse2D(angle, down).Traverse2D(angle - HalfPI, offset);
        }

        /// <summary>The location the fraction of the way from the first to the second, elevation included when both have one.</summary>
        public static NLLocation LinearInterpolate(NLLocation from, NLLocation to, double fraction)
        {
            bool bothElevations = !NLConstants.IsMissingValue(from.z) && !NLConstants.IsMissingValue(to.z);
            return new NLLocation(from.x + (to.x - from.x) * fraction, from.y + (to.y - from.y) * fraction,
                bothElevations ? from.z + (to.z - from.z) * fraction : NLConstants.NL_MISSING_DOUBLE);
        }

        /// <summary>Turns the point about the centre anticlockwise by the angle (radians).</summary>
        public static void RotatePointAroundPoint(NLLocation centre, ref NLLocation point, double angle)
        {
            double dx = point.x - centre.x;
            double dy = point.y - centre.y;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            point = new NLLocation(centre.x + dx * cos - dy * sin, centre.y + dx * sin + dy * cos, point.z);
        }

        /// <summary>
        /// The two of three rectangle corners that face each other across the rectangle (the
        /// farthest apart), and the corner between them.
        /// </summary>
        private static void SplitRectangleCorners(NLLocation p1, NLLocation p2, NLLocation p3, out NLLocation a, out NLLocation b, out NLLocation corner)
        {
            double d12 = p1.Inverse(p2);
            double d13 = p1.Inverse(p3);
            double d23 = p2.Inverse(p3);
            if (d12 >= d13 && d12 >= d23)
            {
                a = p1; b = p2; corner = p3;
            }
            else if (d13 >= d23)
            {
                a = p1; b = p3; corner = p2;
            }
            else
            {
                a = p2; b = p3; corner = p1;
            }
        }

        /// <summary>The centre of the rectangle that three of its corners give.</summary>
        public static NLLocation ComputeCenterOfRectangle(NLLocation p1, NLLocation p2, NLLocation p3)
        {
            NLLocation a, b, corner;
            SplitRectangleCorners(p1, p2, p3, out a, out b, out corner);
            return LinearInterpolate(a, b, 0.5);
        }

        /// <summary>The fourth corner of the rectangle that three of its corners give.</summary>
        public static NLLocation FindMissingCornerOfRectangle(NLLocation p1, NLLocation p2, NLLocation p3)
        {
            NLLocation a, b, corner;
            SplitRectangleCorners(p1, p2, p3, out a, out b, out corner);
            return new NLLocation(a.x + b.x - corner.x, a.y + b.y - corner.y);
        }

        /// <summary>True when both angles give the same direction.</summary>
        public static bool IsSameAngle(double angle1, double angle2)
        {
            double difference = Mod2PI(angle1 - angle2);
            return difference < AngleTolerance || 2.0 * Math.PI - difference < AngleTolerance;
        }

        public static void Swap<T>(ref T value1, ref T value2)
        {
            T value = value1;
            value1 = value2;
            value2 = value;
        }

        /// <summary>
        /// True when two segments cross in plan, each through the other's inside; segments that
        /// only touch, end to end or an end on the other, do not cross.
        /// </summary>
        public static bool SegmentsCrossH(NLLocation a1, NLLocation a2, NLLocation b1, NLLocation b2)
        {
            NLLocation crossing;
            return LineXLine(a1, a2, b1, b2, out crossing, true)
                && !crossing.IsEqual2d(a1) && !crossing.IsEqual2d(a2) && !crossing.IsEqual2d(b1) && !crossing.IsEqual2d(b2);
        }

        /// <summary>
        /// The cut (positive: the measured ground stands above the design) or fill (negative) at
        /// a point; no value when either elevation is unknown.
        /// </summary>
        public static double ComputeCutFill(double designElevation, double measuredElevation)
        {
            if (NLConstants.IsMissingValue(designElevation) || NLConstants.IsMissingValue(measuredElevation))
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            return measuredElevation - designElevation;
        }

        /// <summary>True for a cut value, false for a fill (or none).</summary>
        public static bool IsCut(double cutFill)
        {
            return cutFill > 0.0 && !NLConstants.IsMissingValue(cutFill);
        }

        /// <summary>The size of the value; the "no value" marker stays as it is.</summary>
        public static double Abs(double value)
        {
            return NLConstants.IsMissingValue(value) ? value : Math.Abs(value);
        }

        /// <summary>True when two stations are the same, within a millimetre.</summary>
        public static bool IsZeroStationDistance(double stationDifference)
        {
            return Math.Abs(stationDifference) < 1e-3;
        }

        public static bool IsZeroDistance(double distance)
        {
            return Math.Abs(distance) < DistanceTolerance;
        }

        /// <summary>True when two distances are the same, within the distance tolerance.</summary>
        public static bool IsSameDistance(double distance1, double distance2)
        {
            return IsZeroDistance(distance1 - distance2);
        }

        /// <summary>
        /// Where the line through loc1 along angle1 meets the line through loc2 along angle2 (angles
        /// as Traverse2D takes them); false for parallel lines.
        /// </summary>
        public static bool LineXLine(NLLocation loc1, double angle1, NLLocation loc2, double angle2, out NLLocation crossing)
        {
            return LineXLine(loc1, loc1.Traverse2D(angle1, 1.0), loc2, loc2.Traverse2D(angle2, 1.0), out crossing, false);
        }

        /// <summary>
        /// The angle at the vertex, turned clockwise from the direction to the first point to the
        /// direction to the third, in [0, 2π); false when either leg has no length.
        /// </summary>
        public static bool IncludedAngle(NLLocation first, NLLocation vertex, NLLocation third, out double angle)
        {
            double toFirst;
            double toThird;
            double leg1 = vertex.Inverse(first, out toFirst);
            double leg2 = vertex.Inverse(third, out toThird);
            if (IsZeroDistance(leg1) || IsZeroDistance(leg2))
            {
                angle = NLConstants.NL_MISSING_DOUBLE;
                return false;
            }
            angle = Mod2PI(toFirst - toThird);
            return true;
        }

        /// <summary>
        /// Where the line through a1 and a2 meets the line through b1 and b2, in plan. With
        /// withinSegments, the crossing must lie on both segments, ends included. False for
        /// parallel lines, and for segments that do not reach each other.
        /// </summary>
        public static bool LineXLine(NLLocation a1, NLLocation a2, NLLocation b1, NLLocation b2, out NLLocation crossing, bool withinSegments)
        {
            crossing = null;
            double ax = a2.x - a1.x;
            double ay = a2.y - a1.y;
            double bx = b2.x - b1.x;
            double by = b2.y - b1.y;
            double denominator = ax * by - ay * bx;
            double scale = Math.Sqrt((ax * ax + ay * ay) * (bx * bx + by * by));
            if (scale == 0.0 || Math.Abs(denominator) <= 1e-12 * scale)
            {
                return false;
            }
            double dx = b1.x - a1.x;
            double dy = b1.y - a1.y;
            double t = (dx * by - dy * bx) / denominator;
            double u = (dx * ay - dy * ax) / denominator;
            if (withinSegments && (t < -1e-12 || t > 1.0 + 1e-12 || u < -1e-12 || u > 1.0 + 1e-12))
            {
                return false;
            }
            crossing = new NLLocation(a1.x + t * ax, a1.y + t * ay);
            return true;
        }

        /// <summary>
        /// True when the point lies on the line through a and b, within the tolerance (metres)
        /// in plan; with withinSegment, between a and b too.
        /// </summary>
        public static bool IsPointOnLine(NLLocation point, NLLocation a, NLLocation b, bool withinSegment, double tolerance)
        {
            double dx = b.x - a.x;
            double dy = b.y - a.y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length == 0.0)
            {
                return point.Inverse(a) <= tolerance;
            }
            double along = ((point.x - a.x) * dx + (point.y - a.y) * dy) / length;
            double offset = ((point.x - a.x) * dy - (point.y - a.y) * dx) / length;
            return Math.Abs(offset) <= tolerance && (!withinSegment || (along >= -tolerance && along <= length + tolerance));
        }

        /// <summary>
        /// The centre and radius of the circle through three points; false when they lie on one
        /// line.
        /// </summary>
        public static bool GetCircleFrom3Pts(VCOORD p1, VCOORD p2, VCOORD p3, out double centreX, out double centreY, out double radius)
        {
            // Worked relative to the first point, which keeps large coordinates precise.
            double bx = p2.x - p1.x;
            double by = p2.y - p1.y;
            double cx = p3.x - p1.x;
            double cy = p3.y - p1.y;
            double d = 2.0 * (bx * cy - by * cx);
            if (Math.Abs(d) <= 1e-12 * Math.Sqrt((bx * bx + by * by) * (cx * cx + cy * cy)) || d == 0.0)
            {
                centreX = centreY = radius = NLConstants.NL_MISSING_DOUBLE;
                return false;
            }
            double b2 = bx * bx + by * by;
            double c2 = cx * cx + cy * cy;
            double ux = (cy * b2 - by * c2) / d;
            double uy = (bx * c2 - cx * b2) / d;
            centreX = p1.x + ux;
            centreY = p1.y + uy;
            radius = Math.Sqrt(ux * ux + uy * uy);
            return true;
        }

        /// <summary>A quarter turn.</summary>
        public const double HalfPI = Math.PI / 2.0;

        /// <summary>The angle (radians up from the level) of a grade given as rise over run.</summary>
        public static double SlopeToRad(double slope)
        {
            return Math.Atan(slope);
        }

        /// <summary>
        /// The grade from the hinge out to the location in a section (x the offset, y the
        /// elevation): the rise over the run going out to the left or right; the "no value"
        /// marker when either has no elevation or the two stand one above the other.
        /// </summary>
        public static double SlopeBetweenXSectionLoc(NLLocation xSectionLoc, NLLocation xHingeLoc, bool left)
        {
            double run = left ? xHingeLoc.x - xSectionLoc.x : xSectionLoc.x - xHingeLoc.x;
            if (IsZeroDistance(run) || NLConstants.IsMissingValue(xSectionLoc.y) || NLConstants.IsMissingValue(xHingeLoc.y))
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            return (xSectionLoc.y - xHingeLoc.y) / run;
        }


        /// <summary>The angle brought into [0, π/2).</summary>
        public static double modPIHalf(double angle)
        {
            double result = angle % HalfPI;
            return result < 0.0 ? result + HalfPI : result;
        }

        /// <summary>The distance in the plan from the line through p1 and p2 (the point p1 when they meet) to the location.</summary>
        public static double DistanceFromLineToPoint2D(NLLocation p1, NLLocation p2, NLLocation location)
        {
            double length = p1.Inverse(p2);
            if (IsZeroDistance(length))
            {
                return p1.Inverse(location);
            }
            return Math.Abs((p2.x - p1.x) * (location.y - p1.y) - (p2.y - p1.y) * (location.x - p1.x)) / length;
        }

        /// <summary>The angle of the direction (x, y), as Math.Atan2, and 0 for no direction.</summary>
        public static double RobustAtan2(double y, double x)
        {
            return x == 0.0 && y == 0.0 ? 0.0 : Math.Atan2(y, x);
        }

        /// <summary>The location at the distance from the origin along the direction (as Traverse2D takes it).</summary>
        public static NLLocation GetLocation(NLLocation origin, double direction, double distance)
        {
            return origin.Traverse2D(direction, distance);
        }
    }
}
