using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A straight segment of a job line between two of its points.
    /// </summary>
    public class GCJobSegment : IGCSegment
    {
        public GCJobSegment(IGCPoint point1, IGCPoint point2)
        {
            Point1 = point1;
            Point2 = point2;
        }

        public IGCPoint Point1 { get; private set; }

        public IGCPoint Point2 { get; private set; }
    }
}
