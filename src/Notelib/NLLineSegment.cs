using Brimeto.SCS900.Framework.Data;

namespace Brimeto.Notelib
{
    /// <summary>
    /// A straight segment from Point1 to Point2.
    /// </summary>
    public class NLLineSegment : SCS900PLineSegment
    {
        /// <param name="hasStations">True when the segment carries the stations given.</param>
        public NLLineSegment(NLLocation location1, NLLocation location2, bool hasStations, double startStation, double endStation)
            : this(new LocationPoint(location1), new LocationPoint(location2), hasStations, startStation, endStation)
        {
        }

        /// <summary>A segment between two named locations, such as the nodes of a section.</summary>
        public NLLineSegment(NLLocation location1, string name1, NLLocation location2, string name2, bool hasStations, double startStation, double endStation)
            : this(new LocationPoint(location1, name1), new LocationPoint(location2, name2), hasStations, startStation, endStation)
        {
        }

        /// <summary>A segment between two points, such as a job line's.</summary>
        public NLLineSegment(IGCPoint point1, IGCPoint point2, bool hasStations, double startStation, double endStation)
            : base(point1, point2, hasStations, startStation, endStation)
        {
        }

        public override double Length
        {
            get { return Point1.Location.Inverse(Point2.Location); }
        }

        private double Azimuth
        {
            get
            {
                double azimuth;
                Point1.Location.Inverse(Point2.Location, out azimuth);
                return azimuth;
            }
        }

        public override NLLocation LocationAt(double distance)
        {
            NLLocation start = Point1.Location;
            return new NLLocation(start.x, start.y).Traverse2D(Azimuth, distance);
        }

        public override double AzimuthAt(double distance)
        {
            return Azimuth;
        }

        protected override bool Project(NLLocation location, out double distance, out double offset)
        {
            ProjectOnRay(Point1.Location, Azimuth, location, out distance, out offset);
            return !NLMath.IsZeroDistance(Length);
        }
    }
}
