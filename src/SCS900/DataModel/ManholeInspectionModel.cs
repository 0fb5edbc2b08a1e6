/*
 * Holds the state of a manhole inspection. It keeps a fixed number of point slots for placed
 * points, measured points with their raw device data, extra display points and per-slot
 * measurement states, and all writes go to a current slot that callers move with
 * SetCurrentPointIndex and AutoAdvanceToNextItem. Points enter through AddNewPoint and
 * AddNewMeasuredPoint and leave through the Replace methods, Undo and Reset, while
 * m_measurementOrder records measured slots so Undo can step back. UpdateRadius and
 * UpdateOuterEdge derive radii, cover location and elevation from up to three filled slots, and
 * IsValidRadius, IsMinimumAngle and IsValidCircle test a new point against the others.
 * GetPlanMapObjects draws these derived values, and in the boxed outer-edge case it also writes
 * box size and orientation back into the model.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// The slot lists m_points, m_measuredPoints and m_measuredRawData are created with one null
    /// entry per slot and stay that long. Each removal in this class is followed by an Insert at
    /// the same index, or each Clear by a refill with nulls, so code can index them by slot number
    /// without checking the list length.
    /// </summary>
    public class ManholeInspectionModel : BasePositionMapModel, IPositionMapModel, IManholeInspectionModel
    {
        #region Enumerations

        /// <summary>
        /// IsEccentric is true for Eccentric and BoxEccentric. The two Box values make
        /// GetPlanMapObjects draw rectangles, and the other two make it draw circles.
        /// </summary>
        public enum ManholeType { Concentric, Eccentric, BoxConcentric, BoxEccentric };
        /// <summary>
        /// Per-slot state. AddNewPoint sets Measured, Undo sets Remeasured on the slot it steps
        /// back, and the Replace methods choose between the two from their flag. Reset and both
        /// type setters return every slot to NotMeasured.
        /// </summary>
        public enum MeasurementState { NotMeasured, Measured, Remeasured };
        /// <summary>
        /// Chooses which circle or outline GetPlanMapObjects marks and which display point layout
        /// it expects. Changing it through CurrentMeasurementType clears all slots.
        /// </summary>
        public enum MeasurementType { CoverPoint, OuterEdgePoint, FloorPoint };

        #endregion Enumerations

        #region Member Data

        /// <summary>
        /// Used as the z value of the shifted points passed to NLMath.GetCircleFrom3Pts in
        /// UpdateRadius and UpdateOuterEdge. The cover height comes separately, from the mean of
        /// the point elevations.
        /// </summary>
        private const double NullCoordinate = NLConstants.NL_MISSING_DOUBLE;

        /// <summary>
        /// One entry per required point, filled by AddNewPoint or ReplaceCurrentIndexPoint; null
        /// marks an empty slot. PointCount, the circle fits, the validity checks and the slot
        /// markers on the plan are all read from this list.
        /// </summary>
        protected List<IGCPoint> m_points = null;
        /// <summary>
        /// Measured counterparts of the slots, filled by AddNewMeasuredPoint or
        /// ReplaceMeasuredCurrentIndexPoint. Index i here, in m_points and in m_measuredRawData
        /// refers to the same slot.
        /// </summary>
        protected List<IGCPoint> m_measuredPoints = null;
        /// <summary>
        /// Raw device data for each measured slot. It is written in the same calls as
        /// m_measuredPoints, so both lists hold the same measurement at the same index.
        /// </summary>
        protected List<IDeviceData> m_measuredRawData = null;
        /// <summary>
        /// Unbounded list appended by AddDisplayPoint. GetPlanMapObjects reads fixed positions in
        /// it: index 3 in eccentric floor mode with four entries, and indices 3 to 5 in boxed floor
        /// mode with six. The type setters clear it, but Reset does not.
        /// </summary>
        protected List<IGCPoint> m_displayPoints = null;
        /// <summary>
        /// Stack of slot indices in the order measured points were added. Undo pops the last entry
        /// and clears that slot, and ReplaceCurrentIndexPoint removes the first entry for a slot it
        /// empties. A slot can appear more than once, for example when AddNewMeasuredPoint is
        /// called twice for the same current slot.
        /// </summary>
        protected List<int> m_measurementOrder = null;

        /// <summary>
        /// Sized once in the constructor to the slot count. Nothing resizes it, so its length stays
        /// equal to m_iMeasurementPoints.
        /// </summary>
        protected MeasurementState[] m_pointState = null;

        private ManholeType m_manholeType = ManholeType.Concentric;
        private MeasurementType m_measurementType = MeasurementType.CoverPoint;

        //Design Data

        private double m_dCoverCenterDistance;
        /// <summary>
        /// Design values stored for callers. Setting them has no effect on the slot data or on any
        /// derived value in this class.
        /// </summary>
        private double m_dCoverBearingOrientation;

        // Current point index
        private int m_iCurrentPointIndex;

        /// <summary>
        /// Number of slots, fixed at construction. Every slot list is padded to this length, and
        /// every index range check compares against it.
        /// </summary>
        private int m_iMeasurementPoints;
        /// <summary>
        /// When false, GetPlanMapObjects skips the marker for slot 0 of m_points. Reset, Undo and
        /// both type setters set it back to true.
        /// </summary>
        private bool m_bShowPoint = true;

        // Measurement Data
        private NLLocation m_manholeCenterMeasuredLoc = null;
        /// <summary>
        /// Cover centre produced by the three-point fit in UpdateRadius. For concentric types the
        /// centre property is assigned this same object, so both refer to one location until one of
        /// them is replaced.
        /// </summary>
        private NLLocation m_manholeCoverMeasuredLoc = null;
        /// <summary>
        /// Mean height of the three fitted points. UpdateRadius also writes it into the cover
        /// location and into the height of an eccentric centre.
        /// </summary>
        private double m_dManholeCoverElevation;
        /// <summary>
        /// ManholeMeasuredRadius comes from UpdateOuterEdge and ManholeCoverMeasuredRadius from
        /// UpdateRadius. GetPlanMapObjects uses both to size the circles it draws.
        /// </summary>
        private double m_dManholeMeasuredRadius;
        private double m_dManholeCoverMeasuredRadius;

        /// <summary>
        /// Box width, length and orientation. GetPlanMapObjects reads them to draw a box around the
        /// measured centre, and it overwrites them in its boxed outer-edge branch from the three
        /// corner slots.
        /// </summary>
        private double m_dMeasuredWidth;
        private double m_dMeasuredLength;
        private double m_dMeasuredOrientation;

        private double m_dFloorTapeOffset;

        #endregion Member Data

        #region Properties

        /// <summary>
        /// UpdateRadius, MeasuredBearingToEntrance and MeasuredDistanceToEntrance use this value to
        /// decide whether the centre is treated separately from the cover.
        /// </summary>
        public bool IsEccentric
        {
            get
            {
                return (m_manholeType == ManholeType.BoxEccentric || m_manholeType == ManholeType.Eccentric);
            }
        }

        /// <summary>
        /// Changing the type discards all collected point data. The three slot lists are refilled
        /// with nulls, display points and the measurement order are cleared, every state returns to
        /// NotMeasured and ShowPoint is set to true. The current slot index and the derived radii
        /// and locations are kept. Assigning the current type returns early and keeps everything.
        /// </summary>
        public ManholeType CurrentManholeType
        {
            get
            {
                return m_manholeType;
            }
            set
            {
                if (m_manholeType == value)
                    return;

                m_manholeType = value;

                if (m_points != null)
                {
                    m_points.Clear();

                    m_measuredPoints.Clear();

                    m_measuredRawData.Clear();

                    // We have to add a point for each point that should be measured because
                    // some of the list operations (like changing the display point) do not
                    // give us the option to explicitly specify indexes to an empty list.
                    for (int i = 0; i < m_iMeasurementPoints; i++)
                    {
                        m_points.Add(null);
                        m_measuredPoints.Add(null);
                        m_measuredRawData.Add(null);
                    }

                    m_displayPoints.Clear();

                    m_measurementOrder.Clear();

                    // States go back to NotMeasured, not Remeasured as in Undo, so the slots look
                    // as they did at construction.
                    for (int i = 0; i < m_pointState.Length; i++)
                        m_pointState[i] = MeasurementState.NotMeasured;

                    m_bShowPoint = true;
                }
            }
        }

        /// <summary>
        /// Uses the same clearing as CurrentManholeType. Switching the measurement type starts
        /// point collection over, but it keeps the current slot index and the stored derived values
        /// such as radii, locations and box size.
        /// </summary>
        public MeasurementType CurrentMeasurementType
        {
            get
            {
                return m_measurementType;
            }
            set
            {
                if (m_measurementType == value)
                    return;

                m_measurementType = value;

                if (m_points != null)
                {
                    m_points.Clear();

                    m_measuredPoints.Clear();
                    m_measuredRawData.Clear();

                    // We have to add a point for each point that should be measured because
                    // some of the list operations (like changing the display point) do not
                    // give us the option to explicitly specify indexes to an empty list.
                    for (int i = 0; i < m_iMeasurementPoints; i++)
                    {
                        m_points.Add(null);
                        m_measuredPoints.Add(null);
                        m_measuredRawData.Add(null);
                    }

                    m_displayPoints.Clear();

                    m_measurementOrder.Clear();

                    for (int i = 0; i < m_pointState.Length; i++)
                        m_pointState[i] = MeasurementState.NotMeasured;

                    m_bShowPoint = true;
                }
            }
        }

        /// <summary>
        /// UpdateRadius sets this location for concentric types and replaces only its height for
        /// eccentric types, so for eccentric types it must first be assigned through this setter.
        /// While it or the cover location is null, GetPlanMapObjects draws no circle or outline,
        /// only point markers.
        /// </summary>
        public NLLocation ManholeCenterMeasuredLoc
        {
            get
            {
                return m_manholeCenterMeasuredLoc;
            }
            set
            {
                m_manholeCenterMeasuredLoc = value;
            }
        }

        public NLLocation ManholeCoverMeasuredLoc
        {
            get
            {
                return m_manholeCoverMeasuredLoc;
            }
            set
            {
                m_manholeCoverMeasuredLoc = value;
            }
        }

        public double ManholeCoverElevation
        {
            get
            {
                return m_dManholeCoverElevation;
            }
            set
            {
                m_dManholeCoverElevation = value;
            }
        }

        public double ManholeMeasuredRadius
        {
            get
            {
                return m_dManholeMeasuredRadius;
            }
            set
            {
                m_dManholeMeasuredRadius = value;
            }
        }

        public double ManholeCoverMeasuredRadius
        {
            get
            {
                return m_dManholeCoverMeasuredRadius;
            }
            set
            {
                m_dManholeCoverMeasuredRadius = value;
            }
        }

        public double BoxMeasuredWidth
        {
            get
            {
                return m_dMeasuredWidth;
            }
            set
            {
                m_dMeasuredWidth = value;
            }
        }

        public double BoxMeasuredLength
        {
            get
            {
                return m_dMeasuredLength;
            }
            set
            {
                m_dMeasuredLength = value;
            }
        }

        public double BoxOrientation
        {
            get
            {
                return m_dMeasuredOrientation;
            }
            set
            {
                m_dMeasuredOrientation = value;
            }
        }

        public double FloorTapeOffset
        {
            get
            {
                return m_dFloorTapeOffset;
            }
            set
            {
                m_dFloorTapeOffset = value;
            }
        }

        /// <summary>
        /// Design distance from the manhole centre to the cover centre. The equality check only
        /// skips storing the same value again.
        /// </summary>
        public double ManholeCoverCenterDistance
        {
            get
            {
                return m_dCoverCenterDistance;
            }
            set
            {
                if (m_dCoverCenterDistance == value)
                    return;

                m_dCoverCenterDistance = value;
            }
        }

        public double ManholeCoverBearingOrientation
        {
            get
            {
                return m_dCoverBearingOrientation;
            }
            set
            {
                if (m_dCoverBearingOrientation == value)
                    return;

                m_dCoverBearingOrientation = value;
            }
        }

        /// <summary>
        /// Null for concentric types. For eccentric types it is the azimuth from the measured
        /// centre to the measured cover centre, computed on every read, so it reflects later
        /// UpdateRadius calls.
        /// </summary>
        public double? MeasuredBearingToEntrance
        {
            get
            {
                if (!IsEccentric)
                    return null;

                return ComputeBearingToEntrance(ManholeCenterMeasuredLoc, ManholeCoverMeasuredLoc);
            }
        }

        /// <summary>
        /// Only Eccentric produces a value, namely the azimuth from the measured centre to the
        /// first measured point. BoxEccentric and both concentric types return null.
        /// </summary>
        public double? MeasuredOrientation
        {
            get
            {
                switch (CurrentManholeType)
                {
                    case ManholeType.Eccentric:
                        // There is no orientation until a first measured point exists.
                        if (FirstMeasuredPoint == null)
                            return null;
                        return ComputeEccentricManholeOrientation(ManholeCenterMeasuredLoc, FirstMeasuredPoint.Location);
                    case ManholeType.BoxEccentric:
                        return null;
                }
                return null;
            }
        }

        /// <summary>
        /// Null for concentric types. Otherwise it is the Inverse distance from the measured centre
        /// to the measured cover centre, recomputed on every read.
        /// </summary>
        public double? MeasuredDistanceToEntrance
        {
            get
            {
                if (!IsEccentric)
                    return null;
                return ComputeDistanceToEntrance(ManholeCenterMeasuredLoc, ManholeCoverMeasuredLoc);
            }
        }

        /// <summary>
        /// Read-only here. The index changes only through SetCurrentPointIndex,
        /// AutoAdvanceToNextItem, Undo and Reset, and all add and replace calls write to the slot
        /// it names.
        /// </summary>
        public int CurrentPointIndex
        {
            get
            {
                return m_iCurrentPointIndex;
            }
        }

        public int RequiredMeasuredPointCount
        {
            get
            {
                return m_iMeasurementPoints;
            }
        }

        /// <summary>
        /// Direct slot reads with no count check. An empty slot gives null, and an index beyond the
        /// slot count makes the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public IGCPoint FirstPoint
        {
            get
            {
                return (m_points[0]);
            }
        }

        public IGCPoint SecondPoint
        {
            get
            {
                return (m_points[1]);
            }
        }

        public IGCPoint ThirdPoint
        {
            get
            {
                return (m_points[2]);
            }
        }

        /// <summary>
        /// Direct access to the states of slots 0 to 2. With fewer slots, the array access throws
        /// IndexOutOfRangeException.
        /// </summary>
        public MeasurementState FirstPointState
        {
            get { return m_pointState[0]; }
            set
            {
                // Prevent setting to the state that it's already in.
                if (m_pointState[0] == value)
                    return;

                m_pointState[0] = value;
            }
        }

        public MeasurementState SecondPointState
        {
            get { return m_pointState[1]; }
            set
            {
                // Prevent setting to the state that it's already in.
                if (m_pointState[1] == value)
                    return;

                m_pointState[1] = value;
            }
        }

        public MeasurementState ThirdPointState
        {
            get { return m_pointState[2]; }
            set
            {
                // Prevent setting to the state that it's already in.
                if (m_pointState[2] == value)
                    return;

                m_pointState[2] = value;
            }
        }

        /// <summary>
        /// The count guard returns null before reading the list when nothing has been measured.
        /// Otherwise slot 0 is returned, which is still null while that slot is empty and another
        /// slot is filled.
        /// </summary>
        public IGCPoint FirstMeasuredPoint
        {
            get
            {
                if (MeasurementPointCount < 1)
                    return (null);

                if (m_measuredPoints[0] == null)
                    return (null);
                return (m_measuredPoints[0]);
            }
        }

        /// <summary>
        /// Needs at least two filled measured slots, counted across all slots rather than slots 0
        /// and 1. For example, with slots 0 and 2 filled the count is 2, and slot 1 is returned,
        /// which is null.
        /// </summary>
        public IGCPoint SecondMeasuredPoint
        {
            get
            {
                if (MeasurementPointCount < 2)
                    return (null);

                if (m_measuredPoints[1] == null)
                    return (null);
                return (m_measuredPoints[1]);
            }
        }

        /// <summary>
        /// Unlike the first two getters, this needs exactly three filled measured slots. With more
        /// than three slots and four of them filled, it returns null.
        /// </summary>
        public IGCPoint ThirdMeasuredPoint
        {
            get
            {
                if (MeasurementPointCount != 3)
                    return (null);

                if (m_measuredPoints[2] == null)
                    return (null);
                return (m_measuredPoints[2]);
            }
        }

        /// <summary>
        /// These mirror the measured point getters over m_measuredRawData with the same count
        /// rules: at least one, at least two, or exactly three filled entries.
        /// </summary>
        public IDeviceData FirstMeasuredPointRawData
        {
            get
            {
                if (MeasurementRawDataCount < 1)
                    return (null);

                if (m_measuredRawData[0] == null)
                    return (null);
                return (m_measuredRawData[0]);
            }
        }

        public IDeviceData SecondMeasuredPointRawData
        {
            get
            {
                if (MeasurementRawDataCount < 2)
                    return (null);

                if (m_measuredRawData[1] == null)
                    return (null);
                return (m_measuredRawData[1]);
            }
        }

        public IDeviceData ThirdMeasuredPointRawData
        {
            get
            {
                if (MeasurementRawDataCount != 3)
                    return (null);

                if (m_measuredRawData[2] == null)
                    return (null);
                return (m_measuredRawData[2]);
            }
        }

        /// <summary>
        /// Affects only the marker for slot 0. Other slots are drawn whenever they are filled.
        /// </summary>
        public bool ShowPoint
        {
            get
            {
                return m_bShowPoint;
            }
            set
            {
                if (m_bShowPoint == value)
                    return;

                m_bShowPoint = value;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Builds every slot list with iMeasurementPoints null entries and a state array of the
        /// same length, whose entries start at NotMeasured, the enum's first value. Members
        /// indexing slots 0 to 2 directly, such as ThirdPoint and IsValidRadius, expect at least
        /// three slots. A count of 0 gives empty lists and PointCount 0, so IsReadyToSave is true.
        /// A negative count skips the loops, and the array allocation then throws
        /// OverflowException.
        /// </summary>
        public ManholeInspectionModel(int iMeasurementPoints)
        {
            m_points = new List<IGCPoint>();
            for (int i = 0; i < iMeasurementPoints; i++)
                m_points.Add(null);

            m_measuredPoints = new List<IGCPoint>();
            // We have to add a point for each point that should be measured because
            // some of the list operations (like changing the display point) do not
            // give us the option to explicitly specify indexes to an empty list.
            for (int i = 0; i < iMeasurementPoints; i++)
                m_measuredPoints.Add(null);

            m_measuredRawData = new List<IDeviceData>();
            for (int i = 0; i < iMeasurementPoints; i++)
                m_measuredRawData.Add(null);

            m_displayPoints = new List<IGCPoint>();

            m_measurementOrder = new List<int>();

            m_iCurrentPointIndex = 0;

            m_iMeasurementPoints = iMeasurementPoints;

            m_pointState = new MeasurementState[m_iMeasurementPoints];

            m_bShowPoint = true;
        }

        #endregion Constructors

        /// <summary>
        /// Accepts 0 to m_iMeasurementPoints - 1. For example, with 3 slots, 3 or -1 return false
        /// and leave the index unchanged. Whether the slot is filled is not checked.
        /// </summary>
        public bool SetCurrentPointIndex(int iIndex)
        {
            if (iIndex >= m_iMeasurementPoints || iIndex < 0)
                return (false);

            m_iCurrentPointIndex = iIndex;
            return (true);
        }

        /// <summary>
        /// Counts non-null slots, not the list length, which always equals the slot count.
        /// IsIntialState, IsReadyToSave, Undo and all the geometry checks branch on this number.
        /// </summary>
        public int PointCount
        {
            get
            {
                int iPointCount = 0;

                for (int i = 0; i < m_iMeasurementPoints; i++)
                {
                    if (m_points[i] != null)
                        iPointCount++;
                }

                return (iPointCount);
            }
        }

        /// <summary>
        /// The same count over m_measuredPoints. Filled slots need not be contiguous.
        /// </summary>
        public int MeasurementPointCount
        {
            get
            {
                int iPointCount = 0;

                for (int i = 0; i < m_iMeasurementPoints; i++)
                {
                    if (m_measuredPoints[i] != null)
                        iPointCount++;
                }

                return (iPointCount);
            }
        }

        /// <summary>
        /// Unchecked slot read. An index out of range throws from the List indexer.
        /// </summary>
        public IGCPoint GetMeasuredPoint(int index)
        {
            return m_measuredPoints[index];
        }

        /// <summary>
        /// This differs from MeasurementPointCount when a measured point was stored with null raw
        /// data, or raw data without a point.
        /// </summary>
        public int MeasurementRawDataCount
        {
            get
            {
                int iRawDataCount = 0;

                for (int i = 0; i < m_iMeasurementPoints; i++)
                {
                    if (m_measuredRawData[i] != null)
                        iRawDataCount++;
                }

                return (iRawDataCount);
            }
        }

        public IDeviceData GetMeasuredRawData(int index)
        {
            return m_measuredRawData[index];
        }

        /// <summary>
        /// True when no slot of m_points is filled. Measured points and display points are not
        /// considered.
        /// </summary>
        public bool IsIntialState
        {
            get
            {
                return (PointCount == 0);
            }
        }

        /// <summary>
        /// True when every slot of m_points is filled, regardless of the measured points.
        /// GetPlanMapObjects uses it to decide whether to draw outer-edge geometry from the placed
        /// points.
        /// </summary>
        public bool IsReadyToSave
        {
            get
            {
                return (PointCount == m_iMeasurementPoints);
            }
        }

        /// <summary>
        /// Returns the slots to their constructed state and the current index to 0. It keeps the
        /// manhole and measurement types, the display points and all derived values such as
        /// locations, radii and box size.
        /// </summary>
        public void Reset()
        {
            m_points.Clear();
            m_measuredPoints.Clear();
            m_measuredRawData.Clear();

            for (int i = 0; i < m_iMeasurementPoints; i++)
            {
                m_points.Add(null);
                m_measuredPoints.Add(null);
                m_measuredRawData.Add(null);
            }

            m_measurementOrder.Clear();

            for (int i = 0; i < m_pointState.Length; i++)
                m_pointState[i] = MeasurementState.NotMeasured;

            m_iCurrentPointIndex = 0;
            m_bShowPoint = true;
        }

        /// <summary>
        /// Steps back the most recent measured slot k, the last entry of m_measurementOrder. Its
        /// placed point is cleared, its measured point and raw data are cleared only when the
        /// filled counts match, its state becomes Remeasured and the current index moves to k. For
        /// example, slots filled in order 0, 1, 2 give order [0,1,2]; Undo clears slot 2, sets the
        /// index to 2 and leaves [0,1].
        /// </summary>
        public void Undo()
        {
            // Without a placed point or an order entry there is nothing to undo. These two guards
            // also keep the lookups of the last order entry below from running on an empty list.
            if (PointCount <= 0)
                return;

            if (m_measurementOrder.Count <= 0)
                return;

            // The measured entry is cleared only while every placed slot has a measured match. For
            // example, with two placed slots and one measured slot, the measured list is left
            // untouched and only the placed slot is cleared.
            if (MeasurementPointCount > 0 && m_measurementOrder.Count - 1 >= 0)
            {
                if (m_measuredPoints[m_measurementOrder[m_measurementOrder.Count - 1]] != null && PointCount == MeasurementPointCount)
                {
                    m_measuredPoints.RemoveAt(m_measurementOrder[m_measurementOrder.Count - 1]);
                    m_measuredPoints.Insert(m_measurementOrder[m_measurementOrder.Count - 1], null);
                }
            }

            // Raw data follows the same rule, compared against the count of filled raw-data
            // entries.
            if (MeasurementRawDataCount > 0 && m_measurementOrder.Count - 1 >= 0)
            {
                if (m_measuredRawData[m_measurementOrder[m_measurementOrder.Count - 1]] != null && PointCount == MeasurementRawDataCount)
                {
                    m_measuredRawData.RemoveAt(m_measurementOrder[m_measurementOrder.Count - 1]);
                    m_measuredRawData.Insert(m_measurementOrder[m_measurementOrder.Count - 1], null);
                }
            }

            m_pointState[m_measurementOrder[m_measurementOrder.Count - 1]] = MeasurementState.Remeasured;

            // RemoveAt followed by Insert of null at the same index empties the slot while keeping
            // the list at the slot count.
            m_points.RemoveAt(m_measurementOrder[m_measurementOrder.Count - 1]);
            m_points.Insert(m_measurementOrder[m_measurementOrder.Count - 1], null);

            // The undone slot becomes current, so the next add call refills the same slot.
            SetCurrentPointIndex(m_measurementOrder[m_measurementOrder.Count - 1]);

            // Removing only the last entry keeps the order working as a stack, so repeated Undo
            // calls step back through earlier slots in reverse.
            m_measurementOrder.RemoveAt(m_measurementOrder.Count - 1);

            m_bShowPoint = true;
        }

        /// <summary>
        /// Overwrites the current slot without checking whether it is filled, and leaves
        /// m_measurementOrder untouched. Undo therefore steps back only slots that also went
        /// through a measured-point call. It always returns true with a null message.
        /// </summary>
        public bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;

            // The point fills the current slot, with its state.
            m_points[m_iCurrentPointIndex] = point;
            m_pointState[m_iCurrentPointIndex] = MeasurementState.Measured;
            return true;
        }

        /// <summary>
        /// Writes only the measured point and raw-data lists, not m_points or the slot state. It
        /// pushes the current slot onto the order on every call, so calling it twice for one slot
        /// lists that slot twice. It always returns true.
        /// </summary>
        public bool AddNewMeasuredPoint(IGCPoint point, IDeviceData rawPosData, out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Like AddNewPoint, the point and its raw data fill the current slot, and the order
            // records it.
            m_measuredPoints[m_iCurrentPointIndex] = point;
            m_measuredRawData[m_iCurrentPointIndex] = rawPosData;

            m_measurementOrder.Add(m_iCurrentPointIndex);

            return true;
        }

        /// <summary>
        /// Appends without a limit and without a slot index. GetPlanMapObjects reads positions 0 to
        /// 5 and ignores the rest.
        /// </summary>
        public bool AddDisplayPoint(IGCPoint point)
        {
            m_displayPoints.Add(point);

            return true;
        }

        /// <summary>
        /// Puts point, which may be null, into the current slot and sets its state from
        /// remeasureState: false gives Measured and true gives Remeasured, even when the slot is
        /// being cleared. Returns false only when the current index is outside the slots.
        /// </summary>
        public bool ReplaceCurrentIndexPoint(IGCPoint point, bool remeasureState)
        {
            if (m_iCurrentPointIndex < 0 || m_iCurrentPointIndex >= m_iMeasurementPoints)
                return false;

            // Not replacing old, but removing and adding a new point.
            m_points.RemoveAt(m_iCurrentPointIndex);
            m_points.Insert(m_iCurrentPointIndex, point);

            // A cleared point is taken out of the measurement order.
            if (point == null)
            {
                // Removes only the first order entry for the slot. The Count guard skips positions
                // past the end of the order, which can be shorter than the slot count. For
                // example, order [2,0,1] with current slot 0 removes position 1, leaving [2,1].
                for (int i = 0; i < m_iMeasurementPoints; i++)
                {
                    if (m_measurementOrder.Count - 1 < i)
                        continue;

                    if (m_measurementOrder[i] == m_iCurrentPointIndex)
                    {
                        m_measurementOrder.RemoveAt(i);
                        break;
                    }
                }
            }

            if (remeasureState == false)
                m_pointState[m_iCurrentPointIndex] = MeasurementState.Measured;
            else
                m_pointState[m_iCurrentPointIndex] = MeasurementState.Remeasured;

            return true;
        }

        /// <summary>
        /// Replaces the measured point and raw data of the current slot together. A non-null point
        /// appends the slot to the order without removing an earlier entry. Passing null clears
        /// both entries but leaves any order entry for the slot in place.
        /// </summary>
        public bool ReplaceMeasuredCurrentIndexPoint(IGCPoint point, IDeviceData rawPosData, bool remeasureState)
        {
            if (m_iCurrentPointIndex < 0 || m_iCurrentPointIndex >= m_iMeasurementPoints)
                return false;

            // Not replacing old, but removing and adding a new point.
            m_measuredPoints.RemoveAt(m_iCurrentPointIndex);
            m_measuredPoints.Insert(m_iCurrentPointIndex, point);
            m_measuredRawData.RemoveAt(m_iCurrentPointIndex);
            m_measuredRawData.Insert(m_iCurrentPointIndex, rawPosData);

            if (point != null)
            {
                m_measurementOrder.Add(m_iCurrentPointIndex);
            }

            if (remeasureState == false)
                m_pointState[m_iCurrentPointIndex] = MeasurementState.Measured;
            else
                m_pointState[m_iCurrentPointIndex] = MeasurementState.Remeasured;

            return true;
        }

        /// <summary>
        /// Moves to the next slot only when the current slot is filled and is not the last one. For
        /// example, with 3 slots, a filled slot 1 moves the index to 2, while at index 2 the method
        /// returns false. The current slot is read before the bounds check, so the index must
        /// already be valid.
        /// </summary>
        public bool AutoAdvanceToNextItem()
        {
            IGCPoint gcPoint = m_points[m_iCurrentPointIndex];

            if (m_iCurrentPointIndex == (m_iMeasurementPoints - 1))
                return false;

            if (gcPoint == null)

                // This happens when they delete one of the items in the list.

                return false;
            m_iCurrentPointIndex++;

            return true;
        }

        /// <summary>
        /// Accepts dRadius when it lies within dTolerance of the Inverse distance from centerPoint
        /// to the slot holding newPoint, matched by reference. For example, a distance of 0.60 with
        /// tolerance 0.05 accepts 0.55 to 0.65, so 0.62 passes and 0.70 fails. A zero tolerance, no
        /// filled slots, or a newPoint found in no slot all return true.
        /// </summary>
        public bool IsValidRadius(IGCPoint centerPoint, IGCPoint newPoint, double dRadius, double dTolerance)
        {
            double distance;

            if (m_points == null)
                return true;

            if (PointCount <= 0)
                return true;

            if (dTolerance == 0)
                return true;

            // With one filled slot, slots 0 to 2 are searched in turn and empty slots are skipped.
            // If nothing matches, control falls past the next block to the final true.
            if (PointCount == 1)
            {
                if (m_points[0] != null && m_points[0] == newPoint)
                {
                    distance = (centerPoint).Location.Inverse(m_points[0].Location);
                    return dRadius >= (distance - dTolerance) && dRadius <= (distance + dTolerance);
                }

                if (m_points[1] != null && m_points[1] == newPoint)
                {
                    distance = (centerPoint).Location.Inverse(m_points[1].Location);
                    return dRadius >= (distance - dTolerance) && dRadius <= (distance + dTolerance);
                }

                if (m_points[2] != null && m_points[2] == newPoint)
                {
                    distance = (centerPoint).Location.Inverse(m_points[2].Location);
                    return dRadius >= (distance - dTolerance) && dRadius <= (distance + dTolerance);
                }
            }

            // From two filled slots on, the same band is tested. Slots 1 and 2 write it as two
            // comparisons, which gives the same result as the single expression used for slot 0.
            if (PointCount >= 2)
            {
                if (m_points[0] != null && m_points[0] == newPoint)
                {
                    distance = (centerPoint).Location.Inverse(m_points[0].Location);
                    return dRadius >= (distance - dTolerance) && dRadius <= (distance + dTolerance);
                }
                else if (m_points[1] != null && m_points[1] == newPoint)
                {
                    distance = (centerPoint).Location.Inverse(m_points[1].Location);
                    if (dRadius < (distance - dTolerance))
                        return false;

                    return dRadius <= (distance + dTolerance);
                }
                else if (m_points[2] != null && m_points[2] == newPoint)
                {
                    distance = (centerPoint).Location.Inverse(m_points[2].Location);
                    if (dRadius < (distance - dTolerance))
                        return false;

                    return dRadius <= (distance + dTolerance);
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the azimuth from the outer edge point to the cover centre, then traverses from the
        /// cover centre by the design distance along that same azimuth. The result lies on the line
        /// through both points, beyond the cover centre as seen from the edge point.
        /// </summary>
        public static NLLocation ComputeEccentricCircularManholeCenter(NLLocation measuredCoverCenter,
                                                                       NLLocation measuredOuterEdgeOnCenterLine,
                                                                       double designDistanceMHCenterToCoverCenter)
        {
            double measuredAzimuth = measuredOuterEdgeOnCenterLine.Azimuth(measuredCoverCenter);

            return measuredCoverCenter.Traverse2D(measuredAzimuth, designDistanceMHCenterToCoverCenter);
        }

        /// <summary>
        /// Centre of the rectangle given by three of its corners. GetPlanMapObjects uses the same
        /// NLMath call as the reference for box side bearings.
        /// </summary>
        public static NLLocation ComputeEccentricBoxedManholeCenter(NLLocation pt1, NLLocation pt2, NLLocation pt3)
        {
            return NLMath.ComputeCenterOfRectangle(pt1, pt2, pt3);
        }

        /// <summary>
        /// Azimuth from the manhole centre toward the cover centre. Swapping the arguments reverses
        /// the direction.
        /// </summary>
        public static double ComputeBearingToEntrance(NLLocation manholeCenter, NLLocation coverCenter)
        {
            return manholeCenter.Azimuth(coverCenter);
        }

        /// <summary>
        /// Uses the same azimuth calculation as ComputeBearingToEntrance. It serves as the
        /// eccentric orientation and, in GetPlanMapObjects, as the bearing from a box centre to
        /// each side midpoint.
        /// </summary>
        public static double ComputeEccentricManholeOrientation(NLLocation manholeCenter, NLLocation outerEdgeLocation)
        {
            return manholeCenter.Azimuth(outerEdgeLocation);
        }

        public static double ComputeDistanceToEntrance(NLLocation manholeCenter, NLLocation coverCenter)
        {
            return manholeCenter.Inverse(coverCenter);
        }

        /// <summary>
        /// Derives cover geometry from the filled slots, with their number choosing the method. One
        /// slot gives the distance from centerLoc, two give the mean of both distances, and three
        /// give a circle fit that also sets the cover location, the elevation and, depending on
        /// type, the centre. For example, two distances of 0.58 and 0.62 give a cover radius of
        /// 0.60. A null centerLoc or no filled slots leave everything unchanged.
        /// </summary>
        public void UpdateRadius(NLLocation centerLoc)
        {
            if (m_points == null)
                return;

            if (PointCount <= 0)
                return;

            if (centerLoc == null)
                return;

            if (PointCount == 1)
            {
                // Uses the first filled slot in index order, whichever slot that is. Only the
                // radius changes; the cover location stays as it was.
                ManholeCoverMeasuredRadius = centerLoc.Inverse(m_points.First(g => g != null).Location);
                return;
            }

            if (PointCount == 2)
            {
                // The two filled slots are taken in slot order, whichever two they are.
                IGCPoint[] linePoints = m_points.Where(g => g != null).Take(2).ToArray();

                double distance1 = centerLoc.Inverse(linePoints[0].Location);
                double distance2 = centerLoc.Inverse(linePoints[1].Location);

                ManholeCoverMeasuredRadius = (distance1 + distance2) / 2.0;
                return;
            }

            // Only exactly three filled slots continue. With more than three slots, larger counts
            // stop here.
            if (PointCount != 3)
                return;

            // Slots 0 to 2 must be the filled ones; three filled slots elsewhere also stop here.
            if (m_points[0] == null || m_points[1] == null || m_points[2] == null)
                return;

            // The fit works on coordinates relative to slot 0: slot 0 is placed at (shift, shift),
            // the others keep their offset from it, and the centre is moved back afterwards. For
            // example, slots at (1000,2000), (1002,2000) and (1001,2001) become (5000,5000),
            // (5002,5000) and (5001,5001). The fit gives centre (5001,5000) and r = 1, which moves
            // back to (1001,2000).
            double shift = 5000.0;

            double point2X = shift + m_points[1].Location.x - m_points[0].Location.x;
            double point2Y = shift + m_points[1].Location.y - m_points[0].Location.y;
            double point3X = shift + m_points[2].Location.x - m_points[0].Location.x;
            double point3Y = shift + m_points[2].Location.y - m_points[0].Location.y;

            // Squared plan distance between slots 0 and 1. When the two coincide in plan it is 0,
            // and nothing is updated.
            double squaredDistance12 = (shift - point2X) * (shift - point2X) + (shift - point2Y) * (shift - point2Y);

            if (squaredDistance12 > 0)
            {
                VCOORD pt1 = new VCOORD();
                pt1.x = shift;
                pt1.y = shift;
                pt1.z = NullCoordinate;

                VCOORD pt2 = new VCOORD();
                pt2.x = point2X;
                pt2.y = point2Y;
                pt2.z = NullCoordinate;

                VCOORD pt3 = new VCOORD();
                pt3.x = point3X;
                pt3.y = point3Y;
                pt3.z = NullCoordinate;

                double cx;
                double cy;
                double r;
                // When GetCircleFrom3Pts returns false, every derived value is left unchanged.
                if (NLMath.GetCircleFrom3Pts(pt1, pt2, pt3, out cx, out cy, out r) == false)
                    return;

                NLLocation shiftedCenter = new NLLocation(cx, cy);

                // The elevation is the plain mean of the three heights. For example, 10.02, 10.04
                // and 10.06 give 10.04.
                ManholeCoverElevation = (m_points[0].Location.z + m_points[1].Location.z + m_points[2].Location.z) / 3.0;

                // Adds slot 0 back and removes the shift to return the centre to the original
                // coordinates, with the mean elevation as its height.
                ManholeCoverMeasuredLoc = new NLLocation(shiftedCenter.x + m_points[0].Location.x - shift, shiftedCenter.y + m_points[0].Location.y - shift, ManholeCoverElevation);

                // For concentric types the centre and the cover share the fitted location object.
                if (CurrentManholeType == ManholeType.Concentric || CurrentManholeType == ManholeType.BoxConcentric)
                {
                    ManholeCenterMeasuredLoc = ManholeCoverMeasuredLoc;
                }

                // For eccentric types the centre is computed elsewhere. Only its height is
                // replaced here, with the cover elevation, once a centre has been set.
                if (IsEccentric && ManholeCenterMeasuredLoc != null)
                {
                    NLLocation center = ManholeCenterMeasuredLoc;
                    ManholeCenterMeasuredLoc = new NLLocation(center.x, center.y, ManholeCoverElevation);
                }

                // The shift does not change the radius, so r is stored as it is.
                ManholeCoverMeasuredRadius = r;
            }
        }

        /// <summary>
        /// Uses the same slot-count rules and relative circle fit as UpdateRadius, but writes only
        /// ManholeMeasuredRadius; locations and elevation are left as they are. For example, with
        /// two filled slots at distances 1.10 and 1.30 from centerLoc, the radius becomes 1.20.
        /// </summary>
        public void UpdateOuterEdge(NLLocation centerLoc)
        {
            if (m_points == null)
                return;

            if (PointCount <= 0)
                return;

            if (centerLoc == null)
                return;

            if (PointCount == 1)
            {
                ManholeMeasuredRadius = centerLoc.Inverse(m_points.First(g => g != null).Location);
                return;
            }

            if (PointCount == 2)
            {
                IGCPoint[] linePoints = m_points.Where(g => g != null).Take(2).ToArray();

                double distance1 = centerLoc.Inverse(linePoints[0].Location);
                double distance2 = centerLoc.Inverse(linePoints[1].Location);

                ManholeMeasuredRadius = (distance1 + distance2) / 2.0;
                return;
            }

            if (PointCount != 3)
                return;

            if (m_points[0] == null || m_points[1] == null || m_points[2] == null)
                return;

            // Applies the same translation, with slot 0 at (shift, shift). Only r is used, and it
            // equals the radius of the untranslated circle.
            double shift = 5000.0;

            double point2X = shift + m_points[1].Location.x - m_points[0].Location.x;
            double point2Y = shift + m_points[1].Location.y - m_points[0].Location.y;
            double point3X = shift + m_points[2].Location.x - m_points[0].Location.x;
            double point3Y = shift + m_points[2].Location.y - m_points[0].Location.y;

            double squaredDistance12 = (shift - point2X) * (shift - point2X) + (shift - point2Y) * (shift - point2Y);

            if (squaredDistance12 > 0)
            {
                VCOORD pt1 = new VCOORD();
                pt1.x = shift;
                pt1.y = shift;
                pt1.z = NullCoordinate;

                VCOORD pt2 = new VCOORD();
                pt2.x = point2X;
                pt2.y = point2Y;
                pt2.z = NullCoordinate;

                VCOORD pt3 = new VCOORD();
                pt3.x = point3X;
                pt3.y = point3Y;
                pt3.z = NullCoordinate;

                double cx;
                double cy;
                double r;
                if (NLMath.GetCircleFrom3Pts(pt1, pt2, pt3, out cx, out cy, out r) == false)
                    return;

                // Only the outer radius is stored; the cover and centre locations stay as
                // UpdateRadius left them.
                ManholeMeasuredRadius = r;
            }
        }

        /// <summary>
        /// Checks that newPoint is spread far enough from the other filled slots, and reports in
        /// dMinimumDistance a chord length to keep between points. It returns true whenever a check
        /// is not possible: no list, a null centre or point, no filled slots, or a newPoint not
        /// found in any slot.
        /// </summary>
        public bool IsMinimumAngle(NLLocation centerLoc, IGCPoint newPoint, double dMinAngle, double dInitialMin, out double dMinimumDistance)
        {
            dMinimumDistance = 0;

            double angleDWU;
            double angleCWU;

            double lineDWU;
            double lineCWU;

            if (m_points == null)
                return true;

            // Center Point Can't Be Null
            if (centerLoc == null)
                return true;

            // New Point Can't Be Null
            if (newPoint == null)
                return true;

            if (PointCount <= 0)
                return true;

            // With one point, only the chord length is set: 2·L·cos((180 − a)/2) for distance L
            // from the centre and minimum angle a, taking DEG2RAD as a degrees-to-radians
            // conversion. For example, L = 1.0 and a = 60 give 2·1.0·cos 60° = 1.0.
            if (PointCount == 1)
            {
                lineCWU = newPoint.Location.Inverse(centerLoc);
                dMinimumDistance = 2.0 * lineCWU * Math.Cos(NLMath.DEG2RAD((180.0 - dMinAngle) / 2.0));
                return true;
            }
            else if (PointCount == 2)
            {
                // With two points, the chord length is dInitialMin as given, and the straight
                // distance from newPoint to the other filled slot must be strictly greater than
                // it. For example, points 0.80 apart with dInitialMin 0.80 fail.
                dMinimumDistance = dInitialMin;

                // The slot holding newPoint is found first, and it is measured against the first
                // other filled slot in index order.
                if (m_points[0] != null && m_points[0] == newPoint)
                {
                    if (m_points[1] != null)
                    {
                        lineCWU = m_points[0].Location.Inverse(m_points[1].Location);
                        return lineCWU > dInitialMin;
                    }
                    else if (m_points[2] != null)
                    {
                        lineCWU = m_points[0].Location.Inverse(m_points[2].Location);
                        return lineCWU > dInitialMin;
                    }
                }
                else if (m_points[1] != null && m_points[1] == newPoint)
                {
                    if (m_points[0] != null)
                    {
                        lineCWU = m_points[1].Location.Inverse(m_points[0].Location);
                        return lineCWU > dInitialMin;
                    }
                    else if (m_points[2] != null)
                    {
                        lineCWU = m_points[1].Location.Inverse(m_points[2].Location);
                        return lineCWU > dInitialMin;
                    }
                }
                else if (m_points[2] != null && m_points[2] == newPoint)
                {
                    if (m_points[0] != null)
                    {
                        lineCWU = m_points[2].Location.Inverse(m_points[0].Location);
                        return lineCWU > dInitialMin;
                    }
                    else if (m_points[1] != null)
                    {
                        lineCWU = m_points[2].Location.Inverse(m_points[1].Location);
                        return lineCWU > dInitialMin;
                    }
                }
            }
            else if (PointCount == 3)
            {
                // With three points, the centre angles from newPoint's slot to each of the other
                // two must both exceed DEG2RAD(dMinAngle) in absolute value; an angle exactly at
                // the limit fails. The chord length uses newPoint's distance from the centre.
                if (m_points[0] == null || m_points[1] == null || m_points[2] == null || centerLoc == null)
                    return true;

                if (m_points[0] == newPoint)
                {
                    NLMath.IncludedAngle(m_points[0].Location, centerLoc, m_points[1].Location, out angleCWU);
                    lineCWU = m_points[0].Location.Inverse(centerLoc);
                    dMinimumDistance = 2.0 * lineCWU * Math.Cos(NLMath.DEG2RAD((180.0 - dMinAngle) / 2.0));
                    NLMath.IncludedAngle(m_points[0].Location, centerLoc, m_points[2].Location, out angleDWU);
                    // The first angle is tested first and a failure returns at once; otherwise the
                    // second angle decides the result.
                    if (Math.Abs(angleCWU) <= NLMath.DEG2RAD(dMinAngle))
                        return false;

                    return (Math.Abs(angleDWU) > NLMath.DEG2RAD(dMinAngle));
                }

                if (m_points[1] == newPoint)
                {
                    NLMath.IncludedAngle(m_points[0].Location, centerLoc, m_points[1].Location, out angleCWU);
                    lineDWU = m_points[1].Location.Inverse(centerLoc);
                    dMinimumDistance = 2.0 * lineDWU * Math.Cos(NLMath.DEG2RAD((180.0 - dMinAngle) / 2.0));
                    NLMath.IncludedAngle(m_points[1].Location, centerLoc, m_points[2].Location, out angleDWU);
                    if (Math.Abs(angleCWU) <= NLMath.DEG2RAD(dMinAngle))
                        return false;

                    return (Math.Abs(angleDWU) > NLMath.DEG2RAD(dMinAngle));
                }

                if (m_points[2] == newPoint)
                {
                    NLMath.IncludedAngle(m_points[0].Location, centerLoc, m_points[2].Location, out angleDWU);
                    lineDWU = m_points[2].Location.Inverse(centerLoc);
                    dMinimumDistance = 2.0 * lineDWU * Math.Cos(NLMath.DEG2RAD((180.0 - dMinAngle) / 2.0));
                    NLMath.IncludedAngle(m_points[1].Location, centerLoc, m_points[2].Location, out angleCWU);
                    if (Math.Abs(angleDWU) <= NLMath.DEG2RAD(dMinAngle))
                        return false;

                    return (Math.Abs(angleCWU) > NLMath.DEG2RAD(dMinAngle));
                }
            }

            return true;
        }

        /// <summary>
        /// Fits a circle through the three filled slots using their full coordinates, height
        /// included. It accepts when the fitted centre lies within dCenterPointTolerance of
        /// centerPoint by Inverse distance; for example, a centre 0.03 away with tolerance 0.05
        /// passes. Any filled count other than three, an empty slot among 0 to 2, a null
        /// centerPoint or a failed fit all return true.
        /// </summary>
        public bool IsValidCircle(IGCPoint centerPoint, double dCenterPointTolerance)
        {
            VCOORD pt1;
            VCOORD pt2;
            VCOORD pt3;

            if (PointCount < 3)
                return true;

            if (PointCount != 3)
                return true;

            if (m_points == null)
                return true;

            if (m_points[0] == null || m_points[1] == null || m_points[2] == null)
                return true;

            if (centerPoint == null)
                return true;

            pt1 = new VCOORD();
            pt1.x = m_points[0].Location.x;
            pt1.y = m_points[0].Location.y;
            pt1.z = m_points[0].Location.z;

            pt2 = new VCOORD();
            pt2.x = m_points[1].Location.x;
            pt2.y = m_points[1].Location.y;
            pt2.z = m_points[1].Location.z;

            pt3 = new VCOORD();
            pt3.x = m_points[2].Location.x;
            pt3.y = m_points[2].Location.y;
            pt3.z = m_points[2].Location.z;

            double newCX;
            double newCY;
            double r;

            if (NLMath.GetCircleFrom3Pts(pt1, pt2, pt3, out newCX, out newCY, out r))
            {
                NLLocation markPt = new NLLocation(newCX, newCY);

                double dist = centerPoint.Location.Inverse(markPt);
                return dist <= dCenterPointTolerance;
            }

            return true;
        }

        /// <summary>
        /// Builds a new list on each call in three passes: circles for round manholes, outlines for
        /// boxed ones, then coloured markers for the slots and display points. In cover and
        /// outer-edge modes, the circle for that mode gets the CreateMapArcToObject flags (true,
        /// false, …, true) and the other gets (true, true, …, false); floor mode draws both with
        /// the latter. The boxed outer-edge branch also rewrites BoxOrientation, BoxMeasuredLength
        /// and BoxMeasuredWidth.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            List<IMapObject> mapObjects = new List<IMapObject>();

            // Eccentric floor mode needs exactly four display points, with index 3 as the start of
            // the cover centreline. With any other count it falls through to the general branch
            // below and draws only the two circles.
            if (m_manholeCenterMeasuredLoc != null && m_manholeCoverMeasuredLoc != null && m_manholeType == ManholeType.Eccentric
                && m_measurementType == MeasurementType.FloorPoint && m_displayPoints.Count == 4)
            {
                // Each circle is an arc from the point one radius toward lower x from its centre,
                // back to that same point.
                IGCPoint outerEdgePoint = new LocationPoint(new NLLocation(m_manholeCenterMeasuredLoc.x - ManholeMeasuredRadius, m_manholeCenterMeasuredLoc.y));
                IGCPoint coverCenterPoint = new LocationPoint(new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y));

                mapObjects.Add(CreateMapArcToObject(outerEdgePoint.Location, m_manholeCenterMeasuredLoc, outerEdgePoint.Location, true, true, Color.Red, false)); // Show Outer Radius
                mapObjects.Add(CreateMapArcToObject(coverCenterPoint.Location, m_manholeCoverMeasuredLoc, coverCenterPoint.Location, true, true, Color.Red, false)); // Show Cover Center
                mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[3].Location, m_manholeCoverMeasuredLoc, Color.Red, false, 2));  // Cover Centerline
                mapObjects.Add(CreateMapDottedLineObject(m_manholeCoverMeasuredLoc, m_manholeCenterMeasuredLoc, Color.Red, false, 2));  // Eccentric Line Distance
            }
            else if (m_manholeCenterMeasuredLoc != null && m_manholeCoverMeasuredLoc != null && m_manholeType == ManholeType.Eccentric
                && m_measurementType == MeasurementType.OuterEdgePoint && IsReadyToSave && FirstPoint != null)
            {
                // In eccentric outer-edge mode with all slots filled, the same circles are drawn,
                // and the centreline starts at slot 0 rather than at a display point.
                IGCPoint outerEdgePoint = new LocationPoint(new NLLocation(m_manholeCenterMeasuredLoc.x - ManholeMeasuredRadius, m_manholeCenterMeasuredLoc.y));
                IGCPoint coverCenterPoint = new LocationPoint(new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y));

                mapObjects.Add(CreateMapArcToObject(outerEdgePoint.Location, m_manholeCenterMeasuredLoc, outerEdgePoint.Location, true, false, Color.Red, true)); // Show Outer Radius
                mapObjects.Add(CreateMapArcToObject(coverCenterPoint.Location, m_manholeCoverMeasuredLoc, coverCenterPoint.Location, true, true, Color.Red, false)); // Show Cover Center
                mapObjects.Add(CreateMapDottedLineObject(m_points[0].Location, m_manholeCoverMeasuredLoc, Color.Red, false, 2));  // Cover Centerline
                mapObjects.Add(CreateMapDottedLineObject(m_manholeCoverMeasuredLoc, m_manholeCenterMeasuredLoc, Color.Red, false, 2));  // Eccentric Line Distance
            }
            else if (m_manholeCenterMeasuredLoc != null && m_manholeCoverMeasuredLoc != null)
            {
                // Boxed types match no branch in this chain and are drawn by the next one, which
                // also needs both locations.
                if (m_manholeType == ManholeType.Concentric || m_manholeType == ManholeType.Eccentric)
                {
                    IGCPoint outerEdgePoint = new LocationPoint(new NLLocation(m_manholeCenterMeasuredLoc.x - ManholeMeasuredRadius, m_manholeCenterMeasuredLoc.y));
                    IGCPoint coverCenterPoint = new LocationPoint(new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y));

                    if (m_measurementType == MeasurementType.CoverPoint)
                    {
                        mapObjects.Add(CreateMapArcToObject(outerEdgePoint.Location, m_manholeCenterMeasuredLoc, outerEdgePoint.Location, true, true, Color.Red, false));
                        mapObjects.Add(CreateMapArcToObject(coverCenterPoint.Location, m_manholeCoverMeasuredLoc, coverCenterPoint.Location, true, false, Color.Red, true));
                    }
                    else if (m_measurementType == MeasurementType.OuterEdgePoint)
                    {
                        mapObjects.Add(CreateMapArcToObject(outerEdgePoint.Location, m_manholeCenterMeasuredLoc, outerEdgePoint.Location, true, false, Color.Red, true));
                        mapObjects.Add(CreateMapArcToObject(coverCenterPoint.Location, m_manholeCoverMeasuredLoc, coverCenterPoint.Location, true, true, Color.Red, false));
                    }
                    else if (m_measurementType == MeasurementType.FloorPoint)
                    {
                        mapObjects.Add(CreateMapArcToObject(outerEdgePoint.Location, m_manholeCenterMeasuredLoc, outerEdgePoint.Location, true, true, Color.Red, false));
                        mapObjects.Add(CreateMapArcToObject(coverCenterPoint.Location, m_manholeCoverMeasuredLoc, coverCenterPoint.Location, true, true, Color.Red, false));
                    }
                }
            }

            // This chain is separate from the one above, so only boxed types draw here. Floor mode
            // needs exactly six display points and uses indices 3 to 5 as three corners.
            if (m_manholeCenterMeasuredLoc != null && m_manholeCoverMeasuredLoc != null
                && (m_manholeType == ManholeType.BoxConcentric || m_manholeType == ManholeType.BoxEccentric)
                && m_measurementType == MeasurementType.FloorPoint && m_displayPoints.Count == 6)
            {
                // Boxed manhole drawn from the floor points.
                NLLocation missingCorner = NLMath.FindMissingCornerOfRectangle(m_displayPoints[3].Location, m_displayPoints[4].Location, m_displayPoints[5].Location);

                // The longest of the three sides is taken as the diagonal, so the outline passes
                // through the other corner between its ends. For example, corners 3 (0,0), 4 (2,1)
                // and 5 (2,0) give 2.24, 1.00 and 2.00, so 3–4 is the diagonal and the outline
                // runs 3, 5, 4, missing corner, 3. A tie for the longest side falls to the last
                // branch, which treats 5–3 as the diagonal.
                double distance34 = m_displayPoints[3].Location.Inverse(m_displayPoints[4].Location);
                double distance45 = m_displayPoints[4].Location.Inverse(m_displayPoints[5].Location);
                double distance53 = m_displayPoints[5].Location.Inverse(m_displayPoints[3].Location);

                if (distance34 > distance45 && distance34 > distance53)
                {
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[3].Location, m_displayPoints[5].Location, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[5].Location, m_displayPoints[4].Location, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[4].Location, missingCorner, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(missingCorner, m_displayPoints[3].Location, Color.Red, false, 2));

                    IGCPoint midCoverPoint = new LocationPoint(new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y));
                    mapObjects.Add(CreateMapArcToObject(midCoverPoint.Location, m_manholeCoverMeasuredLoc, midCoverPoint.Location, true, true, Color.Red, false));
                }
                else if (distance45 > distance34 && distance45 > distance53)
                {
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[3].Location, m_displayPoints[4].Location, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[4].Location, missingCorner, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(missingCorner, m_displayPoints[5].Location, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[5].Location, m_displayPoints[3].Location, Color.Red, false, 2));

                    IGCPoint midCoverPoint = new LocationPoint(new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y));
                    mapObjects.Add(CreateMapArcToObject(midCoverPoint.Location, m_manholeCoverMeasuredLoc, midCoverPoint.Location, true, true, Color.Red, false));
                }
                else
                {
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[3].Location, m_displayPoints[4].Location, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[4].Location, m_displayPoints[5].Location, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(m_displayPoints[5].Location, missingCorner, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(missingCorner, m_displayPoints[3].Location, Color.Red, false, 2));

                    IGCPoint midCoverPoint = new LocationPoint(new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y));
                    mapObjects.Add(CreateMapArcToObject(midCoverPoint.Location, m_manholeCoverMeasuredLoc, midCoverPoint.Location, true, true, Color.Red, false));
                }
            }
            else if (m_manholeCenterMeasuredLoc != null && m_manholeCoverMeasuredLoc != null
                && (m_manholeType == ManholeType.BoxConcentric || m_manholeType == ManholeType.BoxEccentric)
                && m_measurementType == MeasurementType.OuterEdgePoint
                && IsReadyToSave && FirstPoint != null && SecondPoint != null && ThirdPoint != null)
            {
                // Boxed manhole drawn from the three outer edge points; also updates box size and orientation.
                NLLocation rectangleCenter = NLMath.ComputeCenterOfRectangle(m_points[0].Location, m_points[1].Location, m_points[2].Location);
                NLLocation missingCorner = NLMath.FindMissingCornerOfRectangle(m_points[0].Location, m_points[1].Location, m_points[2].Location);

                // The cover circle starts and ends one cover radius toward lower x from the cover
                // location, as in the other branches.
                IGCPoint midCoverPoint = new LocationPoint(new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y));

                double distancePoint12 = m_points[0].Location.Inverse(m_points[1].Location);
                double distancePoint23 = m_points[1].Location.Inverse(m_points[2].Location);
                double distancePoint31 = m_points[2].Location.Inverse(m_points[0].Location);

                // Uses the same diagonal choice as the floor branch, applied to slots 0 to 2 and
                // drawn with solid lines. Here slots 0 and 1 are the diagonal ends, so the sides
                // are slot 0–2 and slot 1–2.
                if (distancePoint12 > distancePoint23 && distancePoint12 > distancePoint31)
                {
                    mapObjects.Add(CreateMapLineObject(m_points[0].Location, m_points[2].Location, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(m_points[2].Location, m_points[1].Location, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(m_points[1].Location, missingCorner, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(missingCorner, m_points[0].Location, Color.Red, true, 2));

                    mapObjects.Add(CreateMapArcToObject(midCoverPoint.Location, m_manholeCoverMeasuredLoc, midCoverPoint.Location, true, true, Color.Red, false));

                    // The orientation comes from side midpoints, not corners: one bearing from the
                    // rectangle centre to the middle of each side.
                    double[] bearings = new double[4];
                    NLLocation[] corners = new NLLocation[4];

                    corners[0] = NLMath.LinearInterpolate(m_points[0].Location, m_points[2].Location, 0.5);
                    bearings[0] = ComputeEccentricManholeOrientation(rectangleCenter, corners[0]);

                    corners[1] = NLMath.LinearInterpolate(m_points[2].Location, m_points[1].Location, 0.5);
                    bearings[1] = ComputeEccentricManholeOrientation(rectangleCenter, corners[1]);

                    corners[2] = NLMath.LinearInterpolate(m_points[1].Location, missingCorner, 0.5);
                    bearings[2] = ComputeEccentricManholeOrientation(rectangleCenter, corners[2]);

                    corners[3] = NLMath.LinearInterpolate(missingCorner, m_points[0].Location, 0.5);
                    bearings[3] = ComputeEccentricManholeOrientation(rectangleCenter, corners[3]);

                    // Keeps the side bearing closest to the current BoxOrientation by absolute
                    // difference, with index 0 holding the best so far. For example,
                    // BoxOrientation 10 and bearings 98, 188, 278 and 8 keep 8.
                    for (int index = 0; index < 3; ++index)
                    {
                        if (Math.Abs(BoxOrientation - bearings[index + 1]) < Math.Abs(BoxOrientation - bearings[0]))
                            bearings[0] = bearings[index + 1];
                    }

                    // Stores the chosen bearing, and the next call starts its comparison from it.
                    BoxOrientation = bearings[0];

                    // The two sides next to the diagonal become length and width, with the same
                    // one staying larger as before. If length was greater than width, the longer
                    // side becomes length; otherwise the longer side becomes width. For example,
                    // previous length 1.2 and width 0.8 with sides 1.5 and 0.9 give length 1.5 and
                    // width 0.9. With both still at zero, the longer side goes to width.
                    if (m_dMeasuredLength > m_dMeasuredWidth)
                    {
                        if (distancePoint31 > distancePoint23)
                        {
                            m_dMeasuredLength = distancePoint31;
                            m_dMeasuredWidth = distancePoint23;
                        }
                        else
                        {
                            m_dMeasuredLength = distancePoint23;
                            m_dMeasuredWidth = distancePoint31;
                        }
                    }
                    else
                    {
                        if (distancePoint31 > distancePoint23)
                        {
                            m_dMeasuredWidth = distancePoint31;
                            m_dMeasuredLength = distancePoint23;
                        }
                        else
                        {
                            m_dMeasuredWidth = distancePoint23;
                            m_dMeasuredLength = distancePoint31;
                        }
                    }
                }
                else if (distancePoint23 > distancePoint12 && distancePoint23 > distancePoint31)
                {
                    // Here slots 1 and 2 are the diagonal ends, so the sides are slot 0–1 and slot
                    // 2–0. The orientation and size rules are the same as in the first branch.
                    mapObjects.Add(CreateMapLineObject(m_points[0].Location, m_points[1].Location, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(m_points[1].Location, missingCorner, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(missingCorner, m_points[2].Location, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(m_points[2].Location, m_points[0].Location, Color.Red, true, 2));

                    mapObjects.Add(CreateMapArcToObject(midCoverPoint.Location, m_manholeCoverMeasuredLoc, midCoverPoint.Location, true, true, Color.Red, false));

                    double[] bearings = new double[4];
                    NLLocation[] corners = new NLLocation[4];

                    corners[0] = NLMath.LinearInterpolate(m_points[0].Location, m_points[1].Location, 0.5);
                    bearings[0] = ComputeEccentricManholeOrientation(rectangleCenter, corners[0]);

                    corners[1] = NLMath.LinearInterpolate(m_points[1].Location, missingCorner, 0.5);
                    bearings[1] = ComputeEccentricManholeOrientation(rectangleCenter, corners[1]);

                    corners[2] = NLMath.LinearInterpolate(missingCorner, m_points[2].Location, 0.5);
                    bearings[2] = ComputeEccentricManholeOrientation(rectangleCenter, corners[2]);

                    corners[3] = NLMath.LinearInterpolate(m_points[2].Location, m_points[0].Location, 0.5);
                    bearings[3] = ComputeEccentricManholeOrientation(rectangleCenter, corners[3]);

                    for (int index = 0; index < 3; ++index)
                    {
                        if (Math.Abs(BoxOrientation - bearings[index + 1]) < Math.Abs(BoxOrientation - bearings[0]))
                            bearings[0] = bearings[index + 1];
                    }

                    BoxOrientation = bearings[0];

                    if (m_dMeasuredLength > m_dMeasuredWidth)
                    {
                        if (distancePoint12 > distancePoint31)
                        {
                            m_dMeasuredLength = distancePoint12;
                            m_dMeasuredWidth = distancePoint31;
                        }
                        else
                        {
                            m_dMeasuredLength = distancePoint31;
                            m_dMeasuredWidth = distancePoint12;
                        }
                    }
                    else
                    {
                        if (distancePoint12 > distancePoint31)
                        {
                            m_dMeasuredWidth = distancePoint12;
                            m_dMeasuredLength = distancePoint31;
                        }
                        else
                        {
                            m_dMeasuredWidth = distancePoint31;
                            m_dMeasuredLength = distancePoint12;
                        }
                    }
                }
                else
                {
                    // Ties for the longest side land here, with slots 2 and 0 as the diagonal
                    // ends, so the sides are slot 0–1 and slot 1–2.
                    mapObjects.Add(CreateMapLineObject(m_points[0].Location, m_points[1].Location, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(m_points[1].Location, m_points[2].Location, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(m_points[2].Location, missingCorner, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(missingCorner, m_points[0].Location, Color.Red, true, 2));

                    mapObjects.Add(CreateMapArcToObject(midCoverPoint.Location, m_manholeCoverMeasuredLoc, midCoverPoint.Location, true, true, Color.Red, false));

                    double[] bearings = new double[4];
                    NLLocation[] corners = new NLLocation[4];

                    corners[0] = NLMath.LinearInterpolate(m_points[0].Location, m_points[1].Location, 0.5);
                    bearings[0] = ComputeEccentricManholeOrientation(rectangleCenter, corners[0]);

                    corners[1] = NLMath.LinearInterpolate(m_points[1].Location, m_points[2].Location, 0.5);
                    bearings[1] = ComputeEccentricManholeOrientation(rectangleCenter, corners[1]);

                    corners[2] = NLMath.LinearInterpolate(m_points[2].Location, missingCorner, 0.5);
                    bearings[2] = ComputeEccentricManholeOrientation(rectangleCenter, corners[2]);

                    corners[3] = NLMath.LinearInterpolate(missingCorner, m_points[0].Location, 0.5);
                    bearings[3] = ComputeEccentricManholeOrientation(rectangleCenter, corners[3]);

                    for (int index = 0; index < 3; ++index)
                    {
                        if (Math.Abs(BoxOrientation - bearings[index + 1]) < Math.Abs(BoxOrientation - bearings[0]))
                            bearings[0] = bearings[index + 1];
                    }

                    BoxOrientation = bearings[0];

                    if (m_dMeasuredLength > m_dMeasuredWidth)
                    {
                        if (distancePoint12 > distancePoint23)
                        {
                            m_dMeasuredLength = distancePoint12;
                            m_dMeasuredWidth = distancePoint23;
                        }
                        else
                        {
                            m_dMeasuredLength = distancePoint23;
                            m_dMeasuredWidth = distancePoint12;
                        }
                    }
                    else
                    {
                        if (distancePoint12 > distancePoint23)
                        {
                            m_dMeasuredWidth = distancePoint12;
                            m_dMeasuredLength = distancePoint23;
                        }
                        else
                        {
                            m_dMeasuredWidth = distancePoint23;
                            m_dMeasuredLength = distancePoint12;
                        }
                    }
                }
            }
            else if (m_manholeCenterMeasuredLoc != null && m_manholeCoverMeasuredLoc != null
                && (m_manholeType == ManholeType.BoxConcentric || m_manholeType == ManholeType.BoxEccentric))
            {
                // Boxed manhole drawn from the measured center, size and orientation.
                NLLocation cornerOut = new NLLocation(m_manholeCenterMeasuredLoc.x - BoxMeasuredWidth / 2.0, m_manholeCenterMeasuredLoc.y + BoxMeasuredLength / 2.0);
                // Corners start axis-aligned, with width along x and length along y. For example,
                // centre (10,20), width 2 and length 4 give (9,22), (11,22), (11,18) and (9,18),
                // which are then rotated about the centre by BoxOrientation.
                NLLocation cornerOut1 = new NLLocation(m_manholeCenterMeasuredLoc.x + BoxMeasuredWidth / 2.0, m_manholeCenterMeasuredLoc.y + BoxMeasuredLength / 2.0);
                NLLocation cornerOut2 = new NLLocation(m_manholeCenterMeasuredLoc.x + BoxMeasuredWidth / 2.0, m_manholeCenterMeasuredLoc.y - BoxMeasuredLength / 2.0);
                NLLocation cornerOut3 = new NLLocation(m_manholeCenterMeasuredLoc.x - BoxMeasuredWidth / 2.0, m_manholeCenterMeasuredLoc.y - BoxMeasuredLength / 2.0);

                NLLocation coverArcPoint = new NLLocation(m_manholeCoverMeasuredLoc.x - ManholeCoverMeasuredRadius, m_manholeCoverMeasuredLoc.y);

                // Each corner is rotated in place through the ref argument. The cover arc point is
                // not rotated.
                NLMath.RotatePointAroundPoint(m_manholeCenterMeasuredLoc, ref cornerOut, BoxOrientation);

                NLMath.RotatePointAroundPoint(m_manholeCenterMeasuredLoc, ref cornerOut1, BoxOrientation);

                NLMath.RotatePointAroundPoint(m_manholeCenterMeasuredLoc, ref cornerOut2, BoxOrientation);

                NLMath.RotatePointAroundPoint(m_manholeCenterMeasuredLoc, ref cornerOut3, BoxOrientation);

                // Cover mode marks the cover circle and draws the box dotted, outer-edge mode
                // draws the box solid, and floor mode draws both dotted and unmarked.
                if (m_measurementType == MeasurementType.CoverPoint)
                {
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut, cornerOut1, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut1, cornerOut2, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut2, cornerOut3, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut3, cornerOut, Color.Red, false, 2));

                    mapObjects.Add(CreateMapArcToObject(coverArcPoint, m_manholeCoverMeasuredLoc, coverArcPoint, true, false, Color.Red, true));
                }
                else if (m_measurementType == MeasurementType.OuterEdgePoint)
                {
                    mapObjects.Add(CreateMapLineObject(cornerOut, cornerOut1, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(cornerOut1, cornerOut2, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(cornerOut2, cornerOut3, Color.Red, true, 2));
                    mapObjects.Add(CreateMapLineObject(cornerOut3, cornerOut, Color.Red, true, 2));

                    mapObjects.Add(CreateMapArcToObject(coverArcPoint, m_manholeCoverMeasuredLoc, coverArcPoint, true, true, Color.Red, false));
                }
                else if (m_measurementType == MeasurementType.FloorPoint)
                {
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut, cornerOut1, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut1, cornerOut2, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut2, cornerOut3, Color.Red, false, 2));
                    mapObjects.Add(CreateMapDottedLineObject(cornerOut3, cornerOut, Color.Red, false, 2));

                    mapObjects.Add(CreateMapArcToObject(coverArcPoint, m_manholeCoverMeasuredLoc, coverArcPoint, true, true, Color.Red, false));
                }
            }

            // Slot markers are blue for slot 0, lime for slot 1 and coral for slot 2. Slot 0 is
            // drawn only while ShowPoint is true, and slots past 2 get no marker.
            if (m_points.Count > 0)
            {
                for (int i = 0; i < m_points.Count; i++)
                {
                    if (m_points[i] != null)
                    {
                        if (i == 0 && ShowPoint)
                        {
                            mapObjects.Add(CreateSelectedPlanMapPointObject(m_points[i], Color.Blue, UI));
                        }
                        else
                        if (i == 1)
                        {
                            mapObjects.Add(CreateSelectedPlanMapPointObject(m_points[i], Color.Lime, UI));
                        }
                        else
                        if (i == 2)
                        {
                            mapObjects.Add(CreateSelectedPlanMapPointObject(m_points[i], Color.Coral, UI));
                        }
                    }
                }
            }

            if (m_displayPoints.Count > 0)
            {
                // Display points use the three colours twice: indices 0 to 2 and 3 to 5 each go
                // blue, lime, coral. Null entries and indices past 5 are skipped.
                for (int i = 0; i < m_displayPoints.Count; i++)
                {
                    if (m_displayPoints[i] == null)
                        continue;

                    if (i == 0)
                    {
                        mapObjects.Add(CreateSelectedPlanMapPointObject(m_displayPoints[i], Color.Blue, UI));
                        continue;
                    }

                    if (i == 1)
                    {
                        mapObjects.Add(CreateSelectedPlanMapPointObject(m_displayPoints[i], Color.Lime, UI));
                        continue;
                    }

                    if (i == 2)
                    {
                        mapObjects.Add(CreateSelectedPlanMapPointObject(m_displayPoints[i], Color.Coral, UI));
                        continue;
                    }

                    if (i == 3)
                    {
                        mapObjects.Add(CreateSelectedPlanMapPointObject(m_displayPoints[i], Color.Blue, UI));
                        continue;
                    }

                    if (i == 4)
                    {
                        mapObjects.Add(CreateSelectedPlanMapPointObject(m_displayPoints[i], Color.Lime, UI));
                        continue;
                    }

                    if (i == 5)
                    {
                        mapObjects.Add(CreateSelectedPlanMapPointObject(m_displayPoints[i], Color.Coral, UI));
                    }
                }
            }

            return mapObjects;
        }

        /// <summary>
        /// Returns null rather than an empty sequence.
        /// </summary>
        public override IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            return null;
        }

        /// <summary>
        /// No report is built; null is returned.
        /// </summary>
        public override Report GenerateReport(NLLocation gpsLoc)
        {
            return null;
        }

    }
}
