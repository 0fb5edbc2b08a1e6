using System.Drawing;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>Draws a diagram of a report when it is shown.</summary>
    public delegate Bitmap GetReportBitmapHandler();
}
