/*
 * Holds a road's horizontal and vertical alignment data and turns them into geometry. CentreLine
 * walks the HAL elements in list order: the POB sets the start, runs of consecutive PIs are
 * buffered and flushed through AddPIs (straights with fitted arcs) whenever a segment element or
 * the end of the list is reached, and AddSegment lays each segment on from the current end point.
 * Elevation interpolates the VAL grade breaks, which AddValElement keeps sorted by station.
 * ConvertHalToPolyline and ConvertValToPolyline package both alignments as polylines with their
 * vertex stations, and ProRoadingAlignment builds on CentreLine and Elevation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// A road of the job: its horizontal alignment (HAL: a POB, then PIs or segments), its
    /// vertical alignment (VAL: grade breaks) and the stations its templates apply at.
    /// </summary>
    public class ProRoad : IKeyInRoadBuilder
    {
        public ProRoad(ProRoadDocument document, string name, int id)
        {
            Document = document;
            Name = name;
            RoadID = id;
            HalElements = new List<IHalElement>();
            ValElements = new List<IValElement>();
            TemplateStations = new SortedList<double, string>();
        }

        public ProRoadDocument Document { get; private set; }

        public string Name { get; private set; }

        public int RoadID { get; private set; }

        /// <summary>A road has one HAL, numbered as the road.</summary>
        public int HalID
        {
            get { return RoadID; }
        }

        public List<IHalElement> HalElements { get; private set; }

        /// <summary>The VAL's grade breaks, in station order.</summary>
        public List<IValElement> ValElements { get; private set; }

        /// <summary>The template applied at each station; null once a template is deleted there.</summary>
        public SortedList<double, string> TemplateStations { get; private set; }

        /// <summary>The station of the POB.</summary>
        public double StartStation
        {
            // Only the first POB counts; a HAL without one gives 0.0, the default of double.
            get { return HalElements.OfType<HalPOBElement>().Select(e => e.Station).FirstOrDefault(); }
        }

        /// <summary>
        /// The elevation at the station: linear between the grade breaks, level past the first and
        /// the last; no value without a VAL.
        /// </summary>
        public double Elevation(double station)
        {
            // With no grade breaks there is nothing to interpolate, so the missing-value marker is
            // returned and callers test for it with NLConstants.IsMissingValue.
            if (ValElements.Count == 0)
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            // This is the first break strictly beyond the station. The list is in station order,
            // so the break before it is the last one at or below the station, and a station
            // exactly on a break takes that break's own elevation through the formula below.
            IValElement after = ValElements.FirstOrDefault(v => v.Station > station);
            if (after == null)
            {
                // Past the last break the elevation stays at the last break's value.
                return ValElements[ValElements.Count - 1].Elevation;
            }
            int index = ValElements.IndexOf(after);
            // Before the first break the elevation stays at the first break's value.
            if (index == 0)
            {
                return after.Elevation;
            }
            IValElement before = ValElements[index - 1];
            // The elevation is linear between the two breaks. Example: breaks at station 100
            // (elevation 10.0) and 200 (elevation 20.0); station 150 gives 10.0 + 10.0 · 50 / 100
            // = 15.0.
            return before.Elevation + (after.Elevation - before.Elevation) * (station - before.Station) / (after.Station - before.Station);
        }

        /// <summary>Adds a grade break, in station order.</summary>
        public void AddValElement(IValElement element)
        {
            // Inserting before the first break with a greater station keeps the list sorted for
            // Elevation. A break at a station already present goes after the existing ones, and
            // with no greater station (index -1) it is appended.
            int index = ValElements.FindIndex(v => v.Station > element.Station);
            ValElements.Insert(index < 0 ? ValElements.Count : index, element);
        }

        /// <summary>
        /// The centre line from the HAL, stationed from 0 at the POB. A PI's arc of radius R runs
        /// between the tangent points R·tan(Δ/2) either side of it, Δ the turn of the straights.
        /// </summary>
        /// <exception cref="FormatException">The HAL has no POB, or a PI's arc overruns a straight.</exception>
        public ProRoadPolyline CentreLine()
        {
            // The POB must come first, because it gives the position that every later element is
            // laid on from.
            if (!(HalElements.FirstOrDefault() is HalPOBElement))
            {
                throw new FormatException("road " + Name + " has no POB");
            }
            ProRoadPolyline line = new ProRoadPolyline(this);
            NLLocation position = null;
            // PIs are collected until a segment element or the end of the list, since the arc at a
            // PI can only be fitted once the PI after it is known.
            List<HalPILine> run = new List<HalPILine>();
            foreach (IHalElement element in HalElements)
            {
                HalPOBElement pob = element as HalPOBElement;
                HalPILine pi = element as HalPILine;
                if (pob != null)
                {
                    position = new NLLocation(pob.East, pob.North);
                    line.SetPOB(position);
                }
                else if (pi != null)
                {
                    run.Add(pi);
                }
                else
                {
                    position = AddPIs(line, position, run);
                    run.Clear();
                    // Pending PIs are flushed first so the segment starts at the last PI; any
                    // element that is neither POB nor PI is taken as a HalSegmentLine.
                    position = AddSegment(line, position, (HalSegmentLine)element);
                }
            }
            // This flushes the PIs that end the HAL; the position it returns is no longer needed.
            AddPIs(line, position, run);
            // Stations are reset to run from 0 at the POB, which ConvertHalToPolyline reads back
            // from the segments.
            line.ReStation();
            return line;
        }

        /// <summary>Adds a straight or an arc on from the position; returns its end.</summary>
        private NLLocation AddSegment(ProRoadPolyline line, NLLocation start, HalSegmentLine segment)
        {
            HalSegmentArc arc = segment as HalSegmentArc;
            if (arc == null)
            {
                // A straight runs its length along its azimuth from the start.
                NLLocation end = new NLLocation(start.x, start.y).Traverse2D(segment.Azimuth, segment.Length);
                line.AddSegment(new NLLineSegment(start, end, false, 0.0, 0.0));
                return end;
            }
            // The arc's swept angle in radians is its length over its radius.
            double sweep = arc.Length / arc.Radius;
            if (arc.Radius <= 0.0 || sweep >= 2.0 * Math.PI)
            {
                throw new FormatException("road " + Name + ": an arc's radius is positive and its length less than the circle");
            }
            // u is the unit direction of the arc's azimuth at its start, taken from a one-unit
            // traverse.
            NLLocation u = Unit(start, new NLLocation(start.x, start.y).Traverse2D(arc.Azimuth, 1.0));
            double side = arc.Direction == CurveDirection.Left ? 1.0 : -1.0;
            // The centre lies one radius square to u. (−u.y, u.x) is u turned a quarter turn
            // counterclockwise, so side +1 (left) puts the centre on that side and −1 on the
            // other.
            NLLocation centre = new NLLocation(start.x - side * arc.Radius * u.y, start.y + side * arc.Radius * u.x);
            double turn = side * sweep;
            double dx = start.x - centre.x;
            double dy = start.y - centre.y;
            // The end is the start rotated about the centre by the signed sweep. Example: start
            // (0, 0), u = (1, 0), radius 100 to the left, length 157.08: sweep π/2, centre (0,
            // 100), dx = 0, dy = −100, end (100, 100).
            NLLocation arcEnd = new NLLocation(centre.x + dx * Math.Cos(turn) - dy * Math.Sin(turn), centre.y + dx * Math.Sin(turn) + dy * Math.Cos(turn));
            line.AddSegment(new NLArcSegment(start, centre, arcEnd, side > 0.0, false, 0.0, 0.0));
            return arcEnd;
        }

        /// <summary>
        /// Adds the straights from the position through the PIs, with the arcs at PIs that have a
        /// radius (but for the last PI, the end of the straights); returns the last PI.
        /// </summary>
        private NLLocation AddPIs(ProRoadPolyline line, NLLocation start, List<HalPILine> pis)
        {
            if (pis.Count == 0)
            {
                return start;
            }
            // points[0] is the run's start and points[i] is PI i (1-based), so n is the number of
            // PIs.
            List<NLLocation> points = new List<NLLocation> { start };
            points.AddRange(pis.Select(pi => new NLLocation(pi.East, pi.North)));
            int n = points.Count - 1;
            double[] tangents = new double[n + 1];
            bool[] left = new bool[n + 1];
            // Arcs are fitted only at inner PIs: the last PI ends the straights, and a PI
            // coinciding with a neighbour has no defined turn, so its tangent length stays 0.
            for (int i = 1; i < n; i++)
            {
                HalPIArc arc = pis[i - 1] as HalPIArc;
                if (arc == null || points[i].IsEqual2d(points[i - 1]) || points[i].IsEqual2d(points[i + 1]))
                {
                    continue;
                }
                NLLocation uIn = Unit(points[i - 1], points[i]);
                NLLocation uOut = Unit(points[i], points[i + 1]);
                double cross = uIn.x * uOut.y - uIn.y * uOut.x;
                // Deflection Δ lies in [0, π], taken from the unsigned cross product and the dot
                // product; the sign of the cross product gives the turn side. Example: east then
                // north, uIn = (1, 0), uOut = (0, 1): cross 1, dot 0, Δ = π/2, so radius 50 gives
                // tangent length 50·tan(π/4) = 50, turning left.
                double deflection = Math.Atan2(Math.Abs(cross), uIn.x * uOut.x + uIn.y * uOut.y);
                tangents[i] = arc.Radius * Math.Tan(deflection / 2.0);
                left[i] = cross > 0.0;
            }
            for (int i = 0; i < n; i++)
            {
                // Each straight must hold the tangent lengths of the arcs at both its ends, within
                // 1e-6. The message names the PI by its 1-based place in the run.
                if (tangents[i] + tangents[i + 1] > points[i].Inverse(points[i + 1]) + 1e-6)
                {
                    throw new FormatException(string.Format("road {0}: the arc at PI {1} overruns its straights", Name, tangents[i] > 0.0 ? i : i + 1));
                }
            }
            NLLocation cursor = start;
            for (int i = 1; i <= n; i++)
            {
                // uIn is null only where the PI coincides with the point before it. There
                // tangents[i] is 0, so it is never used while null.
                NLLocation uIn = points[i].IsEqual2d(points[i - 1]) ? null : Unit(points[i - 1], points[i]);
                // The PC sits the tangent length back from the PI along the incoming straight;
                // without an arc, the PI itself is the next vertex.
                NLLocation pc = tangents[i] > 0.0 ? Along(points[i], uIn, -tangents[i]) : points[i];
                // A zero-length straight, for example where one arc's PT meets the next arc's PC,
                // is not added.
                if (!cursor.IsEqual2d(pc))
                {
                    line.AddSegment(new NLLineSegment(cursor, pc, false, 0.0, 0.0));
                }
                cursor = pc;
                if (tangents[i] > 0.0)
                {
                    double side = left[i] ? 1.0 : -1.0;
                    double radius = ((HalPIArc)pis[i - 1]).Radius;
                    NLLocation centre = new NLLocation(pc.x - side * radius * uIn.y, pc.y + side * radius * uIn.x);
                    // The PT lies the tangent length on from the PI along the outgoing straight,
                    // where the next straight starts.
                    cursor = Along(points[i], Unit(points[i], points[i + 1]), tangents[i]);
                    line.AddSegment(new NLArcSegment(pc, centre, cursor, left[i], false, 0.0, 0.0));
                }
            }
            // The last PI never has an arc, so the drawn line ends on it too.
            return points[n];
        }

        private static NLLocation Unit(NLLocation from, NLLocation to)
        {
            double length = from.Inverse(to);
            // The length is never zero here, because every caller passes distinct points.
            return new NLLocation((to.x - from.x) / length, (to.y - from.y) / length);
        }

        private static NLLocation Along(NLLocation from, NLLocation unit, double distance)
        {
            return new NLLocation(from.x + unit.x * distance, from.y + unit.y * distance);
        }

        public bool ConvertHalToPolyline(ref SCS900Polyline polyline, ref Dictionary<StationPoint, AlignmentPointType> tangentPoints)
        {
            if (HalElements.Count == 0)
            {
                return false;
            }
            polyline = CentreLine();
            tangentPoints = new Dictionary<StationPoint, AlignmentPointType>();
            for (int i = 0; i < polyline.PointCount; i++)
            {
                // Vertex 0 is the POB at station 0. Each later vertex takes the end station of the
                // segment ending on it, as set by ReStation in CentreLine.
                double station = i == 0 ? 0.0 : ((SCS900PLineSegment)polyline.GetSegment(i - 1)).EndStation;
                // Every vertex, PC and PT alike, is recorded as Regular.
                tangentPoints.Add(new StationPoint(polyline.GetPoint(i).Location, station), AlignmentPointType.Regular);
            }
            return true;
        }

        public bool ConvertValToPolyline(ref SCS900Polyline polyline, ref Dictionary<StationPoint, AlignmentPointType> tangentPoints)
        {
            if (ValElements.Count == 0)
            {
                return false;
            }
            // The alignment is built only to place each grade break at its plan location. It calls
            // CentreLine, so a HAL without a POB throws here too.
            ProRoadingAlignment alignment = new ProRoadingAlignment(this);
            polyline = new SCS900Polyline();
            // The profile polyline is drawn in (station, elevation) coordinates, not plan ones.
            polyline.SetPOB(new NLLocation(ValElements[0].Station, ValElements[0].Elevation));
            tangentPoints = new Dictionary<StationPoint, AlignmentPointType>();
            for (int i = 0; i < ValElements.Count; i++)
            {
                IValElement element = ValElements[i];
                if (i > 0)
                {
                    polyline.AddSegment(new NLLineSegment(new NLLocation(ValElements[i - 1].Station, ValElements[i - 1].Elevation),
                        new NLLocation(element.Station, element.Elevation), false, 0.0, 0.0));
                }
                // The key carries the centre-line location at the break's station, with its VAL
                // elevation as z.
                tangentPoints.Add(new StationPoint(alignment.GetOffsetLocToOriginal(element.Station, 0.0), element.Station), AlignmentPointType.Regular);
            }
            return true;
        }
    }
}
