using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.DataManagement.Workflows
{
    /// <summary>
    /// A line used as an alignment: stationed from its start station, with the horizontal and
    /// vertical offset that points are set out at.
    /// </summary>
    public class SCS900PolyAlignment
    {
        private readonly SCS900Polyline line;
        private double startStation;

        public SCS900PolyAlignment(IGCPolyline polyline)
        {
            PolyLine = polyline;
            line = (SCS900Polyline)polyline;
        }

        /// <summary>The horizontal offset of the alignment's points, right positive.</summary>
        public double HOffset { get; private set; }

        /// <summary>The vertical offset of the alignment's points.</summary>
        public double VOffset { get; private set; }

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

        public double GetLength()
        {
            return line.Length;
        }

        public StationPoint StartStationPoint
        {
            get { return new StationPoint(GetOffsetLocToOriginal(startStation, 0.0), startStation); }
        }

        public StationPoint EndStationPoint
        {
            get { return new StationPoint(GetOffsetLocToOriginal(startStation + GetLength(), 0.0), startStation + GetLength()); }
        }

        /// <summary>
        /// The location at the station, at the offset (right positive) from the line itself, with
        /// the line's elevation there; before the start and past the end the line runs on along
        /// its direction at the end, level.
        /// </summary>
        public NLLocation GetOffsetLocToOriginal(double station, double offset)
        {
            if (line.SegmentCount == 0)
            {
                return NLLocation.GetInvalidLoc();
            }
            // The line's own stations run on from its first segment's.
            double distance = station - startStation + ((SCS900PLineSegment)line.GetSegment(0)).StartStation;
            SCS900PLineSegment segment = null;
            for (int i = 0; i < line.SegmentCount; i++)
            {
                segment = (SCS900PLineSegment)line.GetSegment(i);
                if (distance <= segment.EndStation)
                {
                    break;
                }
            }
            double along = Math.Min(Math.Max(distance - segment.StartStation, 0.0), segment.Length);
            double beyond = distance - segment.StartStation - along;
            double azimuth = segment.AzimuthAt(along);
            NLLocation onLine = segment.LocationAt(along).Traverse2D(azimuth, beyond);
            NLLocation result = onLine.Traverse2D(azimuth + Math.PI / 2.0, offset);
            result.z = segment.ElevationAt(along);
            return result;
        }
    }
}
