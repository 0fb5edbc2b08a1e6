// Stand-in for the map panel that shows the plan: it has no screen, so its scale is fixed at
// a tenth of a metre a pixel.
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Map
{
    public class MapPanel : IGCPanelMapControl
    {
        public const double MetresPerPixel = 0.1;

        public double DeviceDistanceToView(int pixels)
        {
            return pixels * MetresPerPixel;
        }
    }
}
