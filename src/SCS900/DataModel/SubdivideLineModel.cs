/*
 * Builds the points that subdivide each poly alignment: its start point, its end point when the
 * polyline is open, then interior stations. The interior stations are either spread evenly by
 * segment count or placed at a fixed segment length. RegeneratePoints rebuilds the
 * alignment-to-points table from the alignment list, so changing SubdivideMethod, NoOfSegments or
 * SegmentLength takes effect only after that call.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Subdivide line model
    /// </summary>
    public class SubdivideLineModel : MidPointOfLineModel
    {
        #region Public Enumeration

        /// <summary>
        /// Chooses how GeneratePoints places the interior stations.
        /// </summary>
        public enum SubdivideMode
        {
            NoOfSegments,
            SegmentLength
        }

        #endregion

        #region Constructor

        public SubdivideLineModel()
        {
            SubdivideMethod = SubdivideMode.NoOfSegments;
            // Two segments by default, which gives one interior point at the middle of the line.
            NoOfSegments = 2;
            SegmentLength = 0;
        }
        
        #endregion

        #region Properties

        public SubdivideMode SubdivideMethod { get; set; }
        public int NoOfSegments { get; set; }
        public double SegmentLength { get; set; }

        #endregion

        protected override List<IGCPoint> GeneratePoints(SCS900PolyAlignment alignment)
        {
            List<IGCPoint> points = new List<IGCPoint>();
            // The end point is skipped for a closed polyline. Interior points follow the two end
            // points, so the list is not in station order.
            points.Add(new LocationPoint(alignment.StartStationPoint.Point));
            if (!alignment.PolyLine.Closed)
            {
                points.Add(new LocationPoint(alignment.EndStationPoint.Point));
            }

            double length = alignment.GetLength();
            switch (SubdivideMethod)
            {
                case SubdivideMode.SegmentLength:
                    {
                        double pitch = SegmentLength;

                        // A zero or negative segment length adds no interior points, leaving only
                        // the end points.
                        if (pitch > 0)
                        {
                            // Stations are measured from zero and stop before the full length
                            // (within a millimetre, so a station summed short of it by rounding
                            // counts as the end), so no point is made at the end, which is already
                            // added. For example, length 10 and segment length 3 gives points at 3,
                            // 6 and 9.
                            for (double station = SegmentLength; station < length && !NLMath.IsZeroStationDistance(length - station); station += SegmentLength)
                            {
                                NLLocation loc = alignment.GetOffsetLocToOriginal(station, 0);
                                points.Add(new LocationPoint(loc));
                            }
                        }

                        break;
                    }

                case SubdivideMode.NoOfSegments:
                    {
                        // A count of zero or less adds nothing; a count of one adds no interior
                        // point.
                        if (NoOfSegments > 0)
                        {
                            int segmentCount = NoOfSegments;
                            double pitch = length / segmentCount;
                            double station = pitch;

                            // Runs NoOfSegments minus one times. For example, length 12 and 3
                            // segments give a pitch of 4 and points at stations 4 and 8.
                            while (segmentCount-- > 1)
                            {
                                NLLocation loc = alignment.GetOffsetLocToOriginal(station, 0);
                                points.Add(new LocationPoint(loc));
                                station += pitch;
                            }
                        }
                        break;
                    }
            }

            return points;
        }

        #region Public methods

        /// <summary>
        /// Regenerate points from the various alignment objects and needed point parameters
        /// </summary>
        public void RegeneratePoints()
        {
            // The table is cleared first, so an alignment no longer in m_alignments loses its
            // points, and each remaining alignment is regenerated with the current settings.
            m_alignment2PointTable.Clear();            

            foreach (SCS900PolyAlignment alignment in m_alignments)
            {
                m_alignment2PointTable[alignment] = GeneratePoints(alignment);
            }
        }

        #endregion
    }
}
