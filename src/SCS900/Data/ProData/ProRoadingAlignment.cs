/*
 * Presents a road as an alignment and a design surface by pairing a SCS900PolyAlignment over its
 * centre line with the road's VAL and templates. Plan queries go to the plan, and the station
 * points handed out pass through WithElevation, which swaps in the centre-line location at that
 * station with z from ProRoad.Elevation. Cross sections come from the road's document. The surface
 * grade and the outline are read off those sections' nodes, and template stations are read
 * straight from the road's sorted TemplateStations, skipping deleted (null) entries.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// A road as an alignment: the plan of its centre line (by SCS900PolyAlignment, stationed
    /// from the POB), the elevation of its VAL, and its design sections from its templates.
    /// </summary>
    public class ProRoadingAlignment : IGCAlignment, IDesignSurface
    {
        private readonly ProRoad road;
        /// <summary>
        /// This is the plan geometry; every station and offset lookup goes through it.
        /// </summary>
        private readonly SCS900PolyAlignment plan;

        /// <summary>
        /// This builds the centre line from the HAL, so it throws FormatException when the HAL has
        /// no POB or an arc does not fit.
        /// </summary>
        public ProRoadingAlignment(ProRoad road)
            : this(road, road.CentreLine())
        {
        }

        public ProRoadingAlignment(ProRoad road, ProRoadPolyline centreLine)
        {
            this.road = road;
            plan = new SCS900PolyAlignment(centreLine);
            // The plan is given the POB's station (0.0 when there is none), while the centre line
            // itself is stationed from 0.
            plan.SetParameters(0.0, 0.0, road.StartStation, false);
        }

        /// <summary>True while the road is in the job's road document.</summary>
        public bool IsOpen
        {
            // The comparison is by reference, so a road that has since been replaced under the
            // same name, or removed, makes this false.
            get { return road.Document.GetRoad(road.Name) == road; }
        }

        public int RoadID
        {
            get { return road.RoadID; }
        }

        public int HalID
        {
            get { return road.HalID; }
        }

        public IGCPolyline PolyLine
        {
            get { return plan.PolyLine; }
        }

        public StationPoint StartStationPoint
        {
            get { return WithElevation(plan.StartStationPoint); }
        }

        public StationPoint EndStationPoint
        {
            get { return WithElevation(plan.EndStationPoint); }
        }

        public bool IsElevationDefined
        {
            get { return road.ValElements.Count > 0; }
        }

        public bool IsXSectionDefined
        {
            // Deleted templates stay as null entries, so only a named template counts.
            get { return road.TemplateStations.Values.Any(name => name != null); }
        }

        /// <summary>The station point with the road's elevation there.</summary>
        private StationPoint WithElevation(StationPoint stationPoint)
        {
            // The new point is on the centre line at the same station, whatever location the plan
            // gave; a null point stays null.
            return stationPoint == null ? null : new StationPoint(GetOffsetLocToOriginal(stationPoint.Station, 0.0), stationPoint.Station);
        }

        /// <summary>The plan location at the station and offset, at the road's elevation at the station.</summary>
        public NLLocation GetOffsetLocToOriginal(double station, double offset)
        {
            NLLocation location = plan.GetOffsetLocToOriginal(station, offset);
            // The plan's z is replaced; without a VAL it becomes the missing-value marker.
            location.z = road.Elevation(station);
            return location;
        }

        public bool GetStationOffsetOfPoint(NLLocation location, out StationPoint stationPoint, out double offset, bool pastEnds)
        {
            bool found = plan.GetStationOffsetOfPoint(location, out stationPoint, out offset, pastEnds);
            // The returned station point is rebuilt on the centre line; the offset is left as the
            // plan gave it.
            stationPoint = WithElevation(stationPoint);
            return found;
        }

        public bool IsTangentPointStation(StationPoint stationPoint)
        {
            return plan.IsTangentPointStation(stationPoint);
        }

        public void ReversePolyline()
        {
            plan.ReversePolyline();
        }

        public StationPoint GetNextStation(StationPoint stationPoint, bool pastEnds)
        {
            return WithElevation(plan.GetNextStation(stationPoint, pastEnds));
        }

        public StationPoint GetPreviousStation(StationPoint stationPoint, bool pastEnds)
        {
            return WithElevation(plan.GetPreviousStation(stationPoint, pastEnds));
        }

        /// <summary>
        /// The elevation of the design section abreast of the location, between its outer nodes,
        /// plus the subgrade offset (negative below it).
        /// </summary>
        public double GetSurfaceGradeFromXSection(NLLocation location, double subgrade, ShapeOffsetType offsetType)
        {
            StationPoint stationPoint;
            double offset;
            // Lookups past the ends are allowed, so locations beyond the first or last station
            // take the end section. Sections are taken without ties, so only the designed surface
            // is searched.
            IGCXSection section = GetStationOffsetOfPoint(location, out stationPoint, out offset, true) ? GetXSection(stationPoint, false) : null;
            if (section == null)
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            // Nodes are in section coordinates, x the offset and y the elevation, running from the
            // outer left node to the outer right one.
            List<NLLocation> nodes = RoadXSection.Nodes(section).ToList();
            for (int i = 1; i < nodes.Count; i++)
            {
                // Only segments rising in offset are used, so a vertical face (equal x) is skipped
                // and an offset on it takes the segment before. Example: nodes (−5, 99.0), (0,
                // 100.0), (5, 99.9); offset 2.5 gives 100.0 − 0.1 · 0.5 = 99.95, plus the
                // subgrade.
                if (offset >= nodes[i - 1].x && offset <= nodes[i].x && nodes[i].x > nodes[i - 1].x)
                {
                    return nodes[i - 1].y + (nodes[i].y - nodes[i - 1].y) * (offset - nodes[i - 1].x) / (nodes[i].x - nodes[i - 1].x) + subgrade;
                }
            }
            // An offset outside the outer nodes has no grade.
            return NLConstants.NL_MISSING_DOUBLE;
        }

        public IGCXSection GetXSection(StationPoint stationPoint, bool withTies)
        {
            // The document builds the section from this alignment and the road at the point's
            // station.
            return stationPoint == null ? null : road.Document.GetXSection(this, road, stationPoint.Station, withTies);
        }

        public IGCXSection GetXSection(StationPoint stationPoint)
        {
            return GetXSection(stationPoint, true);
        }

        public string FullName
        {
            get { return road.Name; }
        }

        /// <summary>The road as the design surface: its name.</summary>
        public string GetDesignName()
        {
            return road.Name;
        }

        public bool IsTTM()
        {
            return false;
        }

        public bool IsRoad()
        {
            return true;
        }

        /// <summary>The elevation of the road's surface abreast of the location; false off its sections.</summary>
        public bool GetGradeFromSurface(NLLocation location, ref double grade)
        {
            // The offset is vertical with no subgrade; on false, grade keeps the value it came in
            // with.
            double elevation = GetSurfaceGradeFromXSection(location, 0.0, ShapeOffsetType.VERTICAL);
            if (NLConstants.IsMissingValue(elevation))
            {
                return false;
            }
            grade = elevation;
            return true;
        }

        /// <summary>The extents of the road's outline.</summary>
        public void GetDesignExtents(out NLExtents extents)
        {
            extents = new NLExtents();
            List<NLLocation> boundary = new List<NLLocation>();
            GetDesignBoundary(boundary);
            boundary.ForEach(extents.AddPoint);
        }

        /// <summary>The road's outline: the left edge of its sections at the ends and template stations, then the right edge back.</summary>
        public void GetDesignBoundary(List<NLLocation> boundary)
        {
            // Sections are taken at the two end stations and at every template station between
            // them, including stations whose template was deleted, each once and in station order.
            // They are built without ties so only the surface is outlined. Example: ends 0 and 500
            // with templates at 100, 300 and 600 give stations 0, 100, 300 and 500.
            List<IGCPolyline> surfaces = new[] { StartStationPoint.Station, EndStationPoint.Station }.Concat(road.TemplateStations.Keys)
                .Where(station => station >= StartStationPoint.Station && station <= EndStationPoint.Station).Distinct().OrderBy(station => station)
                .Select(station => GetXSection(new StationPoint(null, station), false).GetPolylines().First()).ToList();
            // The first and last points of each surface are taken as its left and right edges.
            // With four sections the outline has 4 left points, 4 right points and the closing
            // point, 9 in all.
            boundary.AddRange(surfaces.Select(surface => surface.GetPoint(0).Location));
            boundary.AddRange(Enumerable.Reverse(surfaces).Select(surface => surface.GetPoint(surface.PointCount - 1).Location));
            // Repeating the first point closes the outline.
            boundary.Add(boundary[0]);
        }

        public bool GetFirstTemplateStation(ref StationPoint stationPoint, ref string templateName)
        {
            // Negative infinity lets the first named template station qualify.
            return TemplateStationAfter(double.NegativeInfinity, ref stationPoint, ref templateName);
        }

        public bool GetNextTemplateStation(StationPoint current, ref StationPoint stationPoint, ref string templateName)
        {
            // Only stations strictly after the current one count, so repeated calls walk forward;
            // a null current gives false.
            return current != null && TemplateStationAfter(current.Station, ref stationPoint, ref templateName);
        }

        private bool TemplateStationAfter(double station, ref StationPoint stationPoint, ref string templateName)
        {
            // SortedList enumerates in ascending station order, so the first match is the nearest
            // later station. On false, the ref arguments are left unchanged.
            foreach (KeyValuePair<double, string> entry in road.TemplateStations)
            {
                if (entry.Value != null && entry.Key > station)
                {
                    stationPoint = new StationPoint(GetOffsetLocToOriginal(entry.Key, 0.0), entry.Key);
                    templateName = entry.Value;
                    return true;
                }
            }
            return false;
        }
    }
}
