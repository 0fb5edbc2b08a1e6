using System.Drawing;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// The members every map object has.
    /// </summary>
    public abstract class MapObject : IMapObject
    {
        public Color Color { get; set; }

        public bool SelectFlag { get; set; }

        public bool AlwaysDrawFlag { get; set; }
    }
}
