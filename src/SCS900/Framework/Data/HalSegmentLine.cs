namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A straight on from the end of the HAL: its direction (the library's angle) and length.</summary>
    public class HalSegmentLine : IHalElement
    {
        public HalSegmentLine(double azimuth, double length)
        {
            Azimuth = azimuth;
            Length = length;
        }

        public double Azimuth { get; private set; }

        public double Length { get; private set; }
    }
}
