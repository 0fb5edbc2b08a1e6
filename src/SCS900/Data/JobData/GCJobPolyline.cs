using System;
using System.Collections.Generic;
using System.Text;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A line stored in the job: straight and arc segments through job points, in order, with
    /// its attributes.
    /// </summary>
    public class GCJobPolyline : SCS900Polyline
    {
        private readonly string name;

        /// <summary>How each segment was given in the job file: empty for a straight one.</summary>
        private readonly List<string> shapes = new List<string>();

        public GCJobPolyline(string name)
        {
            this.name = name;
            Attributes = new ShapeAttributeMap();
        }

        /// <summary>The name the user gave the line (its description), else its record name.</summary>
        public override string Name
        {
            get { return Attributes[PolylineAttributes.Description] as string ?? name; }
        }

        /// <summary>The attributes the job keeps for the line.</summary>
        public ShapeAttributeMap Attributes { get; set; }

        public override object this[ShapeAttribute attribute]
        {
            get { return Attributes[attribute]; }
        }

        /// <summary>Appends a segment with the words that describe its shape in the job file.</summary>
        public void AddSegment(SCS900PLineSegment segment, string shape)
        {
            AddSegment(segment);
            shapes.Add(shape);
        }

        /// <summary>The words of segment i's shape: empty for a straight one.</summary>
        private string Shape(int index)
        {
            return index < shapes.Count ? shapes[index] : string.Empty;
        }

        /// <summary>
        /// The line with the point left out: the segments on either side of it become one
        /// straight segment. A closed line that starts at the point stays closed.
        /// </summary>
        public GCJobPolyline WithoutPoint(IGCPoint point)
        {
            GCJobPolyline result = new GCJobPolyline(name) { Attributes = Attributes };
            bool reclose = Closed && GetPoint(0) == point;
            IGCPoint from = null;
            bool joined = false;
            for (int i = 0; i <= SegmentCount; i++)
            {
                IGCPoint vertex = GetPoint(i);
                if (vertex == point)
                {
                    joined = true;
                    continue;
                }
                if (from != null)
                {
                    if (joined)
                    {
                        result.AddSegment(new NLLineSegment(from, vertex, false, 0.0, 0.0), string.Empty);
                    }
                    else
                    {
                        result.AddSegment((SCS900PLineSegment)GetSegment(i - 1), Shape(i - 1));
                    }
                }
                from = vertex;
                joined = false;
            }
            if (reclose && result.SegmentCount > 1)
            {
                result.AddSegment(new NLLineSegment(from, result.GetPoint(0), false, 0.0, 0.0), string.Empty);
            }
            result.ReStation();
            return result;
        }

        /// <summary>The points and segment shapes as the job file writes them: "A B arc 50 right C".</summary>
        public string Path
        {
            get
            {
                StringBuilder path = new StringBuilder(GetPoint(0).Name);
                for (int i = 0; i < SegmentCount; i++)
                {
                    // A segment added without words is straight.
                    if (Shape(i).Length > 0)
                    {
                        path.Append(' ').Append(Shape(i));
                    }
                    path.Append(' ').Append(GetPoint(i + 1).Name);
                }
                return path.ToString();
            }
        }
    }
}
