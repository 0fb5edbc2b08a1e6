using System.Collections.Generic;
using System.Text;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A line stored in the job: straight and arc segments through job points, in order.
    /// </summary>
    public class GCJobPolyline : SCS900Polyline
    {
        private readonly string name;

        /// <summary>How each segment was given in the job file: empty for a straight one.</summary>
        private readonly List<string> shapes = new List<string>();

        public GCJobPolyline(string name)
        {
            this.name = name;
        }

        public override string Name
        {
            get { return name; }
        }

        /// <summary>Appends a segment with the words that describe its shape in the job file.</summary>
        public void AddSegment(SCS900PLineSegment segment, string shape)
        {
            AddSegment(segment);
            shapes.Add(shape);
        }

        /// <summary>The points and segment shapes as the job file writes them: "A B arc 50 right C".</summary>
        public string Path
        {
            get
            {
                StringBuilder path = new StringBuilder(GetPoint(0).Name);
                for (int i = 0; i < SegmentCount; i++)
                {
                    if (shapes[i].Length > 0)
                    {
                        path.Append(' ').Append(shapes[i]);
                    }
                    path.Append(' ').Append(GetPoint(i + 1).Name);
                }
                return path.ToString();
            }
        }
    }
}
