using System.Drawing;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>Turns view coordinates (x to the right, y up) into a picture's pixels.</summary>
    public interface IGCMapTransformer
    {
        /// <summary>The pixel rectangle that the view extents cover.</summary>
        void ViewToDevice(NLExtents viewExtents, out Rectangle deviceRect);
    }
}
