namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A segment that knows its stations: the distance along its line at each end.
    /// </summary>
    public interface IGCStationedSegment : IGCSegment
    {
        double StartStation { get; }

        double EndStation { get; }
    }
}
