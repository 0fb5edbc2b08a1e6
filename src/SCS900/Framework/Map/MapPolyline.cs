/*
 * A map chain of points with an optional elevation for the whole line, built by adding points in
 * drawing order.
 */
using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// A chain of straight lines through its points, in order.
    /// </summary>
    public class MapPolyline : MapObject, IMapPolyLine
    {
        private readonly List<NLLocation> points = new List<NLLocation>();

        public MapPolyline()
        {
            // Starts at the "no value" marker, so a line counts as a contour only once an
            // elevation is set.
            Elevation = NLConstants.NL_MISSING_DOUBLE;
        }

        public double Elevation { get; set; }

        public IList<NLLocation> Points
        {
            // Returns the list itself, so changes made through Points change this line.
            get { return points; }
        }

        public bool DrawArrowsFlag { get; set; }

        public void AddPoint(NLLocation location)
        {
            points.Add(location);
        }
    }
}
