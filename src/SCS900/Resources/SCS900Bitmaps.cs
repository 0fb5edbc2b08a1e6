/*
 * Supplies the stake-marking and batter-rail report diagrams as bitmaps. Every method and property
 * returns a new blank 96 by 96 bitmap from Blank, whatever labels it is passed, so none of the
 * text arguments reaches the picture. Because each call builds its own Bitmap, callers get a
 * separate object every time and dispose of it themselves.
 */
using System.Drawing;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Resources
{
    /// <summary>
    /// The program's report diagrams: blank placeholders of the diagram's size, as the pictures
    /// themselves are not part of the program.
    /// </summary>
    public static class SCS900Bitmaps
    {
        /// <summary>
        /// Gives every member the same size: a new 96 by 96 bitmap in the default 32-bit ARGB pixel
        /// format. It is built on each call rather than kept, so disposing one result never spoils
        /// another.
        /// </summary>
        private static Bitmap Blank()
        {
            return new Bitmap(96, 96);
        }

        /// <summary>
        /// The cut or fill caption and value passed here go unused, so the result is the same for
        /// any labels.
        /// </summary>
        public static Bitmap stakemark_measuredpoint(NLSmartString cutFillLabel, NLSmartString cutFill)
        {
            return Blank();
        }

        public static Bitmap stakemark_cut(NLSmartString stakeMark, NLSmartString cutFillLabel, NLSmartString cutFill)
        {
            return Blank();
        }

        /// <summary>
        /// This gives the same size and content as the cut diagram above; only the name tells a
        /// fill from a cut.
        /// </summary>
        public static Bitmap stakemark_fill(NLSmartString stakeMark, NLSmartString cutFillLabel, NLSmartString cutFill)
        {
            return Blank();
        }

        /// <summary>
        /// Six labels, three near and three far, and none of them reaches the image. The cc, cf, fc
        /// and ff forms, with or without TopOfStake, all return identical blank bitmaps.
        /// </summary>
        public static Bitmap stakemark_near_far_projection_TopOfStake_cc(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        public static Bitmap stakemark_near_far_projection_TopOfStake_cf(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        public static Bitmap stakemark_near_far_projection_TopOfStake_fc(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        public static Bitmap stakemark_near_far_projection_TopOfStake_ff(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        public static Bitmap stakemark_near_far_projection_cc(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        public static Bitmap stakemark_near_far_projection_cf(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        public static Bitmap stakemark_near_far_projection_fc(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        public static Bitmap stakemark_near_far_projection_ff(NLSmartString near1, NLSmartString near2, NLSmartString near3, NLSmartString far1, NLSmartString far2, NLSmartString far3)
        {
            return Blank();
        }

        /// <summary>
        /// The top_cut and top_fill variants take the same three labels as stakemark_cut and
        /// stakemark_fill and ignore them in the same way.
        /// </summary>
        public static Bitmap stakemark_top_cut(NLSmartString stakeMark, NLSmartString cutFillLabel, NLSmartString cutFill)
        {
            return Blank();
        }

        public static Bitmap stakemark_top_fill(NLSmartString stakeMark, NLSmartString cutFillLabel, NLSmartString cutFill)
        {
            return Blank();
        }
    

        /// <summary>
        /// From here on the diagrams are properties with no labels. Each get still calls Blank, so
        /// two reads give two separate bitmaps to dispose.
        /// </summary>
        public static Bitmap stakemark_nail
        {
            get { return Blank(); }
        }

        public static Bitmap stakemark_nail_top
        {
            get { return Blank(); }
        }

        /// <summary>
        /// The eight batter guide-nail diagrams pair cut and fill with top, bottom, out top and out
        /// bottom. All eight come back blank at 96 by 96.
        /// </summary>
        public static Bitmap cut_batter_guidenail_top_vga
        {
            get { return Blank(); }
        }

        public static Bitmap fill_batter_guidenail_top_vga
        {
            get { return Blank(); }
        }

        public static Bitmap cut_batter_guidenail_bottom_vga
        {
            get { return Blank(); }
        }

        public static Bitmap fill_batter_guidenail_bottom_vga
        {
            get { return Blank(); }
        }

        public static Bitmap cut_batter_guidenail_out_top_vga
        {
            get { return Blank(); }
        }

        public static Bitmap fill_batter_guidenail_out_top_vga
        {
            get { return Blank(); }
        }

        public static Bitmap cut_batter_guidenail_out_bottom_vga
        {
            get { return Blank(); }
        }

        public static Bitmap fill_batter_guidenail_out_bottom_vga
        {
            get { return Blank(); }
        }
    }
}
