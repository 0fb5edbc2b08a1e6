using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The upright plane of a section: it maps plan locations onto the section (x the offset, left
    /// negative; y the elevation) and back.
    /// </summary>
    public interface IXSectionPlane
    {
        /// <summary>The location's offset along the plane and its elevation.</summary>
        bool MapPointOntoXSection(NLLocation mapLoc, out NLLocation xSectionLoc);

        /// <summary>The plan location (with elevation) of a section location.</summary>
        bool MapXSectionPtOntoMap(NLLocation xSectionLoc, out NLLocation mapLoc);

        /// <summary>The plan location the plane's offsets are measured from.</summary>
        NLLocation Origin { get; }

        /// <summary>The plan direction of the plane's +x (the offsets' direction).</summary>
        double NormalDirection { get; }
    }
}
