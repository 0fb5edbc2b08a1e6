using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// An arc from Location1 to Location2 about the radius (centre) location, turning left or right.
    /// </summary>
    public class MapArc : MapObject
    {
        public NLLocation Location1 { get; set; }

        public NLLocation Location2 { get; set; }

        public NLLocation RadiusLocation { get; set; }

        public bool Left { get; set; }

        public bool DrawWithDash { get; set; }
    }
}
