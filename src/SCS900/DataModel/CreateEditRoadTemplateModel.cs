/*
 * Keeps a working copy of a road cross-section template for editing while also holding the road's
 * current cross-section and template name, so the key-in editor can be given back the original
 * values. The constructor builds the CustomTemplateXSection working copy and an
 * XSectionTemplateObjModel over it; that object's FeaturePoint is the selected node, and every
 * node edit acts on it. Insert, delete, side-copy and undo change only the working copy and then
 * raise OnNewSelectedNode with the location to select next. SaveTemplate writes the working copy
 * through the key-in editor to the road file. ImportTemplateXSection and ExportTemplate finish by
 * handing the original section back to the editor.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public class CreateEditRoadTemplateModel : BaseCogoModel
    {
        #region Members
        private IGCPanelMapControl m_panelMapControl;
        /// <summary>
        /// Display and selection model over the working copy; its FeaturePoint.Location is the
        /// selected node that insert, delete and the tie-slope methods act on.
        /// </summary>
        private XSectionTemplateObjModel m_EditedXSectionObj;
        private RoadSelectionModel m_currentRoadSelectionModel;
        /// <summary>
        /// Working copy that all edits go to; IsModified on it drives IsIntialState and
        /// IsReadyToSave.
        /// </summary>
        private CustomTemplateXSection m_currentTemplateXSection;
        /// <summary>
        /// Cross-section the road selection held at construction, kept so
        /// ExportModifiedSectionToCogo can put it back into the editor; if it is null, that method
        /// deletes the template instead.
        /// </summary>
        private IGCXSection m_OriginalTemplateXSection;
        
        /// <summary>
        /// Name paired with m_OriginalTemplateXSection, while m_CurrentTemplateName follows the
        /// latest import, export or save name.
        /// </summary>
        private string m_OriginalTemplateName;
        private string m_CurrentTemplateName;
        private IKeyInRoadTemplateEditor m_keyInRoadTemplateEditor;
        
        public delegate void OnNewSelectedNodeLocHandler(NLLocation selectedLoc);
        /// <summary>
        /// Raised after each node edit with the location the view should select; nothing is raised
        /// when there are no subscribers.
        /// </summary>
        public event OnNewSelectedNodeLocHandler OnNewSelectedNode;
        #endregion

        #region Properties

        public override bool IsIntialState
        {
            get { return !m_currentTemplateXSection.IsModified(); }
        }

        public override bool IsReadyToSave
        {
            // At least two nodes are required, for example the centerline node plus one side node,
            // so an edited section with only the centerline cannot be saved.
            get { return m_currentTemplateXSection.IsModified() && m_currentTemplateXSection.GetNodeCount() > 1; }
        }

        public IGCXSection GetXSection()
        {
            return m_currentTemplateXSection;
        }

        public NLLocation InitialSelectedLoc
        {
            get
            {
                return m_currentTemplateXSection.InitialSelectedLoc;
            }
        }
        public string CurrentTemplateName
        {
            get
            {
                return this.m_CurrentTemplateName;
            }
        }
        #endregion

        #region Overrides of BaseCogoModel

        public CreateEditRoadTemplateModel(RoadSelectionModel roadSelectionModel, IGCPanelMapControl currentMapControl, IKeyInRoadTemplateEditor templateEditor)
        {
            this.m_currentRoadSelectionModel = roadSelectionModel;
            this.m_CurrentTemplateName = roadSelectionModel.TemplateName;
            m_currentTemplateXSection = new CustomTemplateXSection(m_currentRoadSelectionModel.GetXSection(), m_CurrentTemplateName); 
            this.m_EditedXSectionObj = new XSectionTemplateObjModel(m_currentTemplateXSection);
            m_OriginalTemplateXSection = m_currentRoadSelectionModel.GetXSection();
            this.m_OriginalTemplateName = m_CurrentTemplateName;

            // Starts the selection at the template's initial node, so IsCenterLineNodeSelected and
            // the tie-slope methods have a FeaturePoint before any tap.
            this.m_EditedXSectionObj.FeaturePoint = new LocationPoint(this.m_currentTemplateXSection.InitialSelectedLoc);
            this.m_panelMapControl = currentMapControl;
            this.m_keyInRoadTemplateEditor = templateEditor;
        }

        public override void Reset()
        {
        }

        public override void Undo()
        {
            NLLocation oldSelectedLoc = null;
            // Listeners are told only when the working copy reports that an undo step was applied;
            // an empty undo history leaves the selection as it is.
            if (m_currentTemplateXSection.Undo(out oldSelectedLoc))
            {
                if (OnNewSelectedNode != null)
                {
                    OnNewSelectedNode(oldSelectedLoc);
                }
            }
        }

        public bool IsTemplateModified()
        {
            return m_currentTemplateXSection.IsModified();
        }

        public void ImportTemplateXSection(string sTemplateName)
        {
            IGCXSection xsection;
            NLLocation lineLoc;

            this.m_CurrentTemplateName = sTemplateName;

            // The cache is cleared before ReloadRoad so that GetXSection on the next lines does
            // not return cached cross-section data.
            SCS900ShapeObjectDB.Instance.GetRoadDoc().ResetCrossSectionCache();
            m_currentRoadSelectionModel.ReloadRoad();

            xsection = m_currentRoadSelectionModel.GetXSection();

            // Replaces the working copy's content with the reloaded section under the new name and
            // returns, through lineLoc, the node to select.
            m_currentTemplateXSection.ImportTemplateXSection(xsection, out lineLoc, sTemplateName);

            // Hands the original section and name back to the editor, then clears the cache again
            // because the editor's content has just changed.
            ExportModifiedSectionToCogo();
            SCS900ShapeObjectDB.Instance.GetRoadDoc().ResetCrossSectionCache();

            if (OnNewSelectedNode != null)
            {
                OnNewSelectedNode(lineLoc);
            }
        }
        
        /// <summary>
        /// Pushes the template named m_CurrentTemplateName along the road at the alignment's start
        /// station. Nothing happens unless the alignment is a ProRoadingAlignment that is open.
        /// </summary>
        private void CallLineAndXSecUpdate()
        {
            ProRoadingAlignment proRoadingAlignment = m_currentRoadSelectionModel.Alignment as ProRoadingAlignment;
            if (proRoadingAlignment == null)
                return;

            if (!proRoadingAlignment.IsOpen)
                return;

            this.m_keyInRoadTemplateEditor.ExportTemplate(m_CurrentTemplateName, proRoadingAlignment.StartStationPoint.Station);
        }

        /// <summary>
        /// Order matters: the working copy is added to the editor, exported along the alignment,
        /// and then the original section is restored in the editor.
        /// </summary>
        public void ExportTemplate(string sTemplateName)
        {
            this.m_CurrentTemplateName = sTemplateName;
            m_keyInRoadTemplateEditor.AddXSection(m_currentTemplateXSection);
            this.CallLineAndXSecUpdate();
            ExportModifiedSectionToCogo();
        }
        #endregion

        /// <summary>
        /// Returns true only when both AddXSection and SaveRoadFile succeed. The later steps still
        /// run if AddXSection fails, and the result of the export step does not affect the return
        /// value.
        /// </summary>
        public bool SaveTemplate(string sTemplateName, bool bShouldExportTemplate)
        {
            this.m_CurrentTemplateName = sTemplateName;
            bool templateAdded = m_keyInRoadTemplateEditor.AddXSection(m_currentTemplateXSection);
            this.m_keyInRoadTemplateEditor.UpdateTemplateName(m_CurrentTemplateName);
            m_keyInRoadTemplateEditor.UpdateXLinesAtStation();
            bool roadSaved = SCS900ShapeObjectDB.Instance.GetRoadDoc().SaveRoadFile();

            // The cross-section cache is cleared after the file is saved, so later reads use the
            // saved data.
            SCS900ShapeObjectDB.Instance.GetRoadDoc().ResetCrossSectionCache();
            if (bShouldExportTemplate)
            {
                CallLineAndXSecUpdate();
            }
            return templateAdded && roadSaved;
        }

        public NLExtents GetExtents()
        {
            return m_currentTemplateXSection.GetFullXSectionExtents();
        }

        public bool IsCenterLineNodeSelected()
        {
            // True when the selected node's location equals the centerline node's location as
            // judged by IsEqual.
            return m_currentTemplateXSection.GetCenterLineLocation().IsEqual(m_EditedXSectionObj.FeaturePoint.Location);
        }

        #region Template Node Actions
        /// <summary>
        /// In this model a tap selects a node rather than adding one. It always returns true and
        /// leaves errorMsg null.
        /// </summary>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;
            if (m_currentTemplateXSection.IsCenterLineNodeOnly())
            {
                // With only the centerline node present there is nothing else to pick, so the
                // centerline is selected wherever the tap was.
                m_EditedXSectionObj.FeaturePoint = new LocationPoint(m_currentTemplateXSection.GetCenterLineLocation()); //If no other nodes available, then select the center line node.
            }
            else
            {
                // The pick radius is 25 device units on the Magnet platform and 20 on other
                // platforms. DeviceDistanceToView converts the radius to view distance before the
                // nearest point is chosen.
                if (String.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, AppInternalName.Magnet) == 0)
                {
                    m_EditedXSectionObj.SelectObjectOnNewMousePosition(point.Location, SelectionRoadObjType.Point, m_panelMapControl.DeviceDistanceToView(25));
                }
                else
                {
                    m_EditedXSectionObj.SelectObjectOnNewMousePosition(point.Location, SelectionRoadObjType.Point, m_panelMapControl.DeviceDistanceToView(20));
                }
            }
            
            return true;
        }

        /// <summary>
        /// Inserts a node at the given horizontal and vertical offsets from the selected node, on
        /// the side chosen by bAddToCenterLineRightSide. If the working copy rejects the insert, it
        /// returns false and raises no event.
        /// </summary>
        public bool InsertNodeToSelectedNode(double dHorzOffset, double dVertOffset, string nodeName, bool bAddToCenterLineRightSide )
        {
            NLLocation selectedLoc;
            if (!m_currentTemplateXSection.InsertNode(m_EditedXSectionObj.FeaturePoint.Location, dHorzOffset, dVertOffset, nodeName, bAddToCenterLineRightSide, out selectedLoc))
                return false;

            if (OnNewSelectedNode != null)
            {
                OnNewSelectedNode(selectedLoc);
            }
            return true;
        }

        /// <summary>
        /// Deletes the selected node. On failure it returns false and leaves the selection as it
        /// is; on success the working copy supplies the next node to select.
        /// </summary>
        public bool DeleteSelectedNode()
        {
            NLLocation selectedLoc;
            if (!m_currentTemplateXSection.DeleteNode(m_EditedXSectionObj.FeaturePoint.Location, out selectedLoc))
                return false;

            if (OnNewSelectedNode != null)
            {
                OnNewSelectedNode(selectedLoc);
            }
            return true;
        }

        /// <summary>
        /// The working copy returns no success flag here, so listeners are always notified with
        /// whatever location it reports.
        /// </summary>
        public void CopyLeftSideToRightSide()
        {
            NLLocation selectedLoc;
            m_currentTemplateXSection.CopyLeftSideToRightSide(out selectedLoc);
            if (OnNewSelectedNode != null)
            {
                OnNewSelectedNode(selectedLoc);
            }
        }

        public void CopyRightSideToLeftSide()
        {
            NLLocation selectedLoc;
            m_currentTemplateXSection.CopyRightSideToLeftSide(out selectedLoc);
            if (OnNewSelectedNode != null)
            {
                OnNewSelectedNode(selectedLoc);
            }
        }


        #endregion

        #region Template Map Objects
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            return null;
        }

        public override IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory UI)
        {
            return m_EditedXSectionObj.GetXSectionTemplateMapObjects(UI);
        }
        #endregion

        /// <summary>
        /// This method determines if the selected point is a right side node or the main centerline node (which is treated as a pseudo-right-side-terminal-node).
        /// </summary>
        private bool IsRightSideNodeSelected()
        {
            bool isRightSideNode;
            // The centerline node counts as a right-side node, so its tie slopes are read and
            // written on the right side.
            if (IsCenterLineNodeSelected())
            {
                isRightSideNode = true;
            }
            else
            {
                NLLocation selectedNodeLoc;
                // Both points are mapped onto the cross-section plane, so their x values are
                // offsets across the section that can be compared directly.
                m_currentTemplateXSection.XSectionPlane.MapPointOntoXSection(m_EditedXSectionObj.FeaturePoint.Location, out selectedNodeLoc);
                NLLocation centerLineLoc;
                m_currentTemplateXSection.XSectionPlane.MapPointOntoXSection(m_currentTemplateXSection.GetCenterLineLocation(), out centerLineLoc);
                // For example, a selected x of 3.5 against a centerline x of 0 gives the right
                // side. An x equal to the centerline's, or smaller, gives the left side.
                isRightSideNode = selectedNodeLoc.x > centerLineLoc.x;
            }

            return isRightSideNode;
        }

        /// <summary>
        /// This method updates the slopes (displayed to the user) of the selected node.  Note that each node has two tie-slopes: 
        /// one for the left side of the node and one for the right slide of the node.
        /// </summary>
        public bool SetCurrentTieSlopes(double dCutSlope, double dFillSlope)
        {
            bool isCurrentNodeRightSide = IsRightSideNodeSelected();
            double dCurrentCutSlope;
            double dCurrentFillSlope;
            m_currentTemplateXSection.GetCutFillSlopes(isCurrentNodeRightSide, out dCurrentCutSlope, out dCurrentFillSlope);
            // If both values are within the NLMath.IsSameDistance tolerance of the current ones,
            // nothing is written to the working copy. Either way the method returns true.
            if (NLMath.IsSameDistance(dCurrentCutSlope, dCutSlope) && NLMath.IsSameDistance(dCurrentFillSlope, dFillSlope))
                return true;

            m_currentTemplateXSection.SetCutFillSlopes(isCurrentNodeRightSide, dCutSlope, dFillSlope);
            return true;
        }

        public bool GetCurrentTieSlopes(out double dCutSlope, out double dFillSlope)
        {
            dCutSlope = Double.MinValue;
            dFillSlope = Double.MinValue;
            // The side is taken from the current selection at call time, so after changing the
            // selection the returned slopes are those of the other side.
            bool isCurrentNodeRightSide = IsRightSideNodeSelected();
            m_currentTemplateXSection.GetCutFillSlopes(isCurrentNodeRightSide, out dCutSlope, out dFillSlope);
            return true;
        }

        /// <summary>
        /// Puts the original section and name back into the editor, or deletes the editor's
        /// template when there was no original section.
        /// </summary>
        private void ExportModifiedSectionToCogo()
        {
            if (m_OriginalTemplateXSection == null)
            {
                this.m_keyInRoadTemplateEditor.DeleteTemplate();
                return;
            }

            this.m_keyInRoadTemplateEditor.AddXSection(m_OriginalTemplateXSection);
            this.m_keyInRoadTemplateEditor.UpdateTemplateName(m_OriginalTemplateName);
        }

        /// <summary>
        /// Moves the selection only within m_EditedXSectionObj; OnNewSelectedNode is not raised
        /// here.
        /// </summary>
        public void SelectPreviousNode()
        {
            m_EditedXSectionObj.SelectPreviousObject(SelectionRoadObjType.Point);
        }

        public void SelectNextNode()
        {
            m_EditedXSectionObj.SelectNextObject(SelectionRoadObjType.Point);
        }

        public override Report GenerateReport()
        {
            return new Report();
        }

        public bool IsEmptyXSection()
        {
            return m_currentTemplateXSection.IsEmptyXSection();
        }

        public bool IsCenterLineNodeOnly()
        {
            return m_currentTemplateXSection.IsCenterLineNodeOnly();
        }
    }
}
