/*
 * Holds the lines a user picks for a line-based COGO calculation, along with the points computed
 * from each. AddNewLine and AddNewSegment both wrap their input in an SCS900PolyAlignment. If a
 * polyline with identical geometry is already held, the new one is dropped. Otherwise it is
 * appended, and the points that the subclass's GeneratePoints yields for it are stored. The add
 * path, Undo and Reset keep m_alignments and m_alignment2PointTable in step, so each listed
 * alignment has a table entry. GetPlanMapObjects and Points then read the picked lines and their
 * points back.
 */
#region

using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

#endregion

namespace Brimeto.SCS900.DataModel
{
    public abstract class BaseLineCogoModel : BaseCogoModel
    {
        #region Fields

        /// <summary>
        /// Picked alignments in pick order; Undo relies on this order to drop the most recent one.
        /// </summary>
        protected List<SCS900PolyAlignment> m_alignments;
        /// <summary>
        /// Generated points for each alignment, keyed by the alignment instance; a value may be
        /// null, and readers skip such entries.
        /// </summary>
        protected Dictionary<SCS900PolyAlignment, List<IGCPoint>> m_alignment2PointTable;

        #endregion

        #region Constructors

        public BaseLineCogoModel()
        {
            m_alignments = new List<SCS900PolyAlignment>();
            m_alignment2PointTable = new Dictionary<SCS900PolyAlignment, List<IGCPoint>>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Computes the result points for one newly accepted alignment; it runs once per alignment
        /// when that alignment is added, and its list is cached in the table.
        /// </summary>
        protected abstract List<IGCPoint> GeneratePoints(SCS900PolyAlignment alignment);

        public override void Reset()
        {
            m_alignments.Clear();
            m_alignment2PointTable.Clear();
        }

        public override void Undo()
        {
            if (m_alignments.Count <= 0) return;
            // The table entry is removed before the list element because its key is read from the
            // list's last slot; reversing the two steps would leave an orphaned entry.
            m_alignment2PointTable.Remove(m_alignments[m_alignments.Count - 1]);
            m_alignments.RemoveAt(m_alignments.Count - 1);
        }

        //need to check if the 2 line has the same location
        private bool isSameLine(IGCPolyline lineA, IGCPolyline lineB)
        {
            // Polylines with different segment counts can never match, and this check also lets
            // the loop below run out of segments on both lines at once.
            if (lineA.SegmentCount != lineB.SegmentCount)
            {
                return false;
            }

            int k = 0;
            int i = 0;
            IGCSegment segmentA, segmentB;
            while (true)
            {
                segmentA = k < lineA.SegmentCount ? lineA.GetSegment(k) : null;
                segmentB = i < lineB.SegmentCount ? lineB.GetSegment(i) : null;

                if (segmentA == null || segmentB == null)
                    break;

                // Segments are compared endpoint by endpoint at the same index, so the same path
                // traced in the opposite direction counts as a different line.
                if (!segmentA.Point1.Location.IsEqual(segmentB.Point1.Location))
                    return false;

                if (!segmentA.Point2.Location.IsEqual(segmentB.Point2.Location))
                    return false;

                ++k;
                ++i;
            }
            // With equal counts both indices run out together, so both segments are null here and
            // the result is true.
            return segmentA == segmentB;

        }

        //check if the input polyline is the same as one already in the list
        private bool isAlreadyPicked(SCS900PolyAlignment newAlignment)
        {
            SCS900PolyAlignment alignment;
            // Linear scan over every picked alignment, each compared segment by segment.
            for (int k = 0; k < m_alignments.Count; k++)
            {
                alignment = m_alignments[k];
                if (isSameLine(alignment.PolyLine, newAlignment.PolyLine))
                    return true;
            }
            return false;
        }

        //to check if the input polyline is exist, if exist, skip it.
        private bool addUniquePolyLineToAlignmentList(IGCPolyline value)
        {
            SCS900PolyAlignment polyAignment = new SCS900PolyAlignment(value);
            // Parameters are set before the duplicate check and before GeneratePoints reads the
            // alignment.
            polyAignment.SetParameters(0, 0, 0, false);
            // A duplicate leaves both collections untouched and the caller gets false.
            if (isAlreadyPicked(polyAignment))
            {
                return false;
            }

            m_alignments.Add(polyAignment);
            // Each accepted alignment gets exactly one table entry, keyed by this new instance.
            m_alignment2PointTable[polyAignment] = GeneratePoints(polyAignment);

            return true;

        }

        public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            errorMsg = null;
            // errorMsg is always null; the boolean alone reports a rejected duplicate.
            return addUniquePolyLineToAlignmentList(polyline);
        }

