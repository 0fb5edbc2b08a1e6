/*
 * Contours a surface passed to OpenTTM: GenerateContoursByDistance picks levels, Pieces cuts each
 * crossing triangle to a two-point segment, and Chain joins segments sharing a rounded plan end
 * into brown polylines that GetContours copies out. OpenTTM, Reset and each generation discard
 * earlier contours. GetEdgeLines traces the outer edge rings in black.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// Contours a triangulated surface: at each level, the line where each triangle crosses it,
    /// the pieces chained into lines.
    /// </summary>
    public class SCS900NativeTTMContourGen : ISCS900ContourGen
    {
        private SCS900TinFile tin;
        private readonly List<IMapPolyLine> contours = new List<IMapPolyLine>();

        public void Reset()
        {
            tin = null;
            contours.Clear();
        }

        public void OpenTTM(SCS900TinFile surface)
        {
            Reset();
            tin = surface;
        }

        public double GetMaxElev()
        {
            return tin == null || tin.Vertices.Count == 0 ? NLConstants.NL_MISSING_DOUBLE : tin.Vertices.Max(v => v.z);
        }

        public double GetMinElev()
        {
            return tin == null || tin.Vertices.Count == 0 ? NLConstants.NL_MISSING_DOUBLE : tin.Vertices.Min(v => v.z);
        }

        /// <summary>
        /// Makes the contours at the multiples of the interval strictly between the lowest and
        /// highest elevations; none for an interval that is not above zero.
        /// </summary>
        public void GenerateContoursByDistance(double interval, byte decimals)
        {
            contours.Clear();
            if (tin == null || !(interval > 0.0) || tin.Vertices.Count == 0)
            {
                return;
            }
            double min = GetMinElev();
            double max = GetMaxElev();
            // Starts at the first multiple above the lowest elevation: min 12.3, max 15.8,
            // interval 1 gives k = 13, then levels 13, 14 and 15; a min of exactly 12 also starts
            // at 13.
            for (double k = Math.Floor(min / interval) + 1.0; k * interval < max; k++)
            {
                double level = Math.Round(k * interval, decimals);
                // Rounding to the decimals can move a level onto or past an extreme elevation;
                // such a level is skipped.
                if (level > min && level < max)
                {
                    contours.AddRange(Chain(Pieces(level), level));
                }
            }
        }

        public void GetEdgeLines(List<IMapPolyLine> lines)
        {
            if (tin == null)
            {
                return;
            }
            foreach (List<NLLocation> ring in tin.EdgeRings())
            {
                MapPolyline edge = new MapPolyline { Color = Color.Black };
                foreach (NLLocation location in ring)
                {
                    edge.AddPoint(location);
                }
                lines.Add(edge);
            }
        }

        public void GetContours(List<IMapPolyLine> lines)
        {
            lines.AddRange(contours);
        }

        /// <summary>The piece of the level's line in each triangle it crosses (a corner at the level counts as above it).</summary>
        private List<NLLocation[]> Pieces(double level)
        {
            List<NLLocation[]> pieces = new List<NLLocation[]>();
            foreach (NLLocation[] corners in tin.TriangleCorners())
            {
                List<NLLocation> crossings = new List<NLLocation>();
                for (int i = 0; i < 3; i++)
                {
                    NLLocation a = corners[i];
                    NLLocation b = corners[(i + 1) % 3];
                    // A corner at the level counts as above: corners 10, 11 and 9 at level 10 give
                    // crossings on the 11 to 9 edge and at the 10 corner itself.
                    if ((a.z >= level) != (b.z >= level))
                    {
                        double fraction = (level - a.z) / (b.z - a.z);
                        crossings.Add(new NLLocation(a.x + (b.x - a.x) * fraction, a.y + (b.y - a.y) * fraction, level));
                    }
                }
                // A triangle touching the level only at a corner gives two equal crossings and no
                // piece: corners 10, 9, 9 at level 10 cross at the first corner twice.
                if (crossings.Count == 2 && !crossings[0].IsEqual2d(crossings[1]))
                {
                    pieces.Add(crossings.ToArray());
                }
            }
            return pieces;
        }

        /// <summary>The pieces joined end to end into lines: open ones from their ends first, then the closed ones.</summary>
        private static List<IMapPolyLine> Chain(List<NLLocation[]> pieces, double level)
        {
            // Maps each rounded plan position to the pieces ending there; a position with one
            // piece is an open end of a line.
            Dictionary<string, List<int>> ends = new Dictionary<string, List<int>>();
            for (int i = 0; i < pieces.Count; i++)
            {
                foreach (NLLocation end in pieces[i])
                {
                    List<int> at;
                    if (!ends.TryGetValue(Key(end), out at))
                    {
                        ends[Key(end)] = at = new List<int>();
                    }
                    at.Add(i);
                }
            }
            bool[] used = new bool[pieces.Count];
            List<IMapPolyLine> lines = new List<IMapPolyLine>();
            // Pieces with an open end sort first, order kept, so open lines start at an end; the
            // used test runs per index as the loop reaches it.
            IEnumerable<int> starts = Enumerable.Range(0, pieces.Count)
                .OrderBy(i => pieces[i].Any(end => ends[Key(end)].Count == 1) ? 0 : 1).ToList();
            foreach (int first in starts.Where(i => !used[i]))
            {
                used[first] = true;
                NLLocation[] piece = pieces[first];
                bool openAtFirst = ends[Key(piece[0])].Count == 1;
                MapPolyline line = new MapPolyline { Color = Color.Brown, Elevation = level };
                // The line starts at the piece's open end when it has one at index 0, otherwise at
                // index 1.
                line.AddPoint(openAtFirst ? piece[0] : piece[1]);
                NLLocation at = openAtFirst ? piece[1] : piece[0];
                line.AddPoint(at);
                int next;
                // Follows the first unused piece at the current end until none is left; a closed
                // chain's last piece returns to its starting location, which is added again.
                while ((next = ends[Key(at)].Where(i => !used[i]).DefaultIfEmpty(-1).First()) >= 0)
                {
                    used[next] = true;
                    at = Key(pieces[next][0]) == Key(at) ? pieces[next][1] : pieces[next][0];
                    line.AddPoint(at);
                }
                lines.Add(line);
            }
            return lines;
        }

        private static string Key(NLLocation location)
        {
            // Six decimals in invariant culture, so nearly equal ends from neighbouring triangles
            // can share a key and join.
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000000} {1:0.000000}", location.x, location.y);
        }
    }
}
