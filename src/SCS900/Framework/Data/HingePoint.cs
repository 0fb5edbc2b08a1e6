using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The point of a section that a side slope runs out from.
    /// </summary>
    public class HingePoint
    {
        public HingePoint(NLLocation xHingeLoc)
        {
            this.xHingeLoc = xHingeLoc;
        }

        /// <summary>The hinge in section coordinates: x the offset (left negative), y the elevation.</summary>
        public NLLocation xHingeLoc { get; private set; }
    }
}
