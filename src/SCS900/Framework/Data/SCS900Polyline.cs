using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A chain of straight and arc segments, stationed from 0 at its start.
    /// </summary>
    public class SCS900Polyline : IGCPolyline
    {
        private readonly List<SCS900PLineSegment> segments = new List<SCS900PLineSegment>();

        /// <summary>The point of beginning, before any segment is added.</summary>
        private NLLocation beginning;

        /// <summary>The polyline's name; a computed polyline has none.</summary>
        public virtual string Name
        {
            get { return null; }
        }

        /// <summary>A line is a reference line: stations stop at its ends.</summary>
        public virtual PolylineType Type
        {
            get { return PolylineType.RefIsReferenceLine; }
        }

        public int SegmentCount
        {
            get { return segments.Count; }
        }

        public IGCSegment GetSegment(int index)
        {
            return segments[index];
        }

        public int PointCount
        {
            get { return segments.Count == 0 ? (beginning == null ? 0 : 1) : segments.Count + 1; }
        }

        public IGCPoint GetPoint(int index)
        {
            if (segments.Count == 0)
            {
                return new LocationPoint(beginning);
            }
            return index < segments.Count ? segments[index].Point1 : segments[index - 1].Point2;
        }

        /// <summary>True when the line ends where it starts.</summary>
        public bool Closed
        {
            get { return segments.Count > 1 && GetPoint(0).Location.IsEqual2d(GetPoint(segments.Count).Location); }
        }

        /// <summary>A computed polyline has no attributes.</summary>
        public virtual object this[ShapeAttribute attribute]
        {
            get { return null; }
        }

        /// <summary>Sets the point of beginning, where the first segment starts.</summary>
        public void SetPOB(NLLocation location)
        {
            beginning = location;
        }

        /// <summary>
        /// Appends a segment (a straight or arc polyline segment); unless it carries stations of
        /// its own, it is stationed on from the end of the line.
        /// </summary>
        public void AddSegment(IGCSegment segment)
        {
            SCS900PLineSegment added = (SCS900PLineSegment)segment;
            if (segments.Count > 0 && !added.HasStations)
            {
                added.SetStartStation(segments[segments.Count - 1].EndStation);
            }
            segments.Add(added);
        }

        /// <summary>Removes the segment at the index.</summary>
        public void RemoveSegmentAt(int index)
        {
            segments.RemoveAt(index);
        }

        public void UpdateStationOrigin()
        {
            StationFrom(segments.Count == 0 ? 0.0 : segments[0].StartStation);
        }

        /// <summary>The length along all segments.</summary>
        public double Length
        {
            get { return segments.Count == 0 ? 0.0 : segments[segments.Count - 1].EndStation - segments[0].StartStation; }
        }

        public SCS900Polyline ConvertToPolySeg()
        {
            return this;
        }

        public NLSmartString ToSmartString()
        {
            return NLSmartString.FromFixedText(Name ?? string.Empty);
        }

        /// <summary>The length along the segments, and the perimeter: the length with the gap back to the start of an open line.</summary>
        public void LengthAndPerimeter(out double length, out double perimeter)
        {
            length = Length;
            perimeter = length + (PointCount > 2 && !Closed ? GetPoint(PointCount - 1).Location.Inverse(GetPoint(0).Location) : 0.0);
        }

        /// <summary>The plan area the line encloses, closed back to its start; an arc adds or takes away the segment of its circle beyond its chord.</summary>
        public double GetArea()
        {
            double area = 0.0;
            for (int i = 0; i < PointCount; i++)
            {
                NLLocation p = GetPoint(i).Location;
                NLLocation q = GetPoint((i + 1) % PointCount).Location;
                area += (p.x * q.y - q.x * p.y) / 2.0;
            }
            foreach (NLArcSegment arc in segments.OfType<NLArcSegment>())
            {
                double sweep = Math.Abs(arc.Sweep);
                area += (arc.Left ? 1.0 : -1.0) * arc.Radius * arc.Radius * (sweep - Math.Sin(sweep)) / 2.0;
            }
            return Math.Abs(area);
        }

        /// <summary>Stations the segments one after the other from 0.</summary>
        public void ReStation()
        {
            StationFrom(0.0);
        }

        private void StationFrom(double station)
        {
            foreach (SCS900PLineSegment segment in segments)
            {
                segment.SetStartStation(station);
                station = segment.EndStation;
            }
        }

        /// <summary>
        /// The station and offset of the location against the segment nearest to it that it is
        /// abreast of, with the point on the line and that segment; false when it is abreast of
        /// none.
        /// </summary>
        public bool StationOffsetOfPoint(NLLocation location, out double station, out double offset, out NLLocation onLine, out SCS900PLineSegment segment)
        {
            station = offset = NLConstants.NL_MISSING_DOUBLE;
            onLine = null;
            segment = null;
            foreach (SCS900PLineSegment candidate in segments)
            {
                double candidateStation;
                double candidateOffset;
                NLLocation candidateOnLine;
                if (candidate.StationOffsetOfPoint(location, out candidateStation, out candidateOffset, out candidateOnLine)
                    && (segment == null || Math.Abs(candidateOffset) < Math.Abs(offset)))
                {
                    station = candidateStation;
                    offset = candidateOffset;
                    onLine = candidateOnLine;
                    segment = candidate;
                }
            }
            return segment != null;
        }

        /// <summary>
        /// The station and offset of a location before the start or past the end, along the line
        /// extended from the end on its direction there, with the point abreast on the extension;
        /// false when the location is abreast of neither extension.
        /// </summary>
        public bool SeekStationOffsetOfPointPastEnds(NLLocation location, out double station, out double offset, out NLLocation onLine)
        {
            station = offset = NLConstants.NL_MISSING_DOUBLE;
            onLine = null;
            if (segments.Count == 0)
            {
                return false;
            }

            SCS900PLineSegment first = segments[0];
            SCS900PLineSegment last = segments[segments.Count - 1];
            double startAzimuth = first.AzimuthAt(0.0);
            double endAzimuth = last.AzimuthAt(last.Length);
            NLLocation start = first.Point1.Location;
            NLLocation end = last.LocationAt(last.Length);
            double before;
            double beforeOffset;
            double after;
            double afterOffset;
            SCS900PLineSegment.ProjectOnRay(start, startAzimuth, location, out before, out beforeOffset);
            SCS900PLineSegment.ProjectOnRay(end, endAzimuth, location, out after, out afterOffset);

            bool isBefore = before < 0.0;
            bool isAfter = after > 0.0;
            if (isBefore && isAfter)
            {
                // Abreast of both extensions: the nearer one counts.
                isBefore = Math.Abs(beforeOffset) <= Math.Abs(afterOffset);
                isAfter = !isBefore;
            }
            if (isBefore)
            {
                station = first.StartStation + before;
                offset = beforeOffset;
                onLine = new NLLocation(start.x, start.y).Traverse2D(startAzimuth, before);
                return true;
            }
            if (isAfter)
            {
                station = last.EndStation + after;
                offset = afterOffset;
                onLine = new NLLocation(end.x, end.y).Traverse2D(endAzimuth, after);
                return true;
            }
            return false;
        }
    }
}
