using System.Linq;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The lowest point of a section.
    /// </summary>
    public class XSectionMinPoint
    {
        public XSectionMinPoint(NLLocation xMinLoc)
        {
            this.xMinLoc = xMinLoc;
        }

        /// <summary>The section's lowest node of its first surface; null when none has an elevation.</summary>
        public static XSectionMinPoint Of(IGCXSection section)
        {
            IGCPolyline surface = section.GetPolylines().FirstOrDefault();
            NLLocation lowest = null;
            for (int i = 0; surface != null && i < surface.PointCount; i++)
            {
                NLLocation node;
                section.XSectionPlane.MapPointOntoXSection(surface.GetPoint(i).Location, out node);
                if (!NLConstants.IsMissingValue(node.y) && (lowest == null || node.y < lowest.y))
                {
                    lowest = node;
                }
            }
            return lowest == null ? null : new XSectionMinPoint(lowest);
        }

        /// <summary>The point in section coordinates: x the offset (left negative), y the elevation.</summary>
        public NLLocation xMinLoc { get; private set; }
    }
}
