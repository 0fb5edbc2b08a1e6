namespace Brimeto.Notelib
{
    /// <summary>
    /// A plan rectangle; a new one has no bounds and holds everything.
    /// </summary>
    public class NLExtents
    {
        public NLExtents()
            : this(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity)
        {
        }

        public NLExtents(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double MinX { get; private set; }

        public double MinY { get; private set; }

        public double MaxX { get; private set; }

        public double MaxY { get; private set; }

        public bool Contains(NLLocation location)
        {
            return location.x >= MinX && location.x <= MaxX && location.y >= MinY && location.y <= MaxY;
        }
    }
}
