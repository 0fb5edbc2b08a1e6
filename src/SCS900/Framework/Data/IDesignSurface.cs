using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The design surface of the job, which stakeout and volumes measure against.
    /// </summary>
    public interface IDesignSurface
    {
        string GetDesignName();

        /// <summary>True for a triangulated surface (a TTM file).</summary>
        bool IsTTM();

        /// <summary>True for a road's surface.</summary>
        bool IsRoad();

        /// <summary>The elevation of the surface at the location's plan position; false off the surface.</summary>
        bool GetGradeFromSurface(NLLocation location, ref double grade);

        void GetDesignExtents(out NLExtents extents);

        /// <summary>Adds the surface's outer boundary, ending on its first location.</summary>
        void GetDesignBoundary(List<NLLocation> boundary);
    }
}
