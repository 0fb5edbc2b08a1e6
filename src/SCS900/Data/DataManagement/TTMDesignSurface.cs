using System.Collections.Generic;
using System.IO;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using SCS900SurfaceUnmanaged;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// A design surface read from a TTM file.
    /// </summary>
    public class TTMDesignSurface : IDesignSurface
    {
        private readonly SCS900TinFile tin;
        private readonly string name;

        /// <exception cref="IOException">The file cannot be read.</exception>
        /// <exception cref="System.FormatException">The file is not a TTM file.</exception>
        public TTMDesignSurface(string path)
        {
            FileName = path;
            name = Path.GetFileName(path);
            tin = SCS900TinFile.Load(path);
        }

        /// <summary>The TTM file.</summary>
        public string FileName { get; private set; }

        public string GetDesignName()
        {
            return name;
        }

        public bool IsTTM()
        {
            return true;
        }

        public bool IsRoad()
        {
            return false;
        }

        public bool GetGradeFromSurface(NLLocation location, ref double grade)
        {
            double slope;
            return GetElevationAndSlope(location, out grade, out slope);
        }

        /// <summary>The elevation of the surface at the location, and the slope (rise over run) of its triangle there; false off the surface.</summary>
        public bool GetElevationAndSlope(NLLocation location, out double elevation, out double slope)
        {
            return tin.GetElevation(location.x, location.y, out elevation, out slope);
        }

        public void GetDesignExtents(out NLExtents extents)
        {
            extents = tin.Extents();
        }

        public void GetDesignBoundary(List<NLLocation> boundary)
        {
            List<List<NLLocation>> rings = tin.EdgeRings();
            if (rings.Count > 0)
            {
                boundary.AddRange(rings[0]);
            }
        }
    }
}
