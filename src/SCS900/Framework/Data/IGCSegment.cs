namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// One segment of a polyline, from Point1 to Point2.
    /// </summary>
    public interface IGCSegment
    {
        IGCPoint Point1 { get; }

        IGCPoint Point2 { get; }
    }
}
