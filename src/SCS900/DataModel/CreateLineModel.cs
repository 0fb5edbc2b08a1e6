/*
 * Collects an ordered list of picked points for a new breakline, boundary or feature line, checks
 * each addition, draws the draft line on the plan map, and finally writes it into the shape
 * database. AddNewPoint, Undo, Reset, CloseLine and UpdatePoints all edit the single m_Points
 * list. The state properties read only its count and its first and last entries. A line is closed
 * by appending its first point again, which IsLineClose and SaveLine both recognise. SaveLine then
 * either reuses the picked points or copies them into newly named job points before building the
 * polyline and its segments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using System.Linq;

namespace Brimeto.SCS900.DataModel
{
    public class CreateLineModel : BaseCogoModel
    {
        #region ** public Properties **
        /// <summary>
        /// Defaults to Breakline in the constructor; it decides which checks AddNewPoint runs, how
        /// many points IsReadyToSave needs and which data groups and sub types SaveLine writes.
        /// </summary>
        public CreateLineType LineType { get; set; }
        public string LineName { get; set; }
        /// <summary>
        /// Used for the crossing checks against existing polylines and for every write in SaveLine;
        /// AddNewPoint touches it only for non-feature lines and only once the list already holds a
        /// point.
        /// </summary>
        public IShapeObjectDB ShapeObjectDB { get; set; }
        /// <summary>
        /// SaveLine uses this only when it creates new points, and passes it through
        /// GetNextAvailablePointName before the first point is created, so it is the start of the
        /// name search.
        /// </summary>
        public string FirstLinePointName { get; set; }

        /// <summary>
        /// Returns the backing list itself rather than a snapshot, so later edits to the model show
        /// through.
        /// </summary>
        public IEnumerable<IGCPoint> Points
        {
            get { return m_Points; }
        }
        #endregion ** public Properties **

        #region ** public methods **
        /// <summary>
        /// Replaces every picked point while keeping the count; the new points get no duplicate or
        /// crossing checks, so the caller owns their validity. Example: a model holding three
        /// points accepts only a three-element list, and anything else throws ArgumentException.
        /// </summary>
        public void UpdatePoints(List<IGCPoint> newPoints)
        {
            if (newPoints == null)
            {
                throw new ArgumentNullException("newPoints");
            }

            if (newPoints.Count != m_Points.Count)
            {
                throw new ArgumentException("The points in colleciton are not mathed with the orignal ones");
            }

            this.m_Points.Clear();
            this.m_Points.AddRange(newPoints);
        }

        /// <summary>
        /// Fixed at construction; when true SaveLine copies the picked locations into new job
        /// points instead of linking the picked ones.
        /// </summary>
        private readonly Boolean m_bShouldAlwaysCreateLinePoints;
        public Boolean ShouldAlwaysCreateLinePoint
        {
            get
            {
                return m_bShouldAlwaysCreateLinePoints;
            }
        }

        public override bool IsIntialState
        {
            get
            {
                return m_Points.Count == 0;
            }
        }

        public override bool IsReadyToSave
        {
            get
            {
                // Example: a feature line with two points can be saved, while a breakline or
                // boundary with two points cannot until a third is added. A closed line counts its
                // repeated first point.
                return LineType == CreateLineType.FeatureLine ? m_Points.Count >= 2 : m_Points.Count >= 3;
            }
        }

        public bool IsReadyToClose
        {
            get
            {
                return m_Points.Count >= 3;
            }
        }

        #endregion

        #region ** private data **
        private readonly List<IGCPoint> m_Points = new List<IGCPoint>();
        #endregion *************

        #region ** Public Methods **

        public CreateLineModel(Boolean bShouldAlwaysCreateLinePoints)
        {
            m_bShouldAlwaysCreateLinePoints = bShouldAlwaysCreateLinePoints;
            m_Points = new List<IGCPoint>();
            LineType = CreateLineType.Breakline;
        }


        /// <summary>
        /// Appends a point after checking it and returns false, leaving the list unchanged, when it
        /// is refused. A refused duplicate leaves errorMsg null while a crossing sets a message, so
        /// callers can tell the cases apart. Feature lines skip both crossing checks.
        /// </summary>
        public override bool AddNewPoint(IGCPoint point, out Brimeto.Notelib.NLSmartString errorMsg)
        {
            errorMsg = null;

            // an existing point may only be added again when it is the first one
            for (Int32 i = 0; i < m_Points.Count; i++)
            {
                // Re-adding m_Points[0] is always allowed, which is how CloseLine closes the line;
                // any other repeat fails. The test uses ==, so two distinct objects at the same
                // location both pass.
                if (m_Points[i] == point && point != m_Points[0])
                {
                    return false;
                }
            }

            if (LineType != CreateLineType.FeatureLine)
            {
                // Runs before the database scan, so a segment that crosses both itself and another
                // line reports Err_LineCrossItself.
                if (IsLineCrossItself(point))
                {
                    errorMsg = SCS900Strings.Err_LineCrossItself;
                    return false;
                }

                if (IsLineCrossAnyOthers(point))
                {
                    errorMsg = SCS900Strings.Err_LineCrossAnotherLine;
                    return false;
                }
            }

            // All good
            m_Points.Add(point);
            return true;
        }

        public override void Reset()
        {
            m_Points.Clear();
        }

        /// <summary>
        /// Removes only the last entry; on a closed line this drops the repeated first point and
        /// reopens the line. An empty list is left as is.
        /// </summary>
        public override void Undo()
        {
            if (m_Points.Count <= 0)
            {
                return;
            }

            m_Points.RemoveAt(m_Points.Count - 1);

            return;
        }

        /// <summary>
        /// Emits markers and segments interleaved: each point's marker, then the segment from the
        /// previous point. Example: three points give marker0, marker1, line0-1, marker2, line1-2,
        /// five objects in all.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(Brimeto.SCS900.UI.IGCUIFactory UI)
        {
            List<IMapObject> mapObjects = new List<IMapObject>();
            for (int i = 0; i < m_Points.Count; i++)
            {
                mapObjects.Add(CreateSelectedPlanMapPointObject(m_Points[i], Color.Blue, UI));
                if (i > 0)
                {
                    mapObjects.Add(CreateMapLineObject(m_Points[i - 1].Location,
                                                        m_Points[i].Location,
                                                        Color.Blue, true, 2));
                }
            }

            return mapObjects;
        }

        /// <summary>
        /// Only outer and volume boundaries report that they must be closed; breaklines and feature
        /// lines never do.
        /// </summary>
        public bool ShouldLineBeClose()
        {
            return LineType == CreateLineType.OuterBoundary || LineType == CreateLineType.VolumeBoundary;
        }

        /// <summary>
        /// Closed means the last entry is the same object as the first; the three-point minimum
        /// keeps a list such as A, A from counting.
        /// </summary>
        public bool IsLineClose()
        {
            if (m_Points.Count < 3)
            {
                return false;
            }

            return m_Points[0] == m_Points[m_Points.Count - 1];
        }

        /// <summary>
        /// Re-adds the first point through AddNewPoint, so the closing segment gets the same
        /// crossing checks as any other. With fewer than three points it returns false with
        /// errorMsg null.
        /// </summary>
        public bool CloseLine(out NLSmartString errorMsg)
        {
            errorMsg = null;

            if (m_Points.Count < 3)
            {
                return false;
            }

            return AddNewPoint(m_Points[0], out errorMsg);
        }

        #endregion

        #region ** private methods **

        /// <summary>
        /// check if the giving point will crossed with points beside the last point
        /// </summary>
        private bool IsLineCrossItself(IGCPoint point)
        {
            // With two or fewer points every existing segment touches the new one's start, so none
            // is tested.
            if (m_Points.Count <= 2)
            {
                return false;
            }

            // get the last segment location
            NLLocation locBegin = m_Points[m_Points.Count - 1].Location;
            NLLocation locEnd = point.Location;
            NLLocation locBeginPrev;
            NLLocation locEndPrev;

            // Stops before the last existing segment, which shares locBegin with the new one.
            // Example: with points p0 to p3 and new point q, segment p3-q is tested against p0-p1
            // and p1-p2 only.
            for (Int32 i = 0; i < m_Points.Count - 2; i++)
            {
                locBeginPrev = m_Points[i].Location;
                locEndPrev = m_Points[i + 1].Location;

                if (NLMath.SegmentsCrossH(locBegin, locEnd, locBeginPrev, locEndPrev))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsLineCrossAnyOthers(IGCPoint point)
        {
            // The first point has no segment yet, so nothing can cross.
            if (m_Points.Count == 0)
            {
                return false;
            }

            NLLocation locBegin = m_Points[m_Points.Count - 1].Location;
            NLLocation locEnd = point.Location;

            // Every segment of every polyline returned by the database is tested against the new
            // segment, and the first crossing ends the scan.
            foreach (IGCReadonlyPolyline polyLine in this.ShapeObjectDB.GetPolylines(new NLExtents(), 11u))
            {
                for (Int32 i = 0; i < polyLine.SegmentCount; i++)
                {
                    IGCSegment seg = polyLine.GetSegment(i);

                    if (NLMath.SegmentsCrossH(locBegin, locEnd,
                         seg.Point1.Location, seg.Point2.Location))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the line into ShapeObjectDB: it may copy the points, then creates the polyline,
        /// stores its attributes, adds it to the database and appends one segment per consecutive
        /// pair. It reads pointsAdded[0], so an empty point list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SaveLine()
        {
            String strFirstPointName = FirstLinePointName;
            Int32 i = 0;

            Boolean bShouldCreateLinePoints = ShouldAlwaysCreateLinePoint;

            List<IGCPoint> pointsAdded;
            // When false, the else branch hands the model's own list to the segment loop, so a
            // closed line keeps its repeated first point and reconnects to the original start.
            if (bShouldCreateLinePoints)
            {
                // create duplicate points
                pointsAdded = new List<IGCPoint>();

                Int32 linePointsCount = this.m_Points.Count;
                Boolean bIsLineClosed = false;
                // A closed line repeats its first point at the end; that entry is left out of the
                // copy so the start is not created twice. Example: A, B, C, A gives
                // linePointsCount 3.
                if (linePointsCount >= 3 &&
                    this.m_Points[0] == this.m_Points[linePointsCount - 1])
                {
                    bIsLineClosed = true;
                    linePointsCount -= 1;
                }

                IGCPoint pointFirstNewCreated = null;
                // The name advances before the first point and again after each one, so each
                // created point gets its own name.
                strFirstPointName = this.ShapeObjectDB.GetNextAvailablePointName(strFirstPointName);
                for (i = 0; i < linePointsCount; i++)
                {
                    // create new point
                    IGCPoint gcPoint = this.ShapeObjectDB.CreateJobPoint(this.m_Points[i].Location, strFirstPointName);

                    if (i == 0)
                    {
                        pointFirstNewCreated = gcPoint;
                    }

                    IShapeAttributeMap attributeMap = this.ShapeObjectDB.CreateAttributeMap(gcPoint);
                    attributeMap[Brimeto.SCS900.Framework.Data.PointAttributes.Description] = this.LineName;
                    // Feature line points go into the feature point group, all other types into
                    // the normal cogo group.
                    attributeMap[Brimeto.SCS900.Framework.Data.PointAttributes.DataGroup] = this.LineType == CreateLineType.FeatureLine ?
                                                                         jobDataGroup.eProCogoFEaturePoint : jobDataGroup.eProCogoNormal;

                    // This default is replaced in every switch branch, including default.
                    jobPointSubType subType = jobPointSubType.eSTProParentage;
                    switch (this.LineType)
                    {
                        case CreateLineType.Breakline:
                            subType = jobPointSubType.eSTProBreaklineOrStringline;
                            break;

                        case CreateLineType.VolumeBoundary:
                            subType = jobPointSubType.eSTProVolumeBoundary;
                            break;

                        case CreateLineType.OuterBoundary:
                            subType = jobPointSubType.eSTProOuterBoundary;
                            break;

                        case CreateLineType.FeatureLine:
                            // Points of a closed feature line are stored as through points, open
                            // ones as feature line points.
                            if (bIsLineClosed)
                            {
                                subType = jobPointSubType.eSTProThroughPoint;
                                break;
                            }

                            subType = jobPointSubType.eSTProFeatureLinePoint;
                            break;

                        default:
                            subType = jobPointSubType.eSTProFeatureLinePoint;
                            break;
                    }

                    attributeMap[Brimeto.SCS900.Framework.Data.PointAttributes.RecordType] =
                                     new JOB_POINT_RECORD_TYPE(jobPointRecType.eLRT_ProstakeLayout,
                                                                     subType,
                                                                     jobPrecisionType.eLPT_ProstakeLayout_Normal);

                    this.ShapeObjectDB.SetAttributeValues(gcPoint, attributeMap);

                    strFirstPointName = this.ShapeObjectDB.GetNextAvailablePointName(strFirstPointName);

                    pointsAdded.Add(gcPoint);
                } // for
                // Appends the first new point again so the saved polyline closes on it. Example:
                // A, B, C, A becomes N1, N2, N3, N1.
                if (pointFirstNewCreated != null && bIsLineClosed)
                {
                    pointsAdded.Add(pointFirstNewCreated);
                }
            }
            else
            {
                // just pass the existing ones, and use them to create line
                pointsAdded = this.m_Points;
            }

            // create line
            IGCPolyline polyLine = this.ShapeObjectDB.CreateJobPolyline();
            
            IShapeAttributeMap lineMap = this.ShapeObjectDB.CreateAttributeMap(polyLine);
            lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.StartStation] = 0.0;
            // The polyline data group follows the line type; any other type falls back to the
            // feature line group, like FeatureLine.
            switch (LineType)
            {
                case CreateLineType.Breakline:
                    lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.DataGroup] = jobDataGroup.eProCogoBreakline;
                    break;
                    
                case CreateLineType.VolumeBoundary:
                    lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.DataGroup] = jobDataGroup.eProCogoVolumeLine;
                    break;

                case CreateLineType.OuterBoundary:
                    lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.DataGroup] = jobDataGroup.eProCogoOuterBoundaryLine;
                    break;

                case CreateLineType.FeatureLine:
                    lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.DataGroup] = jobDataGroup.eProCogoFEatureLine;
                    break;

                default:
                    lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.DataGroup] = jobDataGroup.eProCogoFEatureLine;
                    break;
            }

            lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.Description] = this.LineName;
            // Read from the point actually used, so with created points it carries the generated
            // name of the first new point.
            lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.FirstPointName] = pointsAdded[0][Brimeto.SCS900.Framework.Data.PointAttributes.Name];
            lineMap[Brimeto.SCS900.Framework.Data.PolylineAttributes.CreatedTime] = System.DateTime.Now;
            this.ShapeObjectDB.SetAttributeValues(polyLine, lineMap);
            // The segments are added below, after the polyline is already in the database.
            this.ShapeObjectDB.AddJobPolyline(polyLine);

            IGCPoint secondPoint;
            IGCPoint firstPoint = pointsAdded[0];
            Int32 m = 1;

            // Walks consecutive pairs, giving Count - 1 segments, so a single point yields a
            // polyline with no segments. Example: N1, N2, N3, N1 gives N1-N2, N2-N3 and N3-N1.
            while (m < pointsAdded.Count)
            {
                secondPoint = pointsAdded[m];
                polyLine.AddSegment(this.ShapeObjectDB.CreateLineSegment(polyLine, firstPoint, secondPoint, true));
                firstPoint = secondPoint;

                m++;
            }
        }

        public override Report GenerateReport()
        {
            return null;
        }


        #endregion
    }
}
