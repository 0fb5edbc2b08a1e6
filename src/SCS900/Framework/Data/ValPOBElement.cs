namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The start of a VAL: its station and elevation.</summary>
    public class ValPOBElement : IValElement
    {
        public ValPOBElement(double station, double elevation)
        {
            Station = station;
            Elevation = elevation;
        }

        public double Station { get; private set; }

        public double Elevation { get; private set; }
    }
}
