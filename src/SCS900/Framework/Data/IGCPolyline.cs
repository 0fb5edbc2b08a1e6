namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A job line: a chain of segments through its points.
    /// </summary>
    public interface IGCPolyline
    {
        string Name { get; }

        int PointCount { get; }

        IGCPoint GetPoint(int index);

        int SegmentCount { get; }

        IGCSegment GetSegment(int index);
    }
}
