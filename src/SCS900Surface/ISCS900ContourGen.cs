using System.Collections.Generic;
using Brimeto.SCS900.Framework.Map;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// Makes the contour lines of a triangulated surface.
    /// </summary>
    public interface ISCS900ContourGen
    {
        /// <summary>Forgets the surface and its contours.</summary>
        void Reset();

        /// <summary>Takes the surface to contour.</summary>
        void OpenTTM(SCS900TinFile tin);

        double GetMaxElev();

        double GetMinElev();

        /// <summary>Makes the contours at the multiples of the interval (metres), their elevations rounded to the decimals.</summary>
        void GenerateContoursByDistance(double interval, byte decimals);

        /// <summary>Adds the surface's outer edges.</summary>
        void GetEdgeLines(List<IMapPolyLine> lines);

        /// <summary>Adds the contours made, each chained into lines of one elevation.</summary>
        void GetContours(List<IMapPolyLine> lines);
    }
}
