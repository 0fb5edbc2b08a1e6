using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// A surface made from vertices and breaklines: a conforming Delaunay triangulation that
    /// keeps the breaklines as triangle edges, cut to a boundary when one is set.
    /// </summary>
    public class SCS900TMSurfaceLayer : IDisposable
    {
        /// <summary>Vertices closer than this (metres) in plan are one.</summary>
        private const double Tolerance = 1e-4;

        private readonly List<NLLocation> vertices;
        private readonly List<NLLocation[]> breaklines = new List<NLLocation[]>();
        private readonly NativeToolPakCOM context;
        private List<NLLocation> boundary;
        private SCS900TinFile surface;

        /// <param name="name">The layer's name.</param>
        /// <param name="color">The colour the layer is drawn in.</param>
        /// <param name="lineStyle">The line style the layer is drawn in.</param>
        public SCS900TMSurfaceLayer(string name, int color, int lineStyle)
        {
            Name = name;
            Color = color;
            LineStyle = lineStyle;
            context = NativeToolPakCOM.Current;
            vertices = new List<NLLocation>(context != null ? context.Capacity : 0);
        }

        public string Name { get; private set; }

        public int Color { get; private set; }

        public int LineStyle { get; private set; }

        /// <summary>The surface triangulated last, or null.</summary>
        internal SCS900TinFile Surface
        {
            get { return surface; }
        }

        /// <summary>The ring the surface is cut to; closed tells that it already ends where it starts.</summary>
        public void SetBoundary(List<NLLocation> points, bool closed)
        {
            boundary = new List<NLLocation>(points);
            if (!closed && boundary.Count > 0)
            {
                boundary.Add(boundary[0]);
            }
        }

        /// <summary>Adds a vertex; one without an elevation is left out.</summary>
        public void AddVertex(double x, double y, double z)
        {
            if (!NLConstants.IsMissingValue(z))
            {
                vertices.Add(new NLLocation(x, y, z));
            }
        }

        /// <summary>Adds a breakline; one with an end without an elevation is left out.</summary>
        public void AddBreakLine(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            if (!NLConstants.IsMissingValue(z1) && !NLConstants.IsMissingValue(z2))
            {
                breaklines.Add(new[] { new NLLocation(x1, y1, z1), new NLLocation(x2, y2, z2) });
            }
        }

        /// <summary>
        /// Triangulates the vertices and breaklines; with clipToBoundary, only the triangles inside
        /// the boundary are kept. False with fewer than three vertices, or no triangle.
        /// </summary>
        public bool TriangulateSurface(bool clipToBoundary)
        {
            surface = null;
            List<NLLocation> sites = new List<NLLocation>();
            foreach (NLLocation v in vertices.Concat(breaklines.SelectMany(b => b)))
            {
                AddSite(sites, v);
            }
            if (sites.Count < 3)
            {
                return false;
            }
            List<NLLocation[]> segments = Node(sites);
            SCS900TinFile tin = new SCS900TinFile();
            try
            {
                GeometryFactory factory = new GeometryFactory();
                Geometry triangles = Triangulate(factory, sites, segments);
                for (int pass = 0; pass < 10 && SplitCrossed(triangles, sites, segments); pass++)
                {
                    triangles = Triangulate(factory, sites, segments);
                }
                Dictionary<Coordinate, int> index = new Dictionary<Coordinate, int>();
                for (int i = 0; i < triangles.NumGeometries; i++)
                {
                    Coordinate[] corners = triangles.GetGeometryN(i).Coordinates;
                    NLLocation centre = new NLLocation((corners[0].X + corners[1].X + corners[2].X) / 3.0, (corners[0].Y + corners[1].Y + corners[2].Y) / 3.0);
                    if (clipToBoundary && boundary != null && !Inside(boundary, centre))
                    {
                        continue;
                    }
                    int[] t = corners.Take(3).Select(c => Vertex(tin, index, c, segments, sites)).ToArray();
                    if (Math.Abs(SCS900TinFile.SignedArea(tin.Vertices[t[0]], tin.Vertices[t[1]], tin.Vertices[t[2]])) > Tolerance * Tolerance)
                    {
                        tin.AddTriangle(t[0], t[1], t[2]);
                    }
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                return false;
            }
            if (tin.Triangles.Count == 0)
            {
                return false;
            }
            surface = tin;
            if (context != null)
            {
                context.LastSurface = tin;
            }
            return true;
        }

        /// <summary>Writes the triangulated surface as a TTM file; false before it is triangulated or when the file cannot be written.</summary>
        public bool ExportToTTM(string path)
        {
            if (surface == null)
            {
                return false;
            }
            try
            {
                surface.Save(path);
                return true;
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            surface = null;
        }

        /// <summary>True when the location lies inside the ring.</summary>
        internal static bool Inside(IList<NLLocation> ring, NLLocation p)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                if ((ring[i].y > p.y) != (ring[j].y > p.y)
                    && p.x < (ring[j].x - ring[i].x) * (p.y - ring[i].y) / (ring[j].y - ring[i].y) + ring[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        private static Geometry Triangulate(GeometryFactory factory, List<NLLocation> sites, List<NLLocation[]> segments)
        {
            ConformingDelaunayTriangulationBuilder builder = new ConformingDelaunayTriangulationBuilder();
            builder.Tolerance = Tolerance / 10.0;
            builder.SetSites(factory.CreateMultiPointFromCoords(sites.Select(s => new CoordinateZ(s.x, s.y, s.z)).ToArray()));
            if (segments.Count > 0)
            {
                builder.Constraints = factory.CreateMultiLineString(segments.Select(s => factory.CreateLineString(new Coordinate[]
                    { new CoordinateZ(s[0].x, s[0].y, s[0].z), new CoordinateZ(s[1].x, s[1].y, s[1].z) })).ToArray());
            }
            return builder.GetTriangles(factory);
        }

        /// <summary>
        /// Splits at its middle (a new site) each breakline segment that a triangle's edge crosses:
        /// the triangulation leaves a breakline out where four sites lie on one circle, as on a
        /// square grid. False when none is crossed.
        /// </summary>
        private static bool SplitCrossed(Geometry triangles, List<NLLocation> sites, List<NLLocation[]> segments)
        {
            List<NLLocation[]> corners = Enumerable.Range(0, triangles.NumGeometries)
                .Select(i => triangles.GetGeometryN(i).Coordinates.Select(c => new NLLocation(c.X, c.Y)).ToArray()).ToList();
            List<NLLocation[]> crossed = segments.Where(s => corners.Any(c => Enumerable.Range(0, 3).Any(k => NLMath.SegmentsCrossH(c[k], c[k + 1], s[0], s[1])))).ToList();
            foreach (NLLocation[] segment in crossed)
            {
                NLLocation middle = NLMath.LinearInterpolate(segment[0], segment[1], 0.5);
                sites.Add(middle);
                segments.Remove(segment);
                segments.Add(new[] { segment[0], middle });
                segments.Add(new[] { middle, segment[1] });
            }
            return crossed.Count > 0;
        }

        /// <summary>Adds the location unless a site already stands there; returns the site there.</summary>
        private static NLLocation AddSite(List<NLLocation> sites, NLLocation location)
        {
            NLLocation site = sites.FirstOrDefault(s => s.Inverse(location) < Tolerance);
            if (site == null)
            {
                sites.Add(location);
                site = location;
            }
            return site;
        }

        /// <summary>
        /// The breaklines split where they cross (the crossing added as a site, its elevation the
        /// mean of theirs) and at each site lying on them, without repeats.
        /// </summary>
        private List<NLLocation[]> Node(List<NLLocation> sites)
        {
            for (int i = 0; i < breaklines.Count; i++)
            {
                for (int j = i + 1; j < breaklines.Count; j++)
                {
                    NLLocation[] a = breaklines[i];
                    NLLocation[] b = breaklines[j];
                    NLLocation crossing;
                    if (NLMath.SegmentsCrossH(a[0], a[1], b[0], b[1]) && NLMath.LineXLine(a[0], a[1], b[0], b[1], out crossing, true))
                    {
                        crossing.z = (Along(a, crossing) + Along(b, crossing)) / 2.0;
                        AddSite(sites, crossing);
                    }
                }
            }
            Dictionary<string, NLLocation[]> segments = new Dictionary<string, NLLocation[]>();
            foreach (NLLocation[] line in breaklines)
            {
                NLLocation start = AddSite(sites, line[0]);
                NLLocation end = AddSite(sites, line[1]);
                List<NLLocation> stops = sites.Where(s => NLMath.IsPointOnLine(s, start, end, true, Tolerance))
                    .OrderBy(s => s.Inverse(start)).ToList();
                for (int k = 1; k < stops.Count; k++)
                {
                    if (stops[k - 1] != stops[k])
                    {
                        NLLocation[] pair = new[] { stops[k - 1], stops[k] }.OrderBy(s => s.x).ThenBy(s => s.y).ToArray();
                        segments[pair[0] + " " + pair[1]] = pair;
                    }
                }
            }
            return segments.Values.ToList();
        }

        /// <summary>The elevation at the location along the segment.</summary>
        private static double Along(NLLocation[] segment, NLLocation location)
        {
            double length = segment[0].Inverse(segment[1]);
            double fraction = length == 0.0 ? 0.0 : segment[0].Inverse(location) / length;
            return segment[0].z + (segment[1].z - segment[0].z) * fraction;
        }

        /// <summary>
        /// The index of the TIN vertex at the corner, added when new. A corner that the
        /// triangulation added to keep a breakline has no elevation of its own (NTS gives it none,
        /// or the elevation of the site that made it): it takes the breakline's there, or else the
        /// inverse distance mean of the sites.
        /// </summary>
        private static int Vertex(SCS900TinFile tin, Dictionary<Coordinate, int> index, Coordinate corner, List<NLLocation[]> segments, List<NLLocation> sites)
        {
            int found;
            if (index.TryGetValue(corner, out found))
            {
                return found;
            }
            NLLocation location = new NLLocation(corner.X, corner.Y, corner.Z);
            if (double.IsNaN(corner.Z) || !sites.Any(s => s.x == corner.X && s.y == corner.Y))
            {
                NLLocation[] segment = segments.FirstOrDefault(s => NLMath.IsPointOnLine(location, s[0], s[1], true, Tolerance));
                location.z = segment != null ? Along(segment, location) : InverseDistanceMean(sites, location);
            }
            found = tin.AddVertex(location);
            index[corner] = found;
            return found;
        }

        private static double InverseDistanceMean(List<NLLocation> sites, NLLocation location)
        {
            double weights = 0.0;
            double sum = 0.0;
            foreach (NLLocation site in sites)
            {
                double weight = 1.0 / Math.Max(site.Inverse(location), Tolerance);
                weights += weight;
                sum += weight * site.z;
            }
            return sum / weights;
        }
    }
}
