using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A line stored in the job: straight segments through its points, in order.
    /// </summary>
    public class GCJobPolyline : IGCPolyline
    {
        private readonly List<IGCPoint> points;

        public GCJobPolyline(string name, IEnumerable<IGCPoint> points)
        {
            Name = name;
            this.points = new List<IGCPoint>(points);
        }

        public string Name { get; private set; }

        public int PointCount
        {
            get { return points.Count; }
        }

        public IGCPoint GetPoint(int index)
        {
            return points[index];
        }

        public int SegmentCount
        {
            get { return points.Count - 1; }
        }

        public IGCSegment GetSegment(int index)
        {
            return new GCJobSegment(points[index], points[index + 1]);
        }
    }
}
