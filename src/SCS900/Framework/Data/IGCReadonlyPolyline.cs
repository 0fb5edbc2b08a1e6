namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A line as it can be read: its points and segments.
    /// </summary>
    public interface IGCReadonlyPolyline : IGCShapeObject
    {
        string Name { get; }

        int PointCount { get; }

        IGCPoint GetPoint(int index);

        int SegmentCount { get; }

        IGCSegment GetSegment(int index);

        /// <summary>True when the line ends where it starts.</summary>
        bool Closed { get; }
    }
}
