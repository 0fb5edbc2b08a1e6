using System;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.Notelib
{
    /// <summary>
    /// A circular arc from Point1 to Point2 about its centre (the radius point), turning left or
    /// right.
    /// </summary>
    public class NLArcSegment : SCS900PLineSegment, IGCArcSegment
    {
        private readonly NLLocation centre;
        private readonly bool left;

        /// <param name="left">True when the arc turns left (anticlockwise) from start to end.</param>
        /// <param name="hasStations">True when the segment carries the stations given.</param>
        public NLArcSegment(NLLocation start, NLLocation radiusPoint, NLLocation end, bool left, bool hasStations, double startStation, double endStation)
            : this(new LocationPoint(start), radiusPoint, new LocationPoint(end), left, hasStations, startStation, endStation)
        {
        }

        /// <summary>An arc between two points, such as a job line's.</summary>
        public NLArcSegment(IGCPoint start, NLLocation radiusPoint, IGCPoint end, bool left, bool hasStations, double startStation, double endStation)
            : base(start, end, hasStations, startStation, endStation)
        {
            centre = radiusPoint;
            this.left = left;
        }

        public NLLocation RadiusPoint
        {
            get { return centre; }
        }

        public double Radius
        {
            get { return centre.Inverse(Point1.Location); }
        }

        public bool Left
        {
            get { return left; }
        }

        /// <summary>The angle turned about the centre from the start to the end, in [0, 2π).</summary>
        public double Sweep
        {
            get { return Turn(AngleFromCentre(Point2.Location)); }
        }

        public override double Length
        {
            get { return Radius * Sweep; }
        }

        /// <summary>The direction of travel at the start.</summary>
        public double InitialAzimuth
        {
            get { return AzimuthAt(0.0); }
        }

        /// <summary>The direction of travel at the end.</summary>
        public double FinalAzimuth
        {
            get { return AzimuthAt(Length); }
        }

        /// <summary>True when the arc turns through more than half a circle.</summary>
        public bool IsLarge()
        {
            return Sweep > Math.PI;
        }

        /// <summary>The point halfway along the arc.</summary>
        public NLLocation MidPoint()
        {
            return LocationAt(Length / 2.0);
        }

        private double AngleFromCentre(NLLocation location)
        {
            double angle;
            centre.Inverse(location, out angle);
            return angle;
        }

        /// <summary>The angle turned about the centre from the start to the direction, in the arc's direction.</summary>
        private double Turn(double angle)
        {
            double start = AngleFromCentre(Point1.Location);
            return NLMath.Mod2PI(left ? angle - start : start - angle);
        }

        private double RadialAngleAt(double distance)
        {
            double turned = distance / Radius;
            return AngleFromCentre(Point1.Location) + (left ? turned : -turned);
        }

        public override NLLocation LocationAt(double distance)
        {
            return new NLLocation(centre.x, centre.y).Traverse2D(RadialAngleAt(distance), Radius);
        }

        public override double AzimuthAt(double distance)
        {
            return NLMath.Mod2PI(RadialAngleAt(distance) + (left ? NLMath.HalfPI : -NLMath.HalfPI));
        }

        protected override bool Project(NLLocation location, out double distance, out double offset)
        {
            double angle;
            double fromCentre = centre.Inverse(location, out angle);
            distance = Radius * Turn(angle);
            offset = left ? fromCentre - Radius : Radius - fromCentre;
            return !NLMath.IsZeroDistance(fromCentre);
        }
    }
}
