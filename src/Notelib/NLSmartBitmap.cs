using System.Drawing;

namespace Brimeto.Notelib
{
    /// <summary>
    /// A picture of the program's resources, handed on as the bitmap it holds.
    /// </summary>
    public class NLSmartBitmap
    {
        private readonly Bitmap bitmap;

        public NLSmartBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public static implicit operator NLSmartBitmap(Bitmap bitmap)
        {
            return new NLSmartBitmap(bitmap);
        }

        public static implicit operator Bitmap(NLSmartBitmap smartBitmap)
        {
            return smartBitmap.bitmap;
        }
    }
}
