namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A point of intersection (PI) of two straights with no curve, or the end of the straights.</summary>
    public class HalPILine : IHalElement
    {
        public HalPILine(double north, double east)
        {
            North = north;
            East = east;
        }

        public double North { get; private set; }

        public double East { get; private set; }
    }
}
