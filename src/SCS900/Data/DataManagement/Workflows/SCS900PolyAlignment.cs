using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Data.DataManagement.Workflows
{
    /// <summary>
    /// A line used as an alignment: stationed from its start station, with the horizontal
    /// offset (right positive) and vertical offset that its points are set out at.
    /// </summary>
    public class SCS900PolyAlignment : IGCAlignment
    {
        private SCS900Polyline line;
        private double startStation;

        public SCS900PolyAlignment(IGCPolyline polyline)
        {
            PolyLine = polyline;
            line = (SCS900Polyline)polyline;
            StationInterval = CogoSettingsArgs.StationInterval.DoubleValue;
        }

        /// <summary>The horizontal offset of the alignment's points, right positive.</summary>
        public double HOffset { get; private set; }

        /// <summary>The vertical offset of the alignment's points.</summary>
        public double VOffset { get; private set; }

        /// <summary>The distance between the stations stepped to and set out along the line.</summary>
        public double StationInterval { get; set; }

        /// <summary>The line the alignment runs along.</summary>
        public IGCPolyline PolyLine { get; private set; }

        /// <summary>
        /// Sets the horizontal offset (right positive), the vertical offset and the station at the
        /// start. With checkOffsetLine, false when the offset line cannot be made: the offset
        /// reaches the centre of an arc on its inside.
        /// </summary>
        public bool SetParameters(double hOffset, double vOffset, double startStation, bool checkOffsetLine)
        {
            if (checkOffsetLine)
            {
                for (int i = 0; i < line.SegmentCount; i++)
                {
                    IGCArcSegment arc = line.GetSegment(i) as IGCArcSegment;
                    // The centre of a left-turning arc lies on the left, at a negative offset.
                    if (arc != null && (arc.Left ? -hOffset : hOffset) >= arc.Radius)
                    {
                        return false;
                    }
                }
            }
            HOffset = hOffset;
            VOffset = vOffset;
            this.startStation = startStation;
            return true;
        }

        /// <summary>SetParameters, when any value differs from the alignment's.</summary>
        public bool SetParametersIfDifferent(double hOffset, double vOffset, double startStation, bool checkOffsetLine)
        {
            if (hOffset == HOffset && vOffset == VOffset && startStation == this.startStation)
            {
                return true;
            }
            return SetParameters(hOffset, vOffset, startStation, checkOffsetLine);
        }

        public double GetLength()
        {
            return line.Length;
        }

        /// <summary>True when no point of the line has an elevation.</summary>
        public bool Is2D
        {
            get { return Enumerable.Range(0, line.PointCount).All(i => NLConstants.IsMissingValue(line.GetPoint(i).Location.z)); }
        }

        public bool IsElevationDefined
        {
            get { return !Is2D; }
        }

        /// <summary>A line has no design sections.</summary>
        public bool IsXSectionDefined
        {
            get { return false; }
        }

        public IGCXSection GetXSection(StationPoint stationPoint, bool withTies)
        {
            return null;
        }

        public IGCXSection GetXSection(StationPoint stationPoint)
        {
            return null;
        }

        public string FullName
        {
            get { return PolyLine.Name; }
        }

        /// <summary>A line has no templates.</summary>
        public bool GetFirstTemplateStation(ref StationPoint stationPoint, ref string templateName)
        {
            return false;
        }

        public bool GetNextTemplateStation(StationPoint current, ref StationPoint stationPoint, ref string templateName)
        {
            return false;
        }

        public StationPoint StartStationPoint
        {
            get { return AtStation(startStation); }
        }

        public StationPoint EndStationPoint
        {
            get { return AtStation(startStation + GetLength()); }
        }

        private StationPoint AtStation(double station)
        {
            return new StationPoint(GetOffsetLocToOriginal(station, 0.0), station);
        }

        private SCS900PLineSegment Segment(int index)
        {
            return (SCS900PLineSegment)line.GetSegment(index);
        }

        /// <summary>The alignment station of a station of the line itself.</summary>
        private double FromLine(double lineStation)
        {
            return lineStation - Segment(0).StartStation + startStation;
        }

        /// <summary>The stations of the line's points, from the start; a closed line's end once.</summary>
        private List<double> NodeStations()
        {
            List<double> stations = Enumerable.Range(0, line.SegmentCount).Select(i => FromLine(Segment(i).StartStation)).ToList();
            if (line.SegmentCount > 0)
            {
                stations.Add(FromLine(Segment(line.SegmentCount - 1).EndStation));
            }
            return stations;
        }

        /// <summary>
        /// The location at the station, at the offset (right positive) from the line itself, with
        /// the line's elevation there raised by the vertical offset; before the start and past the
        /// end the line runs on along its direction at the end, level.
        /// </summary>
        public NLLocation GetOffsetLocToOriginal(double station, double offset)
        {
            if (line.SegmentCount == 0)
            {
                return NLLocation.GetInvalidLoc();
            }
            double distance = station - startStation + Segment(0).StartStation;
            SCS900PLineSegment segment = null;
            for (int i = 0; i < line.SegmentCount; i++)
            {
                segment = Segment(i);
                if (distance <= segment.EndStation)
                {
                    break;
                }
            }
            double along = Math.Min(Math.Max(distance - segment.StartStation, 0.0), segment.Length);
            double beyond = distance - segment.StartStation - along;
            double azimuth = segment.AzimuthAt(along);
            NLLocation onLine = segment.LocationAt(along).Traverse2D(azimuth, beyond);
            NLLocation result = onLine.Traverse2D(azimuth - Math.PI / 2.0, offset);
            double z = segment.ElevationAt(along);
            result.z = NLConstants.IsMissingValue(z) ? z : z + VOffset;
            return result;
        }

        public bool GetStationOffsetOfPoint(NLLocation location, out StationPoint stationPoint, out double offset, bool pastEnds)
        {
            double station;
            NLLocation onLine;
            SCS900PLineSegment segment;
            stationPoint = null;
            if (line.StationOffsetOfPoint(location, out station, out offset, out onLine, out segment)
                || (pastEnds && line.SeekStationOffsetOfPointPastEnds(location, out station, out offset, out onLine)))
            {
                stationPoint = new StationPoint(onLine, FromLine(station));
                return true;
            }
            // Outside a corner no segment is abreast of the location: the corner is the nearest.
            List<double> nodes = NodeStations();
            int nearest = -1;
            for (int i = 1; i < nodes.Count - 1; i++)
            {
                if (nearest < 0 || location.Inverse(AtStation(nodes[i]).Point) < location.Inverse(AtStation(nodes[nearest]).Point))
                {
                    nearest = i;
                }
            }
            if (nearest < 0)
            {
                offset = NLConstants.NL_MISSING_DOUBLE;
                return false;
            }
            stationPoint = AtStation(nodes[nearest]);
            double along;
            SCS900PLineSegment.ProjectOnRay(stationPoint.Point, Segment(nearest - 1).AzimuthAt(Segment(nearest - 1).Length), location, out along, out offset);
            offset = Math.Sign(offset) * location.Inverse(stationPoint.Point);
            return true;
        }

        public bool IsTangentPointStation(StationPoint stationPoint)
        {
            return NodeStations().Any(station => NLMath.IsZeroStationDistance(station - stationPoint.Station));
        }

        /// <summary>Turns the alignment to run the other way along a copy of its line.</summary>
        public void ReversePolyline()
        {
            SCS900Polyline reversed = new SCS900Polyline();
            for (int i = line.SegmentCount - 1; i >= 0; i--)
            {
                SCS900PLineSegment segment = Segment(i);
                IGCArcSegment arc = segment as IGCArcSegment;
                reversed.AddSegment(arc != null
                    ? (SCS900PLineSegment)new NLArcSegment(segment.Point2, arc.RadiusPoint, segment.Point1, !arc.Left, false, 0.0, 0.0)
                    : new NLLineSegment(segment.Point2, segment.Point1, false, 0.0, 0.0));
            }
            reversed.ReStation();
            line = reversed;
            PolyLine = reversed;
        }

        public StationPoint GetNextStation(StationPoint stationPoint, bool pastEnds)
        {
            return Step(stationPoint.Station, 1, pastEnds);
        }

        public StationPoint GetPreviousStation(StationPoint stationPoint, bool pastEnds)
        {
            return Step(stationPoint.Station, -1, pastEnds);
        }

        /// <summary>
        /// The nearest station in the direction (1 on, -1 back) that is a whole number of station
        /// intervals from the start or at a point of the line; without pastEnds, none beyond the ends.
        /// </summary>
        private StationPoint Step(double station, int direction, bool pastEnds)
        {
            double end = startStation + GetLength();
            List<double> candidates = NodeStations();
            if (StationInterval > 0.0)
            {
                double count = Math.Floor((station - startStation) / StationInterval);
                candidates.Add(startStation + (count + direction) * StationInterval);
                candidates.Add(startStation + count * StationInterval);
                candidates.Add(startStation + (count + 2 * direction) * StationInterval);
            }
            IEnumerable<double> ahead = candidates.Where(s => (s - station) * direction > 1e-3
                && (pastEnds || (s >= startStation - 1e-3 && s <= end + 1e-3)));
            if (!ahead.Any())
            {
                return null;
            }
            return AtStation(direction > 0 ? ahead.Min() : ahead.Max());
        }

        /// <summary>
        /// True when the station is at a point of the line where its direction turns. The angle
        /// is the direction from the corner to a point at the offset's side: along the bisector
        /// of the corner, or with bisect false square to the segment before it. The left offset
        /// is that point's offset to the left of the segment before the corner.
        /// </summary>
        public bool IsCorner(double station, double offset, bool bisect, out double angle, out double leftOffset, out CornerType cornerType)
        {
            angle = leftOffset = NLConstants.NL_MISSING_DOUBLE;
            cornerType = CornerType.None;
            List<double> nodes = NodeStations();
            int corner = Enumerable.Range(1, Math.Max(nodes.Count - 2, 0)).FirstOrDefault(i => NLMath.IsZeroStationDistance(nodes[i] - station));
            if (corner == 0)
            {
                return false;
            }
            double into = Segment(corner - 1).AzimuthAt(Segment(corner - 1).Length);
            double turn = NLMath.Mod2PI(Segment(corner).AzimuthAt(0.0) - into);
            turn = turn > Math.PI ? turn - 2.0 * Math.PI : turn;
            if (Math.Abs(turn) < 1e-9)
            {
                return false;
            }
            double side = offset >= 0.0 ? -Math.PI / 2.0 : Math.PI / 2.0;
            angle = NLMath.Mod2PI(into + side + (bisect ? turn / 2.0 : 0.0));
            // A right turn (negative) has its inside on the right, at positive offsets.
            cornerType = (turn < 0.0) == (offset >= 0.0) ? CornerType.Inside : CornerType.Outside;
            NLLocation vertex = AtStation(station).Point;
            double along;
            double rightOffset;
            SCS900PLineSegment.ProjectOnRay(vertex, into, vertex.Traverse2D(angle, Math.Abs(offset)), out along, out rightOffset);
            leftOffset = -rightOffset;
            return true;
        }

        /// <summary>The point set out at the station at the alignment's offsets, by the corner rule at a corner.</summary>
        private NLLocation OffsetPoint(double station)
        {
            double angle;
            double leftOffset;
            CornerType cornerType;
            if (IsCorner(station, HOffset, true, out angle, out leftOffset, out cornerType))
            {
                return GetOffsetLocToOriginal(station, 0.0).Traverse3D(angle, Math.Abs(HOffset), 0.0);
            }
            return GetOffsetLocToOriginal(station, HOffset);
        }

        /// <summary>Adds the points set out at the line's own points.</summary>
        public void ComputeNodePoints(List<NLLocation> locations)
        {
            List<double> nodes = NodeStations();
            if (line.Closed)
            {
                nodes.RemoveAt(nodes.Count - 1);
            }
            locations.AddRange(nodes.Select(OffsetPoint));
        }

        /// <summary>Adds the points set out at the line's own points and at every station interval, in station order.</summary>
        public void ComputeLinePoints(List<NLLocation> locations)
        {
            List<double> stations = NodeStations();
            double end = stations.Last();
            if (line.Closed)
            {
                stations.RemoveAt(stations.Count - 1);
            }
            for (int k = 1; StationInterval > 0.0 && startStation + k * StationInterval < end - 1e-3; k++)
            {
                double station = startStation + k * StationInterval;
                if (!stations.Any(node => NLMath.IsZeroStationDistance(node - station)))
                {
                    stations.Add(station);
                }
            }
            stations.Sort();
            locations.AddRange(stations.Select(OffsetPoint));
        }

        /// <summary>
        /// The line's elevation abreast of the location, plus the subgrade offset (negative below it).
        /// A line has no cross slope, so the offset is the same measured square or straight down.
        /// </summary>
        public double GetSurfaceGradeFromXSection(NLLocation location, double subgrade, ShapeOffsetType offsetType)
        {
            StationPoint stationPoint;
            double offset;
            if (!GetStationOffsetOfPoint(location, out stationPoint, out offset, true) || NLConstants.IsMissingValue(stationPoint.Point.z))
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            return stationPoint.Point.z + subgrade;
        }
    }
}
