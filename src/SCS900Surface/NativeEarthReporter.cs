using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Data;
using NetTopologySuite.Geometries;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// Earthwork volumes inside a boundary. The measured surface is the triangulation of the
    /// job's points with elevations inside the boundary, the boundary and the breaklines; it is
    /// set against a base: the design surface raised by an offset (where the two overlap), a
    /// level elevation, or the boundary's own surface (a stockpile). Cut is where the measured
    /// surface stands above the base. The volumes are exact: over each piece where a measured
    /// and a base triangle overlay, the height between them is linear.
    /// </summary>
    public class NativeEarthReporter : IDisposable
    {
        private const uint VC_NO_ERROR = 0;
        private const uint VC_NOLAYER = 35;
        private const uint VC_FAILEDCREATEBOUNDARY = 36;
        private const uint VC_FAILEDCREATEMEASUREDSURFACE = 37;
        private const uint VC_FAILEDVOLUME = 41;
        private const uint VC_FAILEDCREATETTMSURFACE = 45;
        private const uint VC_FAILEDCREATEBOUNDARYSURFACE = 46;

        private readonly GeometryFactory factory = new GeometryFactory();
        private SCS900ShapeObjectDB job;
        private string designTinFile;

        /// <summary>The road whose surface model is open beside the job (-1: none).</summary>
        public int RoadTMContext { get; private set; }

        /// <summary>Loads the reporter's own copy of the job file.</summary>
        public void Init(string jobFile)
        {
            job = new SCS900ShapeObjectDB();
            job.Open(jobFile);
        }

        public void SetDesignTinFile(string path)
        {
            designTinFile = path;
        }

        public void SetRoadTMContext(int context)
        {
            RoadTMContext = context;
        }

        public bool GetEarthReportToDesignWithOffset(NativeTriVertices boundary, double offset, out double fill, out double cut, out double area, out uint error, WaitHandle cancel)
        {
            fill = cut = area = 0.0;
            if (designTinFile == null)
            {
                error = VC_NOLAYER;
                return false;
            }
            SCS900TTMCutFill design = new SCS900TTMCutFill();
            if (!design.OpenTTM(designTinFile))
            {
                error = VC_FAILEDCREATETTMSURFACE;
                return false;
            }
            List<NLLocation[]> raised = design.TinFile().TriangleCorners()
                .Select(corners => corners.Select(c => new NLLocation(c.x, c.y, c.z + offset)).ToArray()).ToList();
            return Report(boundary, raised, out fill, out cut, out area, out error, cancel);
        }

        public bool GetEarthReportToElevation(double elevation, NativeTriVertices boundary, out double fill, out double cut, out double area, out uint error, WaitHandle cancel)
        {
            NLExtents extents = new NLExtents();
            foreach (NLLocation vertex in boundary.Vertices)
            {
                extents.AddPoint(vertex);
            }
            NLLocation[] square =
            {
                new NLLocation(extents.Left - 1.0, extents.Bottom - 1.0, elevation), new NLLocation(extents.Right + 1.0, extents.Bottom - 1.0, elevation),
                new NLLocation(extents.Right + 1.0, extents.Top + 1.0, elevation), new NLLocation(extents.Left - 1.0, extents.Top + 1.0, elevation)
            };
            List<NLLocation[]> level = new List<NLLocation[]> { new[] { square[0], square[1], square[2] }, new[] { square[0], square[2], square[3] } };
            return Report(boundary, level, out fill, out cut, out area, out error, cancel);
        }

        public bool GetEarthReportStockpile(NativeTriVertices boundary, out double fill, out double cut, out double area, out uint error, WaitHandle cancel)
        {
            fill = cut = area = 0.0;
            SCS900TMSurfaceLayer layer = new SCS900TMSurfaceLayer("Stockpile base", 0, 0);
            AddBoundary(layer, Ring(boundary));
            if (!layer.TriangulateSurface(true))
            {
                error = VC_FAILEDCREATEBOUNDARYSURFACE;
                return false;
            }
            return Report(boundary, layer.Surface.TriangleCorners().ToList(), out fill, out cut, out area, out error, cancel);
        }

        /// <summary>Lets go of the job and the design.</summary>
        public void Destroy()
        {
            job = null;
            designTinFile = null;
        }

        public void Dispose()
        {
            Destroy();
        }

        /// <summary>The volumes between the measured surface and the base triangles, inside the boundary; false when cancelled or failed.</summary>
        private bool Report(NativeTriVertices boundary, List<NLLocation[]> baseTriangles, out double fill, out double cut, out double area, out uint error, WaitHandle cancel)
        {
            fill = cut = area = 0.0;
            List<NLLocation> ring = Ring(boundary);
            Polygon outline = ring.Count < 3 ? null : Polygon(ring);
            if (outline == null || !outline.IsValid || outline.Area == 0.0)
            {
                error = VC_FAILEDCREATEBOUNDARY;
                return false;
            }
            SCS900TinFile measured = MeasuredSurface(ring, outline);
            if (measured == null)
            {
                error = VC_FAILEDCREATEMEASUREDSURFACE;
                return false;
            }
            error = VC_NO_ERROR;
            double overlap = 0.0;
            try
            {
                foreach (NLLocation[] triangle in measured.TriangleCorners())
                {
                    if (cancel.WaitOne(0))
                    {
                        return false;
                    }
                    Geometry inside = Polygon(triangle).Intersection(outline);
                    double[] surface = SCS900TinFile.Plane(triangle);
                    foreach (NLLocation[] baseTriangle in baseTriangles)
                    {
                        Polygon under = Polygon(baseTriangle);
                        if (!under.EnvelopeInternal.Intersects(inside.EnvelopeInternal))
                        {
                            continue;
                        }
                        double[] below = SCS900TinFile.Plane(baseTriangle);
                        double[] height = { surface[0] - below[0], surface[1] - below[1], surface[2] - below[2] };
                        Geometry pieces = inside.Intersection(under);
                        for (int i = 0; i < pieces.NumGeometries; i++)
                        {
                            Polygon piece = pieces.GetGeometryN(i) as Polygon;
                            if (piece == null || piece.IsEmpty)
                            {
                                continue;
                            }
                            List<NLLocation> corners = piece.ExteriorRing.Coordinates.Select(c => new NLLocation(c.X, c.Y)).ToList();
                            overlap += piece.Area;
                            area += piece.Area * Math.Sqrt(1.0 + surface[0] * surface[0] + surface[1] * surface[1]);
                            cut += Integral(corners, height);
                            fill += Integral(corners, height.Select(h => -h).ToArray());
                        }
                    }
                }
            }
            catch (TopologyException)
            {
                error = VC_FAILEDVOLUME;
                return false;
            }
            if (overlap == 0.0)
            {
                error = VC_FAILEDVOLUME;
                return false;
            }
            return true;
        }

        /// <summary>The measured surface: the job's points with elevations inside the boundary, the boundary and the breaklines within it.</summary>
        private SCS900TinFile MeasuredSurface(List<NLLocation> ring, Polygon outline)
        {
            SCS900TMSurfaceLayer layer = new SCS900TMSurfaceLayer("Measured", 0, 0);
            AddBoundary(layer, ring);
            foreach (IGCPoint point in job.GetAllPoints(new NLExtents(), StaticObjectType.Anything))
            {
                if (outline.Covers(factory.CreatePoint(new Coordinate(point.Location.x, point.Location.y))))
                {
                    layer.AddVertex(point.Location.x, point.Location.y, point.Location.z);
                }
            }
            foreach (IGCPolyline line in job.GetPolylines(new NLExtents(), StaticObjectType.SurfaceBreaklines))
            {
                for (int i = 1; i < line.PointCount; i++)
                {
                    NLLocation a = line.GetPoint(i - 1).Location;
                    NLLocation b = line.GetPoint(i).Location;
                    if (outline.Covers(factory.CreateLineString(new[] { new Coordinate(a.x, a.y), new Coordinate(b.x, b.y) })))
                    {
                        layer.AddBreakLine(a.x, a.y, a.z, b.x, b.y, b.z);
                    }
                }
            }
            return layer.TriangulateSurface(true) ? layer.Surface : null;
        }

        /// <summary>The boundary's vertices as a ring, cut to the boundary, with its edges as breaklines.</summary>
        private static void AddBoundary(SCS900TMSurfaceLayer layer, List<NLLocation> ring)
        {
            layer.SetBoundary(ring, false);
            for (int i = 0; i < ring.Count; i++)
            {
                NLLocation a = ring[i];
                NLLocation b = ring[(i + 1) % ring.Count];
                layer.AddVertex(a.x, a.y, a.z);
                layer.AddBreakLine(a.x, a.y, a.z, b.x, b.y, b.z);
            }
        }

        /// <summary>The boundary's vertices, without a last one that repeats the first.</summary>
        private static List<NLLocation> Ring(NativeTriVertices boundary)
        {
            List<NLLocation> ring = boundary.Vertices.ToList();
            if (ring.Count > 1 && ring[0].IsEqual2d(ring[ring.Count - 1]))
            {
                ring.RemoveAt(ring.Count - 1);
            }
            return ring;
        }

        private Polygon Polygon(IList<NLLocation> ring)
        {
            return factory.CreatePolygon(ring.Concat(new[] { ring[0] }).Select(v => new Coordinate(v.x, v.y)).ToArray());
        }

        /// <summary>
        /// The integral over the ring of the part of the linear height (z = a·x + b·y + c) that
        /// is above zero: the ring is cut to where the height is positive and summed in
        /// triangles from its first corner.
        /// </summary>
        private static double Integral(List<NLLocation> ring, double[] height)
        {
            Func<NLLocation, double> h = p => height[0] * p.x + height[1] * p.y + height[2];
            List<NLLocation> positive = new List<NLLocation>();
            for (int i = 0; i + 1 < ring.Count; i++)
            {
                NLLocation p = ring[i];
                NLLocation q = ring[i + 1];
                if (h(p) >= 0.0)
                {
                    positive.Add(p);
                }
                if ((h(p) >= 0.0) != (h(q) >= 0.0))
                {
                    positive.Add(NLMath.LinearInterpolate(p, q, h(p) / (h(p) - h(q))));
                }
            }
            double sum = 0.0;
            for (int i = 1; i + 1 < positive.Count; i++)
            {
                sum += SCS900TinFile.SignedArea(positive[0], positive[i], positive[i + 1]) * (h(positive[0]) + h(positive[i]) + h(positive[i + 1])) / 3.0;
            }
            return Math.Abs(sum);
        }
    }
}
