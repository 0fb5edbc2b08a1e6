/*
 * A straight map line between two locations, with a width, a dash style and an arrows option.
 */
using System.Drawing.Drawing2D;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// A straight line between two locations.
    /// </summary>
    public class MapLine : MapObject
    {
        public MapLine()
        {
            // A new line draws solid unless a dash style is set.
            DashStyle = DashStyle.Solid;
        }

        public NLLocation Location1 { get; set; }

        public NLLocation Location2 { get; set; }

        public int LineWidth { get; set; }

        public DashStyle DashStyle { get; set; }

        public bool DrawArrowsFlag { get; set; }
    }
}
