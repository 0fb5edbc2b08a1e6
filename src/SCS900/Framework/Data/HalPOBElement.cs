namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The point of beginning of a HAL, with its station.</summary>
    public class HalPOBElement : IHalElement
    {
        public HalPOBElement(double station, double north, double east)
        {
            Station = station;
            North = north;
            East = east;
        }

        public double Station { get; private set; }

        public double North { get; private set; }

        public double East { get; private set; }
    }
}
