using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// The data model for point line deletion.
    /// </summary>
    public class DeletePointLineModel : BaseCogoModel
    {
        #region Private Fields

        /// <summary>
        /// Picked points and lines in selection order; Undo takes the last entry, so the order must
        /// be kept. A second pick of the same item removes it rather than adding a duplicate.
        /// </summary>
        private readonly List<IGCShapeObject> m_deletedPtLines;
        /// <summary>
        /// Maps each picked line to the user's answer on whether its points go too; with no prompt
        /// handler attached when it was picked, the answer is no.
        /// </summary>
        private readonly Dictionary<IGCPolyline, bool> m_deleteTaggedPointsTracker;

        #endregion Private Fields

        #region Public Delegates

        /// <summary>
        /// A Warning Message Handler delegate.
        /// </summary>
        public delegate bool WarningMsgHandler(NLSmartString message);

        #endregion Public Delegates

        #region Public Events

        /// <summary>
        /// The handler called to confirm the deletion of a point that lies on a line.
        /// </summary>
        [SuppressMessage("Microsoft.MultiThreading", "CA1304", Justification = "Design intent - localizable messages")]
        public event WarningMsgHandler OnPointOnLineSelected;

        /// <summary>
        /// The handler called to ask the user whether the points of a line being deleted
        /// need to be deleted as well.
        /// </summary>
        public event WarningMsgHandler OnLineAllPointsDeletionPrompt;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance is intial state.
        /// </summary>
        /// <value><c>true</c> if this instance is intial state; otherwise, <c>false</c>.
        /// </value>
        public override bool IsIntialState => m_deletedPtLines.Count == 0;

        /// <summary>
        /// Gets a value indicating whether this instance is ready to save.
        /// </summary>
        /// <value><c>true</c> if this instance is ready to save; otherwise, <c>false</c>.
        /// </value>
        public override bool IsReadyToSave => m_deletedPtLines.Count > 0;

        /// <summary>
        /// Gets or sets the shape object database.
        /// </summary>
        /// <value>The shape obj database.</value>
        public IShapeObjectDB ShapeObjectDB
        {
            get;
            set;
        }

        /// <summary>
        /// The selected cogo object type that should not be include in the deletions.
        /// </summary>
        public CogoSettingsArgs.SelectedObjType UndeletableSelectedObjType
        {
            get;
            set;
        }

        /// <summary>
        /// The selected cogo object that should not be include in the deletions.
        /// </summary>
        public object UndeletableSelectedObj
        {
            get;
            set;
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeletePointLineModel()
        {
            m_deletedPtLines = new List<IGCShapeObject>();
            m_deleteTaggedPointsTracker = new Dictionary<IGCPolyline, bool>();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Adds the new point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="errorMsg">The error MSG.</param>
        /// <returns></returns>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            NLSmartString msg = null;

            // Test if its already deleted
            if (m_deletedPtLines.Contains(point))
            {
                m_deletedPtLines.Remove(point);
                errorMsg = msg;
                return true;
            }

            // A point that is the current stake point is refused, matched by reference or by equal
            // name.
            if (UndeletableSelectedObjType == CogoSettingsArgs.SelectedObjType.Point && UndeletableSelectedObj is IGCPoint nextStakePoint)
            {
                if (point == nextStakePoint ||
                    point.Name.Equals(nextStakePoint.Name))
                {
                    errorMsg = SCS900Strings.Warning_DeleteCurrentStakedPoint;
                    return false;
                }
            }
            else if (UndeletableSelectedObjType == CogoSettingsArgs.SelectedObjType.Line)
            {
                if (UndeletableSelectedObj is IGCPolyline measuredLine)
                {
                    // Any point that is a vertex of the line being measured is refused.
                    for (int index = 0; index < measuredLine.PointCount; index++)
                    {
                        if (point == measuredLine.GetPoint(index))
                        {
                            errorMsg = SCS900Strings.Warning_DeletePointOnMeasuredLine;
                            return false;
                        }
                    }
                }
            }
            else if (UndeletableSelectedObjType == CogoSettingsArgs.SelectedObjType.StakeLine)
            {
                if (UndeletableSelectedObj is IGCPolyline nextStakePolyline)
                {
                    for (int index = 0; index < nextStakePolyline.PointCount; index++)
                    {
                        if (point == nextStakePolyline.GetPoint(index))
                        {
                            errorMsg = SCS900Strings.Warning_DeletePntOnCurrentStakeLine;
                            return false;
                        }
                    }
                }
            }

            IGCPolyline nextPolyline = null;
            // A point lying on a line needs confirmation; with no handler attached it is accepted
            // without asking.
            if (ShapeObjectDB.IsPointOnLine(point, out nextPolyline))
            {
                if (OnPointOnLineSelected != null && !OnPointOnLineSelected(SCS900Strings.Warning_DeletePointOnLineFormat(
                    NLSmartString.FromFixedText(point.Name))))
                {
                    errorMsg = msg;
                    return false;
                }
            }

            m_deletedPtLines.Add(point);
            errorMsg = msg;
            return true;
        }

        /// <summary>
        /// Adds the new line.
        /// </summary>
        /// <param name="polyline">The polyline.</param>
        /// <param name="errorMsg">The error MSG.</param>
        /// <returns><c>true</c> if deletion is allowed; otherwise, <c>false</c>.</returns>
        public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            NLSmartString msg = null;

            // Test if its already deleted
            if (m_deletedPtLines.Contains(polyline))
            {
                m_deletedPtLines.Remove(polyline);
                errorMsg = msg;
                return true;
            }

            if (UndeletableSelectedObjType == CogoSettingsArgs.SelectedObjType.Line)
            {
                if (UndeletableSelectedObj is IGCPolyline line)
                {
                    if (polyline == line)
                    {
                        errorMsg = SCS900Strings.Warning_DeleteCurrentlyMeasuredLine;
                        return false;
                    }
                }
            }
            else if (UndeletableSelectedObjType == CogoSettingsArgs.SelectedObjType.StakeLine && UndeletableSelectedObj is IGCPolyline nextStakePolyline && polyline == nextStakePolyline)
            {
                errorMsg = SCS900Strings.Warning_DeleteCurrentStakeLine;
                return false;
            }

            // The answer is stored per line and decides in PerformDeletion whether the line's
            // points are removed with it.
            this.m_deleteTaggedPointsTracker[polyline] = OnLineAllPointsDeletionPrompt != null &&
                this.OnLineAllPointsDeletionPrompt(SCS900Strings.Warning_DeleteAllPointsOnLine);

            m_deletedPtLines.Add(polyline);
            errorMsg = msg;
            return true;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public override void Reset()
        {
            m_deletedPtLines.Clear();
            m_deleteTaggedPointsTracker.Clear();
        }

        /// <summary>
        /// Undoes the last selection.
        /// </summary>
        public override void Undo()
        {
            if (m_deletedPtLines.Count == 0)
            {
                return;
            }

            // Only the most recent pick is undone, together with any stored answer for it, so the
            // tracker never holds a line that is no longer picked.
            IGCShapeObject removedObj = m_deletedPtLines[m_deletedPtLines.Count - 1];
            if (removedObj is IGCPolyline polyline)
            {
                m_deleteTaggedPointsTracker.Remove(polyline);
            }

            m_deletedPtLines.RemoveAt(m_deletedPtLines.Count - 1);
        }

        /// <summary>
        /// Checks if contains point.
        /// </summary>
        /// <returns><c>true</c> if point is included in the list of deleted point;
        /// otherwise, <c>false</c>.</returns>
        public bool ContainsPoint()
        {
            foreach (IGCShapeObject item in m_deletedPtLines)
            {
                if (item is IGCPoint)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if contains line.
        /// </summary>
        /// <returns><c>true</c> if line is included in the list of deleted point; otherwise,
        /// <c>false</c>.</returns>
        public bool ContainsLine()
        {
            foreach (IGCShapeObject item in m_deletedPtLines)
            {
                if (item is IGCPolyline)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the plan map objects.
        /// </summary>
        /// <value>The plan map objects.</value>
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> mapObjectList = new List<IMapObject>();
            foreach (IGCShapeObject shapeObject in m_deletedPtLines)
            {
                if (shapeObject is IGCPoint point)
                {
                    mapObjectList.Add(CreateSelectedPlanMapPointObject(point, System.Drawing.Color.Blue, UI));
                }
                else if (shapeObject is IGCPolyline polyline)
                {
                    List<NLLocation> locList = new List<NLLocation>();
                    for (int index = 0; index < polyline.PointCount; index++)
                    {
                        locList.Add(polyline.GetPoint(index).Location);
                    }

                    mapObjectList.Add(CreateMapPolylineObject(locList, System.Drawing.Color.Blue, true));
                }
            }

            return mapObjectList;
        }

        /// <summary>
        /// Performs the deletion of lines/points as per requested.
        /// </summary>
        public void PerformDeletion()
        {
            // Sorts picks into free points, points to detach from a surviving line, and whole
            // lines, so each goes to the right database call.
            List<IGCPoint> pointDeletionList = new List<IGCPoint>();
            List<IGCPoint> linePointDeletionList = new List<IGCPoint>();
            List<IGCPolyline> lineDeletionList = new List<IGCPolyline>();
            // Lines are collected first so the point pass can tell whether a point's line is also
            // being deleted.
            foreach (IGCShapeObject item in m_deletedPtLines)
            {
                IGCPolyline polyline = item as IGCPolyline;
                if (polyline != null)
                {
                    lineDeletionList.Add(polyline);
                }
            }

            foreach (IGCShapeObject item in m_deletedPtLines)
            {
                IGCPoint point = item as IGCPoint;
                if (point != null)
                {
                    // Check to see if its part of a line
                    IGCPolyline polyline = null;
                    // Only the one line returned here is checked, so a point on a deleted line is
                    // judged by that line alone.
                    if (ShapeObjectDB.IsPointOnLine(point, out polyline))
                    {
                        // Check if polyline is included in the list being deleted.
                        if (!lineDeletionList.Contains(polyline))
                        {
                            // Just remove the point from the line.
                            linePointDeletionList.Add(point);
                        }
                        else if (this.m_deleteTaggedPointsTracker.ContainsKey(polyline))
                        {
                            bool deletionflag = this.m_deleteTaggedPointsTracker[polyline];
                            if (!deletionflag)
                            {
                                // Just remove the point from the line.
                                linePointDeletionList.Add(point);
                            }
                        }
                    }
                    else
                    {
                        pointDeletionList.Add(point);
                    }
                }
            }

            // Must delete polyline first then the corresponding points
            foreach (IGCPolyline polyline in lineDeletionList)
            {
                // Every picked line has its answer stored, so the indexer finds it.
                ShapeObjectDB.DeletePolyline(polyline, m_deleteTaggedPointsTracker[polyline], null);
            }

            // Delete all the points to be deleted
            ShapeObjectDB.DeletePoints(pointDeletionList);

            // Points on lines that are not deleted are only detached from their line, after all
            // line and point deletions.
            foreach (IGCPoint point in linePointDeletionList)
            {
                ShapeObjectDB.DeleteLinePoint(point);
            }
        }

        /// <summary>
        /// Generates the report.
        /// </summary>
        /// <returns></returns>
        public override Report GenerateReport() => null;

        #endregion Public Methods
    }
}
