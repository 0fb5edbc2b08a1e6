using System.Drawing;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// A point on the map: a dot, an icon or a bitmap, with an optional label.
    /// </summary>
    public class MapPoint : MapObject
    {
        public NLLocation Location { get; set; }

        public string Name { get; set; }

        public Icon Icon { get; set; }

        public Bitmap Bitmap { get; set; }

        public bool IsFilled { get; set; }

        public int PointWidth { get; set; }

        public int SelectedWidth { get; set; }
    }
}
