namespace Brimeto.Notelib
{
    /// <summary>
    /// A point of a drawing: plan (or section) coordinates without elevation.
    /// </summary>
    public struct NLPointF
    {
        public NLPointF(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }

        public double Y { get; private set; }
    }
}
