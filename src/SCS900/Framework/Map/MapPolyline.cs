using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// A chain of straight lines through its points, in order.
    /// </summary>
    public class MapPolyline : MapObject
    {
        private readonly List<NLLocation> points = new List<NLLocation>();

        public IList<NLLocation> Points
        {
            get { return points; }
        }

        public bool DrawArrowsFlag { get; set; }

        public void AddPoint(NLLocation location)
        {
            points.Add(location);
        }
    }
}
