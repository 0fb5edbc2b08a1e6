using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.Notelib;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// A triangulated surface as the TTM file holds it: plain text, one record a line,
    /// "vertex E N Z" for each vertex and "triangle A B C" for each triangle (vertices numbered
    /// from 1, in file order; corners anticlockwise).
    /// </summary>
    public class SCS900TinFile
    {
        private readonly List<NLLocation> vertices = new List<NLLocation>();
        private readonly List<int[]> triangles = new List<int[]>();

        public IList<NLLocation> Vertices
        {
            get { return vertices; }
        }

        /// <summary>The triangles, as the indexes (from 0) of their vertices.</summary>
        public IList<int[]> Triangles
        {
            get { return triangles; }
        }

        public int AddVertex(NLLocation location)
        {
            vertices.Add(location);
            return vertices.Count - 1;
        }

        /// <summary>Adds the triangle of the three vertices, turned anticlockwise.</summary>
        public void AddTriangle(int a, int b, int c)
        {
            triangles.Add(SignedArea(vertices[a], vertices[b], vertices[c]) < 0.0 ? new[] { a, c, b } : new[] { a, b, c });
        }

        /// <summary>The corners of each triangle.</summary>
        public IEnumerable<NLLocation[]> TriangleCorners()
        {
            return triangles.Select(t => new[] { vertices[t[0]], vertices[t[1]], vertices[t[2]] });
        }

        /// <summary>Reads a TTM file.</summary>
        /// <exception cref="IOException">The file cannot be read.</exception>
        /// <exception cref="FormatException">A record is not a vertex or a triangle of known vertices.</exception>
        public static SCS900TinFile Load(string path)
        {
            SCS900TinFile tin = new SCS900TinFile();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 4 && fields[0] == "vertex")
                {
                    tin.AddVertex(new NLLocation(Number(fields[1]), Number(fields[2]), Number(fields[3])));
                }
                else if (fields.Length == 4 && fields[0] == "triangle")
                {
                    int[] corners = fields.Skip(1).Select(f => int.Parse(f, CultureInfo.InvariantCulture) - 1).ToArray();
                    if (corners.Any(c => c < 0 || c >= tin.vertices.Count))
                    {
                        throw new FormatException(path + ": a triangle of unknown vertices: " + line);
                    }
                    tin.AddTriangle(corners[0], corners[1], corners[2]);
                }
                else if (fields.Length > 0)
                {
                    throw new FormatException(path + ": not a vertex or triangle record: " + line);
                }
            }
            return tin;
        }

        public void Save(string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                foreach (NLLocation v in vertices)
                {
                    writer.WriteLine("vertex {0} {1} {2}", Text(v.x), Text(v.y), Text(v.z));
                }
                foreach (int[] t in triangles)
                {
                    writer.WriteLine("triangle {0} {1} {2}", t[0] + 1, t[1] + 1, t[2] + 1);
                }
            }
        }

        /// <summary>
        /// The elevation of the surface at the plan position, and the slope (rise over run) of
        /// the triangle there; false off the surface.
        /// </summary>
        public bool GetElevation(double x, double y, out double elevation, out double slope)
        {
            foreach (NLLocation[] corners in TriangleCorners())
            {
                if (Contains(corners, x, y))
                {
                    double[] plane = Plane(corners);
                    elevation = plane[0] * x + plane[1] * y + plane[2];
                    slope = Math.Sqrt(plane[0] * plane[0] + plane[1] * plane[1]);
                    return true;
                }
            }
            elevation = slope = NLConstants.NL_MISSING_DOUBLE;
            return false;
        }

        /// <summary>The plan extents of the vertices.</summary>
        public NLExtents Extents()
        {
            NLExtents extents = new NLExtents();
            foreach (NLLocation v in vertices)
            {
                extents.AddPoint(v);
            }
            return extents;
        }

        /// <summary>
        /// The outer edge of the surface: the edges of one triangle only, chained into rings
        /// (each ending on its first location); the ring of the largest area comes first.
        /// </summary>
        public List<List<NLLocation>> EdgeRings()
        {
            HashSet<long> edges = new HashSet<long>();
            foreach (int[] t in triangles)
            {
                for (int i = 0; i < 3; i++)
                {
                    edges.Add(Key(t[i], t[(i + 1) % 3]));
                }
            }
            Dictionary<int, int> next = new Dictionary<int, int>();
            foreach (int[] t in triangles)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (!edges.Contains(Key(t[(i + 1) % 3], t[i])))
                    {
                        next[t[i]] = t[(i + 1) % 3];
                    }
                }
            }
            List<List<NLLocation>> rings = new List<List<NLLocation>>();
            while (next.Count > 0)
            {
                int start = next.Keys.First();
                List<NLLocation> ring = new List<NLLocation> { vertices[start] };
                int at = start;
                int to;
                while (next.TryGetValue(at, out to))
                {
                    next.Remove(at);
                    ring.Add(to == start ? ring[0] : vertices[to]);
                    at = to;
                }
                rings.Add(ring);
            }
            return rings.OrderByDescending(r => Math.Abs(RingArea(r))).ToList();
        }

        /// <summary>The coefficients a, b, c of the plane z = a·x + b·y + c through the corners.</summary>
        public static double[] Plane(NLLocation[] c)
        {
            double x1 = c[1].x - c[0].x, y1 = c[1].y - c[0].y, z1 = c[1].z - c[0].z;
            double x2 = c[2].x - c[0].x, y2 = c[2].y - c[0].y, z2 = c[2].z - c[0].z;
            double determinant = x1 * y2 - x2 * y1;
            double a = determinant == 0.0 ? 0.0 : (z1 * y2 - z2 * y1) / determinant;
            double b = determinant == 0.0 ? 0.0 : (x1 * z2 - x2 * z1) / determinant;
            return new[] { a, b, c[0].z - a * c[0].x - b * c[0].y };
        }

        /// <summary>The area of the triangle, positive when its corners turn anticlockwise.</summary>
        public static double SignedArea(NLLocation a, NLLocation b, NLLocation c)
        {
            return ((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2.0;
        }

        /// <summary>The area of a ring, positive when it turns anticlockwise.</summary>
        public static double RingArea(IList<NLLocation> ring)
        {
            double area = 0.0;
            for (int i = 0; i < ring.Count; i++)
            {
                NLLocation p = ring[i];
                NLLocation q = ring[(i + 1) % ring.Count];
                area += p.x * q.y - q.x * p.y;
            }
            return area / 2.0;
        }

        private static bool Contains(NLLocation[] c, double x, double y)
        {
            NLLocation p = new NLLocation(x, y);
            double tolerance = -1e-9 * Math.Max(1.0, Math.Abs(SignedArea(c[0], c[1], c[2])));
            return SignedArea(c[0], c[1], p) >= tolerance && SignedArea(c[1], c[2], p) >= tolerance && SignedArea(c[2], c[0], p) >= tolerance;
        }

        private static long Key(int from, int to)
        {
            return ((long)from << 32) | (uint)to;
        }

        private static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
