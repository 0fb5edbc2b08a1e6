/*
 * Maps view extents onto a picture's pixels. The constructor fixes one scale for both axes and the
 * margins that centre the view. ViewToDevice then turns any extents into a pixel rectangle, with y
 * flipped so that up in the view is up on screen.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// Fits view extents into a picture at one scale for both axes, centred, with y up.
    /// </summary>
    public class GCMapTransformer : IGCMapTransformer
    {
        private readonly NLExtents view;
        private readonly double scale;
        private readonly double marginX;
        private readonly double marginY;

        public GCMapTransformer(NLExtents view, Size device)
        {
            this.view = view;
            // The smaller ratio makes the whole view fit, and the other axis gets equal margins.
            // For a 200 by 100 picture and a 10 by 10 view, the scale is min(20, 10) = 10, marginX
            // is (200 - 100) / 2 = 50 and marginY is 0.
            scale = Math.Min(device.Width / view.Width, device.Height / view.Height);
            marginX = (device.Width - view.Width * scale) / 2.0;
            marginY = (device.Height - view.Height * scale) / 2.0;
        }

        public void ViewToDevice(NLExtents viewExtents, out Rectangle deviceRect)
        {
            int left = (int)Math.Round(marginX + (viewExtents.Left - view.Left) * scale);
            // Pixel rows grow downward, so the pixel top is measured down from the view's top edge
            // rather than up from its bottom.
            int top = (int)Math.Round(marginY + (view.Top - viewExtents.Top) * scale);
            int right = (int)Math.Round(marginX + (viewExtents.Right - view.Left) * scale);
            int bottom = (int)Math.Round(marginY + (view.Top - viewExtents.Bottom) * scale);
            deviceRect = Rectangle.FromLTRB(left, top, right, bottom);
        }
    }
}
