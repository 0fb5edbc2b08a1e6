using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// A line from a location on in a direction (radians anticlockwise from +x), drawn to the edge of the view.
    /// </summary>
    public class MapInfiniteLine : MapObject
    {
        public NLLocation StartLocation { get; set; }

        public double Azimuth { get; set; }

        public int LineWidth { get; set; }
    }
}