        public override bool AddNewSegment(IGCSegment segment, out NLSmartString errorMsg)
        {
            errorMsg = null;
            // A single segment is wrapped in a one-segment polyline starting at its first point,
            // so it goes through the same duplicate check and point generation as a whole line.
            SCS900Polyline polyline = new SCS900Polyline();
            polyline.SetPOB(segment.Point1.Location);

            if (segment as IGCArcSegment != null)
            {
                var arcsegment = segment as IGCArcSegment;

                // The arc is rebuilt from its start, radius point, end and Left side flag, so the
                // new polyline carries the same curve.
                IGCSegment arcvalue = new NLArcSegment(arcsegment.Point1.Location,
                                                       arcsegment.RadiusPoint,
                                                       arcsegment.Point2.Location,
                                                       arcsegment.Left, false,
                                                       0.0, 0.0);
                polyline.AddSegment(arcvalue);
            }
            else
            {
                // convert the line to an SCS900 polyline
                polyline.AddSegment(new NLLineSegment(segment.Point1.Location, segment.Point2.Location, false, 0.0, 0.0));
            }
            return addUniquePolyLineToAlignmentList(polyline);

        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            var mObjs = new List<IMapObject>();
            // First pass draws every segment of every alignment in blue, with arcs using their
            // radius point and side.
            for (int k = 0; k < m_alignments.Count; k++)
            {
                SCS900PolyAlignment alignment = m_alignments[k];
                for (int t = 0; t < alignment.PolyLine.SegmentCount; t++)
                {
                    IGCSegment itm = alignment.PolyLine.GetSegment(t);
                    if (itm as IGCArcSegment != null)
                    {
                        var arc = itm as IGCArcSegment;

                        mObjs.Add(
                            CreateMapArcToObject(itm.Point1.Location, arc.RadiusPoint, itm.Point2.Location, arc.Left,
                                                 false, Color.Blue, true));
                    }
                    else
                    {
                        mObjs.Add(CreateMapLineObject(itm.Point1.Location, itm.Point2.Location, Color.Blue, true, 2));
                    }
                }
            }
            // Second pass adds the generated points in red, after all line objects in the list.
            for (int ds = 0; ds < m_alignments.Count; ds++)
            {
                SCS900PolyAlignment v = m_alignments[ds];
                // The indexer assumes every listed alignment has a table entry, which the add path
                // and Undo keep true; null point lists are skipped.
                if ((m_alignment2PointTable[v]) != null)
                {
                    foreach (IGCPoint point in m_alignment2PointTable[v])
                    {
                        mObjs.Add(CreateSelectedPlanMapPointObject(point, System.Drawing.Color.Red, UI));
                    }
                }
            }
            return mObjs;
        }

        public override Report GenerateReport()
        {
            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new flat list on each read by concatenating the generated points in pick order;
        /// changing it does not change the model.
        /// </summary>
        public List<IGCPoint> Points
        {
            get
            {
                var points = new List<IGCPoint>();
                foreach (SCS900PolyAlignment alignment in m_alignments)
                {
                    List<IGCPoint> item = m_alignment2PointTable[alignment];

                    if (item != null)
                    {
                        points.AddRange(m_alignment2PointTable[alignment]);
                    }
                }
                return points;
            }
        }

        public override bool IsIntialState
        {
            // True exactly when IsReadyToSave is false.
            get { return m_alignments.Count <= 0; }
        }

        public override bool IsReadyToSave
        {
            get { return m_alignments.Count > 0; }
        }

        #endregion
    }
}
