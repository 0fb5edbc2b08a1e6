namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A point of intersection (PI) of two straights joined by an arc of the radius.</summary>
    public class HalPIArc : HalPILine
    {
        public HalPIArc(double north, double east, double radius)
            : base(north, east)
        {
            Radius = radius;
        }

        public double Radius { get; private set; }
    }
}
