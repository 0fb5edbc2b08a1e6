using System;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A straight or arc segment of a polyline, with its stations. Offsets are signed, right of
    /// the direction of travel positive.
    /// </summary>
    public abstract class SCS900PLineSegment : IGCStationedSegment
    {
        private const double Tolerance = 1e-6;

        private bool fixedStations;
        private double startStation;
        private double endStation;

        /// <param name="hasStations">True when the segment carries the stations given; else they
        /// run from 0 until the polyline restations it.</param>
        protected SCS900PLineSegment(IGCPoint point1, IGCPoint point2, bool hasStations, double startStation, double endStation)
        {
            Point1 = point1;
            Point2 = point2;
            fixedStations = hasStations;
            this.startStation = hasStations ? startStation : 0.0;
            this.endStation = endStation;
        }

        public IGCPoint Point1 { get; private set; }

        public IGCPoint Point2 { get; private set; }

        public double StartStation
        {
            get { return startStation; }
        }

        public double EndStation
        {
            get { return fixedStations ? endStation : startStation + Length; }
        }

        /// <summary>The length along the segment.</summary>
        public abstract double Length { get; }

        /// <summary>The plan location at the distance along the segment, or along its extension.</summary>
        public abstract NLLocation LocationAt(double distance);

        /// <summary>The direction of travel at the distance along the segment, anticlockwise from +x.</summary>
        public abstract double AzimuthAt(double distance);

        /// <summary>
        /// The distance along the segment (or its extension) of the foot of the location, and the
        /// location's offset from it; false when there is no foot.
        /// </summary>
        protected abstract bool Project(NLLocation location, out double distance, out double offset);

        /// <summary>True while the segment carries stations of its own.</summary>
        internal bool HasStations
        {
            get { return fixedStations; }
        }

        /// <summary>Moves the segment to start at the station.</summary>
        internal void SetStartStation(double station)
        {
            fixedStations = false;
            startStation = station;
        }

        /// <summary>
        /// The station and offset of the location, and the point on the segment abreast of it
        /// (with the elevation interpolated between the ends); false when the location is not
        /// abreast of the segment.
        /// </summary>
        public bool StationOffsetOfPoint(NLLocation location, out double station, out double offset, out NLLocation onSegment)
        {
            double distance;
            station = NLConstants.NL_MISSING_DOUBLE;
            onSegment = null;
            if (!Project(location, out distance, out offset) || distance < -Tolerance || distance > Length + Tolerance)
            {
                offset = NLConstants.NL_MISSING_DOUBLE;
                return false;
            }
            distance = Math.Min(Math.Max(distance, 0.0), Length);
            station = StartStation + distance;
            onSegment = LocationAt(distance);
            onSegment.z = ElevationAt(distance);
            return true;
        }

        /// <summary>The elevation at the distance along, interpolated between the ends; no value when either end has none.</summary>
        public double ElevationAt(double distance)
        {
            double z1 = Point1.Location.z;
            double z2 = Point2.Location.z;
            if (NLConstants.IsMissingValue(z1) || NLConstants.IsMissingValue(z2))
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            return Length > 0.0 ? z1 + (z2 - z1) * distance / Length : z1;
        }

        /// <summary>
        /// The distance along the ray from the origin in the direction to the foot of the location,
        /// and the location's offset from the ray (right positive).
        /// </summary>
        internal static void ProjectOnRay(NLLocation origin, double angle, NLLocation location, out double along, out double offset)
        {
            double dx = location.x - origin.x;
            double dy = location.y - origin.y;
            along = dx * Math.Cos(angle) + dy * Math.Sin(angle);
            offset = dx * Math.Sin(angle) - dy * Math.Cos(angle);
        }

        /// <summary>
        /// Where two segments meet when each is extended: a straight segment to its whole line,
        /// an arc to its whole circle. Returns the number of meeting points (0, 1 or 2); with two,
        /// the first is the nearer to the start of the first segment.
        /// </summary>
        public static int ExtendedSegmentIntersect(IGCStationedSegment segment1, IGCStationedSegment segment2, out NLLocation point1, out NLLocation point2)
        {
            point1 = null;
            point2 = null;
            IGCArcSegment arc1 = segment1 as IGCArcSegment;
            IGCArcSegment arc2 = segment2 as IGCArcSegment;
            NLLocation[] found;
            if (arc1 == null && arc2 == null)
            {
                NLLocation crossing;
                found = NLMath.LineXLine(segment1.Point1.Location, segment1.Point2.Location, segment2.Point1.Location, segment2.Point2.Location, out crossing, false)
                    ? new[] { crossing }
                    : new NLLocation[0];
            }
            else if (arc1 != null && arc2 != null)
            {
                found = CircleXCircle(arc1.RadiusPoint, arc1.Radius, arc2.RadiusPoint, arc2.Radius);
            }
            else
            {
                IGCSegment line = arc1 == null ? segment1 : segment2;
                IGCArcSegment arc = arc1 ?? arc2;
                found = LineXCircle(line.Point1.Location, line.Point2.Location, arc.RadiusPoint, arc.Radius);
            }

            if (found.Length == 2 && segment1.Point1.Location.Inverse(found[1]) < segment1.Point1.Location.Inverse(found[0]))
            {
                found = new[] { found[1], found[0] };
            }
            if (found.Length > 0)
            {
                point1 = found[0];
            }
            if (found.Length > 1)
            {
                point2 = found[1];
            }
            return found.Length;
        }

        private static NLLocation[] LineXCircle(NLLocation start, NLLocation end, NLLocation centre, double radius)
        {
            double azimuth;
            if (NLMath.IsZeroDistance(start.Inverse(end, out azimuth)))
            {
                return new NLLocation[0];
            }
            double along;
            double offset;
            ProjectOnRay(start, azimuth, centre, out along, out offset);
            double gap = Math.Abs(offset) - radius;
            if (gap > Tolerance)
            {
                return new NLLocation[0];
            }
            NLLocation foot = start.Traverse2D(azimuth, along);
            if (gap > -Tolerance)
            {
                return new[] { new NLLocation(foot.x, foot.y) };
            }
            double half = Math.Sqrt(radius * radius - offset * offset);
            return new[] { new NLLocation(foot.x, foot.y).Traverse2D(azimuth, -half), new NLLocation(foot.x, foot.y).Traverse2D(azimuth, half) };
        }

        private static NLLocation[] CircleXCircle(NLLocation centre1, double radius1, NLLocation centre2, double radius2)
        {
            double azimuth;
            double d = centre1.Inverse(centre2, out azimuth);
            if (NLMath.IsZeroDistance(d) || d > radius1 + radius2 + Tolerance || d < Math.Abs(radius1 - radius2) - Tolerance)
            {
                return new NLLocation[0];
            }
            double a = (radius1 * radius1 - radius2 * radius2 + d * d) / (2.0 * d);
            double h = Math.Sqrt(Math.Max(0.0, radius1 * radius1 - a * a));
            NLLocation foot = new NLLocation(centre1.x, centre1.y).Traverse2D(azimuth, a);
            if (h < Tolerance)
            {
                return new[] { foot };
            }
            return new[] { foot.Traverse2D(azimuth + NLMath.HalfPI, h), foot.Traverse2D(azimuth - NLMath.HalfPI, h) };
        }
    }
}
