using System.Drawing;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// An object a model hands to the map view.
    /// </summary>
    public interface IMapObject
    {
        Color Color { get; set; }

        /// <summary>True when drawn as selected.</summary>
        bool SelectFlag { get; set; }

        /// <summary>True when drawn whatever the layer visibility.</summary>
        bool AlwaysDrawFlag { get; set; }
    }
}
