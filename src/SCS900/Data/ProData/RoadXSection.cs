/*
 * Builds and queries a road's design cross section at one station. Create picks the bracketing
 * templates and the fraction between them. Side then interpolates each side's nodes, maps them
 * from section coordinates (x the offset, negative to the left; y the elevation) onto the map,
 * and, when ties are asked for, appends cut/fill slopes to the section's slopes list. The nodes
 * become one surface polyline running from the left edge through the centre to the right edge. The
 * query members map surface points back into section coordinates through XSectionPlane and work on
 * that node list: grades, offsets, similar points between sections, and a copy moved up or down by
 * CreateGradeOffsetXSection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// A road's design section at a station, square to the centre line: one surface from the
    /// outer left node through the centre line to the outer right node, and a tie (a cut and a
    /// fill slope) at each outer node. Between two template stations the nodes (by order, a
    /// shorter side repeating its outer node) and the tie slopes are interpolated by station;
    /// before the first and past the last template station those templates hold.
    /// </summary>
    public class RoadXSection : IGCXSection
    {
        private readonly SCS900Polyline surface;
        /// <summary>
        /// These are the tie slopes, at most one per side, added by Side during Create.
        /// </summary>
        private readonly List<IXSectionSlope> slopes;

        private RoadXSection(double station, NLLocation stationLoc, double planAzimuth, SCS900Polyline surface, List<IXSectionSlope> slopes)
        {
            Station = station;
            StationLoc = stationLoc;
            PlanAzimuth = planAzimuth;
            // The plane through the station point along the plan azimuth maps between map
            // locations and section coordinates for every member below.
            XSectionPlane = new CPBasedXSectionPlane(stationLoc, planAzimuth, false);
            this.surface = surface;
            this.slopes = slopes;
        }

        public double Station { get; private set; }

        public NLLocation StationLoc { get; private set; }

        public double PlanAzimuth { get; private set; }

        public IXSectionPlane XSectionPlane { get; private set; }

        public IEnumerable<IGCPolyline> GetPolylines(uint segType)
        {
            // The one surface is returned, whatever segType asks for.
            yield return surface;
        }

        public IEnumerable<IXSectionSlope> GetSlopes(uint segType)
        {
            // Tie slopes are returned only when segType has a DESIGN_AND_TIE bit.
            return (segType & (uint)SlopeType.DESIGN_AND_TIE) != 0 ? slopes : Enumerable.Empty<IXSectionSlope>();
        }

        /// <summary>The points of the section's first surface in section coordinates, with their names.</summary>
        public static IEnumerable<NLLocation> Nodes(IGCXSection section)
        {
            // Only the first polyline is read; for a RoadXSection it is the surface.
            IGCPolyline polyline = section.GetPolylines(uint.MaxValue).First();
            for (int i = 0; i < polyline.PointCount; i++)
            {
                NLLocation node;
                // x is the offset and y the elevation, as the other members use them.
                section.XSectionPlane.MapPointOntoXSection(polyline.GetPoint(i).Location, out node);
                yield return node;
            }
        }

        /// <summary>The section of the road at the station.</summary>
        /// <exception cref="FormatException">A template station names no template of the job.</exception>
        public static RoadXSection Create(ProRoadingAlignment alignment, ProRoad road, double station, bool withTies)
        {
            NLLocation centre = alignment.GetOffsetLocToOriginal(station, 0.0);
            // The azimuth points towards offset +1, the right side as Side signs it, which is the
            // direction offsets grow along.
            double planAzimuth = centre.Azimuth(alignment.GetOffsetLocToOriginal(station, 1.0));
            // Deleted templates (null names) are skipped; each name is resolved through the
            // document, which throws for an unknown one.
            List<KeyValuePair<double, ProTemplate>> templates = road.TemplateStations.Where(t => t.Value != null)
                .Select(t => new KeyValuePair<double, ProTemplate>(t.Key, road.Document.RequireTemplate(t.Value))).ToList();
            ProTemplate before = null;
            ProTemplate after = null;
            double fraction = 0.0;
            if (templates.Count > 0)
            {
                int next = templates.FindIndex(t => t.Key > station);
                // next is the first template beyond the station. −1 means the station is at or
                // past the last template, which holds; 0 means it is before the first, which
                // holds; otherwise the template at or before the station is taken.
                before = templates[next <= 0 ? (next < 0 ? templates.Count - 1 : 0) : next - 1].Value;
                after = before;
                // Interpolation happens only strictly between two template stations. Example: A at
                // 100, B at 300, station 250: next = 1 and fraction = (250 − 100) / (300 − 100) =
                // 0.75; at station 100 exactly, A holds alone with fraction 0.
                if (next > 0 && station > templates[next - 1].Key)
                {
                    after = templates[next].Value;
                    fraction = (station - templates[next - 1].Key) / (templates[next].Key - templates[next - 1].Key);
                }
            }

            RoadXSection section = new RoadXSection(station, centre, planAzimuth, new SCS900Polyline(), new List<IXSectionSlope>());
            // Side lists nodes going outward, so the left side is reversed to run from the outer
            // left node in to the centre line.
            List<IGCPoint> points = section.Side(before == null ? null : before.Left, after == null ? null : after.Left, fraction, SlopeDirectionType.Left, centre.z, withTies);
            points.Reverse();
            // The centre-line point, named CL, joins the two sides; without templates it is the
            // only point.
            points.Add(new LocationPoint(centre, "CL"));
            points.AddRange(section.Side(before == null ? null : before.Right, after == null ? null : after.Right, fraction, SlopeDirectionType.Right, centre.z, withTies));
            section.surface.SetPOB(centre);
            for (int i = 1; i < points.Count; i++)
            {
                section.surface.AddSegment(new NLLineSegment(points[i - 1], points[i], false, 0.0, 0.0));
            }
            return section;
        }

        /// <summary>The side's nodes going out from the centre line, and its tie when withTies.</summary>
        private List<IGCPoint> Side(ProTemplateSide before, ProTemplateSide after, double fraction, SlopeDirectionType direction, double centreZ, bool withTies)
        {
            List<IGCPoint> points = new List<IGCPoint>();
            // Left offsets are negative in section coordinates.
            double sign = direction == SlopeDirectionType.Left ? -1.0 : 1.0;
            NLLocation hinge = new NLLocation(0.0, centreZ);
            // If before is set, after is set too (at worst to the same template), so both are read
            // without a check. The loop runs over the longer side, and the shorter one repeats its
            // outer node.
            int count = before == null ? 0 : Math.Max(before.NodeNames.Count, after.NodeNames.Count);
            for (int k = 0; k < count; k++)
            {
                int a = Math.Min(k, before.NodeNames.Count - 1);
                int b = Math.Min(k, after.NodeNames.Count - 1);
                // Example: before has widths [3.5, 1.0] and grades [−2, −4], after has widths
                // [3.5] and grades [−3], fraction 0.5. Node 0 gets offset 3.5 and rise (−0.07 −
                // 0.105) / 2 = −0.0875. For node 1, offsets 4.5 and 3.5 give 4.0 and rises −0.11
                // and −0.105 give −0.1075, and its name comes from before.
                double offset = Interpolate(before.Offset(a), after.Offset(b), fraction);
                double rise = Interpolate(before.Rise(a), after.Rise(b), fraction);
                // A missing centre elevation (no VAL) stays missing rather than taking the rise.
                // hinge keeps the last node, so the tie hangs from the outer node, or from the
                // centre line when the side has no nodes.
                hinge = new NLLocation(sign * offset, NLConstants.IsMissingValue(centreZ) ? centreZ : centreZ + rise);
                NLLocation mapLoc;
                XSectionPlane.MapXSectionPtOntoMap(hinge, out mapLoc);
                points.Add(new LocationPoint(mapLoc, k < before.NodeNames.Count ? before.NodeNames[k] : after.NodeNames[k]));
            }
            // A tie percent present in only one template is taken from it unchanged.
            double? cut = before == null ? null : Interpolate(before.CutPercent, after.CutPercent, fraction);
            double? fill = before == null ? null : Interpolate(before.FillPercent, after.FillPercent, fraction);
            if (withTies && (cut.HasValue || fill.HasValue))
            {
                HingePoint hingePoint = new HingePoint(hinge);
                // The fill slope is made to fall and the cut slope to rise, whatever sign the
                // template stores, and each is a ratio: 35 percent becomes 0.35.
                slopes.Add(new CutFillXSectionSlope(
                    fill.HasValue ? new SingleNodeXSectionSlope(NLSmartString.Empty, hingePoint, -Math.Abs(fill.Value) / 100.0, SlopeType.FillSlope, direction) : null,
                    cut.HasValue ? new SingleNodeXSectionSlope(NLSmartString.Empty, hingePoint, Math.Abs(cut.Value) / 100.0, SlopeType.CutSlope, direction) : null,
                    NLSmartString.Empty, hingePoint, direction));
            }
            return points;
        }

        public IEnumerable<IGCPolyline> GetBasePolylines(uint segType)
        {
            return GetPolylines(segType);
        }

        public NLLocation GetCenterLineLocation()
        {
            // A surface point on the station location in plan is preferred, for its elevation;
            // otherwise the station location itself is returned.
            IGCPoint centre = Enumerable.Range(0, surface.PointCount).Select(surface.GetPoint).FirstOrDefault(p => p.Location.IsEqual2d(StationLoc));
            return centre == null ? StationLoc : centre.Location;
        }

        public double GetSegmentSlope(IGCSegment segment, double distance, out double endGrade)
        {
            if (segment == null)
            {
                endGrade = NLConstants.NL_MISSING_DOUBLE;
                return endGrade;
            }
            return GetSegmentSlope(segment.Point1.Location, segment.Point2.Location, distance, out endGrade);
        }

        public double GetSegmentSlope(NLLocation location1, NLLocation location2, double distance, out double endGrade)
        {
            NLLocation a, b;
            XSectionPlane.MapPointOntoXSection(location1, out a);
            XSectionPlane.MapPointOntoXSection(location2, out b);
            // Outward: from the end nearer the centre line to the farther one.
            double run = Math.Abs(b.x - a.x);
            double rise = Math.Abs(b.x) >= Math.Abs(a.x) ? b.y - a.y : a.y - b.y;
            // The grade is a ratio, not a percent; a vertical run or a missing elevation gives the
            // missing-value marker. Example: (2, 100.0) and (5, 99.7) give −0.3 / 3 = −0.1, and
            // (−2, 100.0) with (−5, 99.7) give the same.
            endGrade = NLMath.IsZeroDistance(run) || NLConstants.IsMissingValue(a.y) || NLConstants.IsMissingValue(b.y) ? NLConstants.NL_MISSING_DOUBLE : rise / run;
            return endGrade;
        }

        public IGCSegment OffsetXSectionSegment(IGCSegment segment, double offset, ShapeOffsetType offsetType)
        {
            // A null segment or a zero offset returns the segment itself.
            if (segment == null || offset == 0.0)
            {
                return segment;
            }
            NLLocation a, b;
            XSectionPlane.MapPointOntoXSection(segment.Point1.Location, out a);
            XSectionPlane.MapPointOntoXSection(segment.Point2.Location, out b);
            NLLocation down = Down(a, b, offsetType);
            // Here a positive offset moves the segment down along Down; CreateGradeOffsetXSection
            // passes its offset negated.
            return new NLLineSegment(Moved(segment.Point1, a, down, offset), Moved(segment.Point2, b, down, offset), false, 0.0, 0.0);
        }

        public IGCSegment OffsetXSectionSegment(IGCPoint point1, IGCPoint point2, double offset, ShapeOffsetType offsetType)
        {
            // Either point null gives null.
            return point1 == null || point2 == null ? null : OffsetXSectionSegment(new NLLineSegment(point1, point2, false, 0.0, 0.0), offset, offsetType);
        }

        public IGCPoint GetSimilarPoint(IGCPoint point, IGCXSection xsection)
        {
            NLLocation old;
            // The point is read in the other section's coordinates; if it cannot be mapped there,
            // there is no match.
            if (point == null || xsection == null || !xsection.XSectionPlane.MapPointOntoXSection(point.Location, out old))
            {
                return null;
            }
            // side is −1 on the left, +1 on the right and 0 on the centre line.
            int side = NLMath.IsZeroDistance(old.x) ? 0 : Math.Sign(old.x);
            // Candidates here must share the name and the side, and an unnamed point must also lie
            // at the same offset; the nearest in offset wins. Example: EP at −4.0 there, with EP
            // at −4.5 and 6.0 here, picks −4.5.
            return Enumerable.Range(0, surface.PointCount).Select(surface.GetPoint)
                .Select(p => { NLLocation x; XSectionPlane.MapPointOntoXSection(p.Location, out x); return new { p, x }; })
                .Where(n => n.p.Name == point.Name && (NLMath.IsZeroDistance(n.x.x) ? 0 : Math.Sign(n.x.x)) == side && (point.Name != null || NLMath.IsZeroDistance(n.x.x - old.x)))
                .OrderBy(n => Math.Abs(n.x.x - old.x)).Select(n => n.p).FirstOrDefault();
        }

        public IGCSegment GetSimilarSegment(IGCSegment segment, IGCXSection xsection)
        {
            IGCPoint point1 = segment == null ? null : GetSimilarPoint(segment.Point1, xsection);
            IGCPoint point2 = segment == null ? null : GetSimilarPoint(segment.Point2, xsection);
            // This matches the segment of this surface that runs from the first similar point to
            // the second, in that order; with no first point there is no match.
            return Enumerable.Range(0, surface.SegmentCount).Select(surface.GetSegment)
                .FirstOrDefault(s => point1 != null && s.Point1 == point1 && s.Point2 == point2);
        }

        public IGCXSection CreateGradeOffsetXSection(double offset, ShapeOffsetType offsetType)
        {
            List<NLLocation> nodes = Nodes(this).ToList();
            // The centre line's station point moves up by the offset too (alone, it is the surface of a road without templates).
            NLLocation station = StationLoc.Is3d() ? new NLLocation(StationLoc.x, StationLoc.y, StationLoc.z + offset) : StationLoc;
            SCS900Polyline moved = new SCS900Polyline();
            moved.SetPOB(station);
            IGCPoint previous = null;
            // End nodes clamp the neighbour index, so their run goes only to their one neighbour.
            for (int i = 0; i < nodes.Count; i++)
            {
                // A node moves up by the offset (a negative one lowers it), or square to the run of the surface through it (its neighbours).
                NLLocation down = Down(nodes[Math.Max(i - 1, 0)], nodes[Math.Min(i + 1, nodes.Count - 1)], offsetType);
                // Moved adds down · offset, so negating it makes a positive offset raise the node.
                // Example: VERTICAL with offset 0.2 gives down (0, −1), and the node's y rises by
                // 0.2.
                IGCPoint point = Moved(surface.GetPoint(i), nodes[i], down, -offset);
                if (previous != null)
                {
                    moved.AddSegment(new NLLineSegment(previous, point, false, 0.0, 0.0));
                }
                previous = point;
            }
            // The new section reuses this section's slopes list as it is.
            return new RoadXSection(Station, station, PlanAzimuth, moved, slopes);
        }

        /// <summary>The unit direction (in the section) that an offset moves down along: straight down, or square to the run from a to b.</summary>
        private static NLLocation Down(NLLocation a, NLLocation b, ShapeOffsetType offsetType)
        {
            double run = a.Inverse(b);
            // Vertical offsets, and a run of zero length, move straight down.
            if (offsetType == ShapeOffsetType.VERTICAL || NLMath.IsZeroDistance(run))
            {
                return new NLLocation(0.0, -1.0);
            }
            double nx = (b.y - a.y) / run, ny = -(b.x - a.x) / run;
            // (b.y − a.y, −(b.x − a.x)) / run is square to the run, and it is flipped when it
            // points up, so the result never rises. Example: a (0, 100), b (4, 98): run 4.472,
            // normal (−0.447, −0.894), which is kept.
            return ny > 0.0 ? new NLLocation(-nx, -ny) : new NLLocation(nx, ny);
        }

        /// <summary>The point (at section location x) moved along the direction by the offset, keeping its name.</summary>
        private IGCPoint Moved(IGCPoint point, NLLocation x, NLLocation down, double offset)
        {
            NLLocation mapLoc;
            // The point is offset in section coordinates, then mapped back onto the map.
            XSectionPlane.MapXSectionPtOntoMap(new NLLocation(x.x + down.x * offset, x.y + down.y * offset), out mapLoc);
            return new LocationPoint(mapLoc, point.Name);
        }

        public NLLocation GetOffsetLoc(double dOffset)
        {
            NLLocation loc1, loc2, mapLoc;
            double elevation = NLConstants.NL_MISSING_DOUBLE;
            if (GetXSectionSegmentLoc(dOffset, out loc1, out loc2))
            {
                // The elevation is linear along the segment, and a vertical segment gives its
                // first node's elevation. Example: nodes (2, 100.0) and (6, 99.6) with offset 3
                // give 100.0 − 0.4 · 1 / 4 = 99.9.
                elevation = NLMath.IsZeroDistance(loc2.x - loc1.x) ? loc1.y : loc1.y + (loc2.y - loc1.y) * (dOffset - loc1.x) / (loc2.x - loc1.x);
            }
            else if (surface.SegmentCount == 0 && NLMath.IsZeroDistance(dOffset))
            {
                elevation = StationLoc.z;
            }
            XSectionPlane.MapXSectionPtOntoMap(new NLLocation(dOffset, elevation), out mapLoc);
            return mapLoc;
        }

        public bool GetXSectionSegmentLoc(double dOffset, out NLLocation loc1, out NLLocation loc2)
        {
            List<NLLocation> nodes = Nodes(this).ToList();
            for (int i = 1; i < nodes.Count; i++)
            {
                // Either node order is accepted, and at a shared node the earlier segment in the
                // list wins.
                if (dOffset >= Math.Min(nodes[i - 1].x, nodes[i].x) && dOffset <= Math.Max(nodes[i - 1].x, nodes[i].x))
                {
                    loc1 = nodes[i - 1];
                    loc2 = nodes[i];
                    return true;
                }
            }
            loc1 = loc2 = null;
            return false;
        }

        public NLExtents GetXSectionExtent()
        {
            NLExtents extents = new NLExtents();
            foreach (NLLocation node in Nodes(this))
            {
                extents.AddPoint(node);
            }
            return extents;
        }

        public NLExtents GetBaseXSectionExtent()
        {
            return GetXSectionExtent();
        }

        public NLExtents GetFullXSectionExtents()
        {
            NLExtents extents = GetXSectionExtent();
            foreach (IXSectionSlope slope in slopes)
            {
                // Each tie's hinge is added to the node extents.
                extents.AddPoint(slope.HingePoint.xHingeLoc);
            }
            return extents;
        }

        public IGCPoint GetSimilarPoint(IGCPoint ptQuery)
        {
            return GetSimilarPoint(ptQuery, this);
        }

        private static double Interpolate(double before, double after, double fraction)
        {
            return before + (after - before) * fraction;
        }

        /// <summary>Interpolated when both templates have the value, else the one that has it.</summary>
        private static double? Interpolate(double? before, double? after, double fraction)
        {
            // Both null gives null, meaning no tie on that side. Example: cut 50 and 30 at
            // fraction 0.75 give 35.
            return before.HasValue && after.HasValue ? Interpolate(before.Value, after.Value, fraction) : before ?? after;
        }

        public IGCPoint GetSimilarPoint(IGCPoint point, IGCXSection xsection, bool bFromBasePolylines)
        {
            return GetSimilarPoint(point, xsection);
        }

        public IXSectionSlope GetSimilarSlope(IXSectionSlope slope, IGCXSection xsection)
        {
            // This finds the slope's place among the other section's slopes on the same side with
            // IndexOf. For a RoadXSection, Side adds at most one slope per side, so the place is 0
            // or not found.
            int place = slope == null || xsection == null ? -1 : xsection.GetSlopes(uint.MaxValue).Where(s => s.SlopeDirection == slope.SlopeDirection).ToList().IndexOf(slope);
            // The result is the slope at the same place on the same side here, or null.
            return place < 0 ? null : slopes.Where(s => s.SlopeDirection == slope.SlopeDirection).ElementAtOrDefault(place);
        }

        public XSectionMinPoint XSMin
        {
            get { return XSectionMinPoint.Of(this); }
        }
    }
}
