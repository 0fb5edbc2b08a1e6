using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The design section of a road at a station: its surfaces (polylines of plan locations with
    /// elevations, from left to right) and side slopes, and the plane that maps them onto the
    /// section.
    /// </summary>
    public interface IGCXSection
    {
        double Station { get; }

        /// <summary>The centre line's location at the station.</summary>
        NLLocation StationLoc { get; }

        /// <summary>The plan direction of the section's +x, to the right of the centre line.</summary>
        double PlanAzimuth { get; }

        IXSectionPlane XSectionPlane { get; }

        /// <summary>The section's surfaces; the type mask is not used to filter.</summary>
        IEnumerable<IGCPolyline> GetPolylines(uint segType);

        /// <summary>The section's side slopes; the type mask is not used to filter.</summary>
        IEnumerable<IXSectionSlope> GetSlopes(uint segType);
    }
}
