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

        /// <summary>The point in section coordinates: x the offset (left negative), y the elevation.</summary>
        public NLLocation xMinLoc { get; private set; }
    }
}
