namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>An arc on from the end of the HAL: its direction at the start (the library's angle), length, radius and turn.</summary>
    public class HalSegmentArc : HalSegmentLine
    {
        public HalSegmentArc(double azimuth, double length, double radius, CurveDirection direction)
            : base(azimuth, length)
        {
            Radius = radius;
            Direction = direction;
        }

        public double Radius { get; private set; }

        public CurveDirection Direction { get; private set; }
    }
}
