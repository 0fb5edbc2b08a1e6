/*
 * Models a road catch-point stakeout in which a feature point on a cross-section carries a custom
 * tie slope, built from keyed-in or original cut and fill sides and optionally shifted by an
 * offset. Setting the feature point, the offset or the cut/fill tie choices rebuilds the working
 * slope through UpdateWorkingSlope. That method looks up the original slope at the hinge and
 * merges it into a single-node or cut/fill slope. Rebuilding clears the custom tie, so
 * SetCustomTieSlope must be called again afterwards, as CreateRoadObjects does when carrying the
 * tie to a new cross-section. GetSlopes lazily splices the custom tie into the slope list, and
 * CreateXSecObjects draws the slopes, node and offset line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;
using System.Drawing;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Catch-point model whose working slope is rebuilt at the feature point's hinge whenever the
    /// point, offset or tie choices change.
    /// </summary>
    public class RoadStakeCatchPointCustomTieObjModel : RoadStakeCatchPointObjModel
    {
        /// <summary>
        /// Tie that GetSlopes splices into the slope list; null means only the original slopes are
        /// listed.
        /// </summary>
        protected IXSectionSlope m_CustomTieSlope;
        /// <summary>
        /// Original cross-section slope that the custom tie replaced; set only while GetSlopes
        /// walks the cross-section's own slopes, and reset by SetCustomTieSlope.
        /// </summary>
        protected IXSectionSlope m_SlopeBeingOverwridden; 

        //New offset
        private RoadStakeOffsetObject mOffset;
        /// <summary>
        /// Backing field for FeaturePoint; write it through SetFeaturePoint so the working slope is
        /// rebuilt.
        /// </summary>
        private IGCPoint mOffsetControlPt;
        /// <summary>
        /// Per-side choice of how UpdateWorkingSlope builds the cut side: keyed in from the working
        /// slope or taken from the original slope at the hinge.
        /// </summary>
        private TieSelectionType mCutTie;
        private TieSelectionType mFillTie;
        /// <summary>
        /// Whether CreateXSecObjects draws the blue node marker at the hinge.
        /// </summary>
        private bool mbSelectNode;

        /// <summary>
        /// FeaturePoint is still null here, so the UpdateWorkingSlope call returns at its guard and
        /// the slope is stored unchanged.
        /// </summary>
        public RoadStakeCatchPointCustomTieObjModel(IXSectionSlope slope, IGCXSection xsection)
            : base(xsection)
        {
            m_WorkingSlope = slope;
            m_CustomTieSlope = null;
            mOffset = null;
            mCutTie = TieSelectionType.UseOriginalTie;
            mFillTie = TieSelectionType.UseOriginalTie;
            m_SlopeBeingOverwridden = null;
            UpdateWorkingSlope();
            mbSelectNode = true;
        }

        /// <summary>
        /// Leaves the working slope and tie choices at their defaults and skips UpdateWorkingSlope
        /// entirely.
        /// </summary>
        public RoadStakeCatchPointCustomTieObjModel(IGCXSection xsection)
            : base(xsection)
        {
            m_CustomTieSlope = null;
            mOffset = null;
            mCutTie = TieSelectionType.UseOriginalTie;
            mFillTie = TieSelectionType.UseOriginalTie;
            m_SlopeBeingOverwridden = null;
            mbSelectNode = true;
        }

        /// <summary>
        /// Used by CreateRoadModel to clone the tie settings onto a new cross-section; the feature
        /// point is set later by CreateRoadObjects.
        /// </summary>
        public RoadStakeCatchPointCustomTieObjModel(IXSectionSlope slope, IGCXSection xsection,
            TieSelectionType cutSlopeType, TieSelectionType fillSlopeType, bool bSelectNode)
            : base(xsection)
        {
            m_WorkingSlope = slope;
            m_CustomTieSlope = null;
            mOffset = null;
            mCutTie = cutSlopeType;
            mFillTie = fillSlopeType;
            m_SlopeBeingOverwridden = null;
            UpdateWorkingSlope();
            mbSelectNode = bSelectNode;
        }

        public IXSectionSlope CustomTieSlope
        {
            get { return m_CustomTieSlope; }
        }

        public IXSectionSlope SlopeBeingOverrideen
        {
            get { return m_SlopeBeingOverwridden; }
        }

        public RoadStakeOffsetObject DefinedOffset
        {
            get { return mOffset; }
        }

        public TieSelectionType CutSlopeType
        {
            get { return mCutTie; }
        }

        public TieSelectionType FillSlopeType
        {
            get { return mFillTie; }
        }

        public bool SelectNode
        {
            get { return mbSelectNode; }
            set { mbSelectNode = value; }
        }

        public IGCPoint FeaturePoint
        {
            get { return mOffsetControlPt; }
            // Routes through the virtual SetFeaturePoint so every assignment rebuilds the working
            // slope.
            set { SetFeaturePoint(value); }
        }

        /// <summary>
        /// SetFeaturePoint(null) runs UpdateWorkingSlope, which returns at its null guard, so the
        /// working slope keeps its last value; m_SlopeBeingOverwridden is not reset here.
        /// </summary>
        public override void ClearCustomTieSlope()
        {
            m_CustomTieSlope = null;
            SetFeaturePoint(null);
            mOffset = null;
        }

        /// <summary>
        /// Lazy iterator: nothing runs, and m_SlopeBeingOverwridden is not updated, until a caller
        /// enumerates it. The custom tie replaces each slope whose hinge matches its own or the
        /// feature point's, and is yielded only once. If nothing matches, it goes before the first
        /// slope whose hinge x is greater than its own, or at the end. For example, with hinges at
        /// -10, -5, 5 and 10 and a tie at x = 3, the order is -10, -5, tie, 5, 10.
        /// </summary>
        public override IEnumerable<IXSectionSlope> GetSlopes()
        {
            if (WorkingXSection == null)
                yield break;

            bool bCustomTieReturned = false;

            // Stays at its default unless a feature point is present and mapped; the IsValid
            // checks below decide whether it may match.
            NLLocation slopeHingeLoc = new NLLocation();
            if (FeaturePoint != null)
                WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out slopeHingeLoc);

            // The user-defined slope list is used only when the outer-segment-as-tie setting is on
            // and the list exists; this branch never records the replaced slope.
            if (Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue && m_UserDefinedSlopes != null)
            {
                foreach (IXSectionSlope slopeTmp in m_UserDefinedSlopes)
                {
                    if (m_CustomTieSlope != null)
                    {
                        if (slopeTmp.HingePoint.xHingeLoc.IsEqual(m_CustomTieSlope.HingePoint.xHingeLoc) || 
                            (slopeHingeLoc.IsValid() && slopeTmp.HingePoint.xHingeLoc.IsEqual(slopeHingeLoc)))
                        {
                            //the custom tie takes the place of this slope.
                            if (!bCustomTieReturned)
                            {
                                bCustomTieReturned = true;
                                yield return m_CustomTieSlope;
                            }
                            continue;
                        }

                        // Placement by x holds only if the source lists slopes from left to right;
                        // the flag keeps a later slope from inserting the tie a second time.
                        if (m_CustomTieSlope.HingePoint.xHingeLoc.x < slopeTmp.HingePoint.xHingeLoc.x && !bCustomTieReturned)     //met the core, insert here
                        {
                            bCustomTieReturned = true;
                            yield return m_CustomTieSlope;
                        }
                    }

                    //always return an orginal slope.
                    yield return slopeTmp;
                }
            }
            else
            {
                #region Return the original slope
                // ToList takes a snapshot of the cross-section's design and tie slopes before the
                // custom tie is merged in.
                foreach (IXSectionSlope slopeTmp in WorkingXSection.GetSlopes((uint)SlopeType.DESIGN_AND_TIE).ToList())
                {
                    if (m_CustomTieSlope != null)
                    {
                        if (slopeTmp.HingePoint.xHingeLoc.IsEqual(m_CustomTieSlope.HingePoint.xHingeLoc) ||
                            (slopeHingeLoc.IsValid() && slopeTmp.HingePoint.xHingeLoc.IsEqual(slopeHingeLoc)))
                        {
                            // Side effect that SetCustomTieSlope and CreateRoadObjects depend on
                            // to find the same slope on the next cross-section.
                            m_SlopeBeingOverwridden = slopeTmp;

                            //the custom tie takes the place of this slope.
                            if (!bCustomTieReturned)
                            {
                                bCustomTieReturned = true;
                                yield return m_CustomTieSlope;
                            }
                            continue;
                        }

                        if (m_CustomTieSlope.HingePoint.xHingeLoc.x < slopeTmp.HingePoint.xHingeLoc.x && !bCustomTieReturned)     //met the core, insert here
                        {
                            bCustomTieReturned = true;
                            yield return m_CustomTieSlope;
                        }
                    }

                    //always return an orginal slope.
                    yield return slopeTmp;
                }
                #endregion
            }

            //the inner end.
            if (m_CustomTieSlope != null && !bCustomTieReturned)
                yield return m_CustomTieSlope;
        }

        /// <summary>
        /// set a custom tie.
        /// </summary>
        public void SetCustomTieSlope(IXSectionSlope slope)
        {
            // Reset first so a stale replaced slope does not survive when the new tie matches
            // nothing, or when slope is null.
            m_SlopeBeingOverwridden = null;
            m_CustomTieSlope = slope;

            // Enumerated only for GetSlopes' side effect of recording the replaced slope; the
            // yielded slopes are discarded.
            foreach (IXSectionSlope slopeTmp in GetSlopes())
            {
                ;
            }

        }

        public override bool CustomTieIsWorkingSlope()
        {
            // Reference comparison, so it is true only while the custom tie is the very object
            // held as working slope; any UpdateWorkingSlope run makes it false until
            // SetCustomTieSlope is called again.
            return m_CustomTieSlope == m_WorkingSlope;
        }

        public void ModifySlope(IXSectionSlope slope, TieSelectionType cutSlopeType , TieSelectionType fillSlopeType)
        {
            m_WorkingSlope = slope;
            mCutTie = cutSlopeType;
            mFillTie = fillSlopeType;
            // Rebuilds the working slope at the current feature point from the new slope and tie
            // choices.
            UpdateWorkingSlope();
        }

        /// <summary>
        /// A null offset removes the offset, and the rebuilt hinge returns to the feature point
        /// itself.
        /// </summary>
        public void ApplyOffset(RoadStakeOffsetObject offsetObject)
        {
            mOffset = offsetObject;
            UpdateWorkingSlope();
        }

        /// <summary>
        /// Virtual so derived models can react to a new feature point; overrides must still rebuild
        /// the working slope.
        /// </summary>
        protected virtual void SetFeaturePoint( IGCPoint point )
        {
            mOffsetControlPt = point;
            UpdateWorkingSlope();
        }

        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
            switch (type)
            {
                case SelectionRoadObjType.Segment:
                    base.SelectPreviousObject(type);
                    break;
                default:

                    // Any type other than Segment steps the feature point; the FeaturePoint setter
                    // then rebuilds the working slope.
                    FeaturePoint = GetPreviousPoint(FeaturePoint, true);
                    break;
            }
        }

        public override void SelectNextObject(SelectionRoadObjType type)
        {
            switch (type)
            {
                case SelectionRoadObjType.Segment:
                    base.SelectNextObject(type);
                    break;
                default:
                    FeaturePoint = GetNextPoint(FeaturePoint, true);
                    break;
            }
        }

        /// <summary>
        /// Only a model whose custom tie is its working slope carries the tie forward; otherwise
        /// the base catch-point model is created. The clone gets the same working slope, tie
        /// choices and node flag; CreateRoadObjects then places it, and null means that step
        /// failed.
        /// </summary>
        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            if (!CustomTieIsWorkingSlope())
                return base.CreateRoadModel(newXSection);

            IStakeoutRoadModel newModel = new RoadStakeCatchPointCustomTieObjModel(WorkingSlope,
                newXSection, mCutTie, mFillTie, mbSelectNode);

            if (!CreateRoadObjects(newXSection, ref newModel))
                return null;

            return newModel;
        }

        /// <summary>
        /// this method is to replace the inherited method. <see cref="IStakeoutRoadModel.CreateRoadObjects"/>
        /// </summary>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel Model)
        {
            if (!CustomTieIsWorkingSlope())
                return base.CreateRoadObjects(newXSection, ref Model);

            // The cast fails for a model built by the base class, which cannot hold a custom tie.
            RoadStakeCatchPointCustomTieObjModel customTieModel = Model as RoadStakeCatchPointCustomTieObjModel;
            if (customTieModel == null)
                return false;

            if (newXSection == null)
                return false;

            if (SlopeBeingOverrideen != null)
            {
                IXSectionSlope slopeBeingOverrideenInNewXSection = newXSection.GetSimilarSlope(SlopeBeingOverrideen, WorkingXSection);
                if (slopeBeingOverrideenInNewXSection == null)
                    return false;

                Brimeto.Notelib.NLLocation xHingeLoc;
                // The new section's slope hinge is in cross-section coordinates; mapping it to map
                // coordinates gives a location usable as a feature point.
                if (!newXSection.XSectionPlane.MapXSectionPtOntoMap(slopeBeingOverrideenInNewXSection.HingePoint.xHingeLoc, out xHingeLoc))
                    return false;

                customTieModel.FeaturePoint = new LocationPoint(xHingeLoc);
                customTieModel.ModifySlope(WorkingSlope, mCutTie, mFillTie);
            }
            else
            {
                // With no replaced slope to follow, the feature point itself is matched by
                // position on the new section.
                IGCPoint newPt = newXSection.GetSimilarPoint(FeaturePoint, WorkingXSection, true);
                if (newPt == null)
                    return false;

                //new station - new position on xsection
                customTieModel.ModifySlope(WorkingSlope, mCutTie, mFillTie);
                customTieModel.FeaturePoint = newPt;
            }
            
            // The offset is applied after the feature point so it is measured from the new hinge.
            customTieModel.ApplyOffset(DefinedOffset);

            customTieModel.SetCustomTieSlope(customTieModel.WorkingSlope);

            // Brings over this model's attributes after the geometry is set.
            customTieModel.CopyAttributeMap(this);

            return true;
        }

        /// <summary>
        /// Draws a point with the UI factory's normal and selected pen widths.
        /// </summary>
        private MapPoint CreatePointObj(NLLocation loc, string label, Color color, bool bCenter, IGCUIFactory UI)
        {
            return CreatePointObject(loc, string.Empty, color, bCenter,
                                                UI.GetMapPenWidth(UIMapPenWidth.MapPointWidth),
                                                UI.GetMapPenWidth(UIMapPenWidth.MapSelectedPointWidth)
                );
        }

        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
            switch (type)
            {
                case SelectionRoadObjType.Point:
                    // A click that finds no point within the radius leaves the feature point as it
                    // was.
                    IGCPoint pt = GetClosestPoint(loc, dSearchRadius, true);
                    if (pt != null)
                        FeaturePoint = pt;

                    break;
                default:
                    base.SelectObjectOnNewMousePosition(loc, type, dSearchRadius);
                    break;
            }
        }

        /// <summary>
        /// Get the original slope at the given hinge location. The custom tie is cleared.
        /// </summary>
        protected CutFillXSectionSlope GetOriginalSlope(NLLocation xHingeLoc)
        {
            SetCustomTieSlope(null);

            foreach (IXSectionSlope slopeTmp in GetSlopes())
            {
                //find the orginal cut and fill from the node slope.
                if (slopeTmp is SingleNodeXSectionSlope)
                {
                    SingleNodeXSectionSlope singleNodeSlope = slopeTmp as SingleNodeXSectionSlope;

                    if (slopeTmp.SlopeType == SlopeType.CutSlope)
                    {
                        if (!singleNodeSlope.HingePoint.xHingeLoc.IsEqual(xHingeLoc))
                            continue;

                        // Constructor order is fill first, then cut, so a cut slope goes in the
                        // second argument.
                        return new CutFillXSectionSlope(null, slopeTmp, slopeTmp.Name, slopeTmp.HingePoint, slopeTmp.SlopeDirection);
                    }

                    if (slopeTmp.SlopeType == SlopeType.FillSlope)
                    {
                        if (!singleNodeSlope.HingePoint.xHingeLoc.IsEqual(xHingeLoc))
                            continue;

                        return new CutFillXSectionSlope(slopeTmp, null, slopeTmp.Name, slopeTmp.HingePoint, slopeTmp.SlopeDirection);
                    }
                }

                if (slopeTmp is CutFillXSectionSlope)
                {
                    CutFillXSectionSlope typicalSlope = slopeTmp as CutFillXSectionSlope;
                    if (typicalSlope == null)
                        continue;

                    if (!typicalSlope.HingePoint.xHingeLoc.IsEqual(xHingeLoc))
                        continue;


                    return new CutFillXSectionSlope(typicalSlope.FillSlope, typicalSlope.CutSlope, typicalSlope.Name, typicalSlope.HingePoint, typicalSlope.SlopeDirection);
                }

            }
            return null;
        }

        /// <summary>
        /// Compares the exact runtime type, so a derived model returns false; newModel must not be
        /// null, since GetType is called on it.
        /// </summary>
        public bool WasOffsetCreated(IStakeoutRoadCatchPointModel newModel)
        {
            if ((newModel.GetType() != typeof(RoadStakeCatchPointCustomTieObjModel)))
                return false;

            return true;
        }

        /// <summary>
        /// Gives the cross-section location the offset targets. Without an offset this is the
        /// feature point's hinge. Otherwise it starts from the offset's stake point, or from the
        /// hinge if there is none, and moves by the fixed horizontal offset. An invalid location
        /// signals a missing feature point or a failed mapping.
        /// </summary>
        private NLLocation GetSlopeOffsetedXSectionLoc()
        {
            if (FeaturePoint == null)
                return NLLocation.GetInvalidLoc();

            NLLocation HIngeLoc;
            if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out HIngeLoc))
                return NLLocation.GetInvalidLoc();

            if (mOffset == null)
                return HIngeLoc;

            NLLocation refPoint;
            if (mOffset.StakeOffsetPoint != null)
            {
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(mOffset.StakeOffsetPoint.Location, out refPoint))
                    return NLLocation.GetInvalidLoc();
            }
            else
            {
                refPoint = HIngeLoc;
            }

            // A zero offset returns the reference point unmoved, skipping the traverse.
            if (mOffset.FixedHorizontalOffset == 0)
                return refPoint;

            double xOffset = mOffset.FixedHorizontalOffset;

            // The offset is mirrored for points left of the centre, where x is negative: a
            // reference at x = -4 with offset 2 traverses by -2; a reference at x = 0 keeps +2.
            if (!NLMath.IsZeroDistance(refPoint.x))
            {
                if (refPoint.x < 0)
                    xOffset *= -1;
            }
            
            //traverse in 2D.
            refPoint = refPoint.Traverse2D(0, xOffset);

            return refPoint;
        }

        /// <summary>
        /// Returns the map location the working slope is hinged on when an offset is set. Only a
        /// slope-based offset moves it: the slope line through the hinge is cut by a line at right
        /// angles to the x axis through the offset location. Every other offset type, and a failed
        /// offset location, fall back to the feature point unchanged. Failed mappings give an
        /// invalid location.
        /// </summary>
        protected NLLocation GetFeatureOffsetLocation()
        {
            if (FeaturePoint == null)
                return NLLocation.GetInvalidLoc();

            NLLocation featureLoc = FeaturePoint.Location;

            NLLocation HIngeLoc;
            if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out HIngeLoc))
                return NLLocation.GetInvalidLoc();

            NLLocation pt = GetSlopeOffsetedXSectionLoc();
            if (!pt.IsValid())
                return featureLoc;

            //if no offset, return the feature point.
            if (mOffset == null)
                return featureLoc;

            double slopeAng = 0;
            switch (mOffset.OffsetType)
            {
                case RoadStakeOffsetType.Slope :
                    // The slope is mirrored on the left side for the same reason as the horizontal
                    // offset, so it points away from the centre on both sides.
                    slopeAng =((mOffset as SlopeBasedRoadStakeOffsetObject)).Slope;

                    if (!NLMath.IsZeroDistance(HIngeLoc.x))
                    {
                        if (HIngeLoc.x < 0)
                        {
                            slopeAng *= -1;
                        }
                    }
                    break;
                case RoadStakeOffsetType.GradeTarget:
                default:
                    return featureLoc;
            }

            NLLocation ptOffset;
            // Intersecting the slope ray with the line at right angles to the x axis gives the
            // point on that slope at the offset position.
            if (!NLMath.LineXLine(HIngeLoc, NLMath.SlopeToRad(slopeAng), pt, Math.PI / 2, out ptOffset))
                return NLLocation.GetInvalidLoc();

            if (!WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(ptOffset, out featureLoc))
                return NLLocation.GetInvalidLoc();
            
            return featureLoc;
        }

        /// <summary>
        /// Rebuilds the working slope at the hinge under the feature point or its offset location.
        /// Keyed-in sides become single-node slopes there, and original sides come from
        /// GetOriginalSlope, which clears the custom tie. The sides are then merged: both present
        /// give a cut/fill slope, one present gives that slope alone, and none gives null. For
        /// example, with cut keyed in, fill taken from the original, and an original fill F found,
        /// the result is a cut/fill slope of F and the new cut slope.
        /// </summary>
        protected void UpdateWorkingSlope()
        {
            // Until a cross-section, station, slope and feature point are all present this does
            // nothing, so the constructors may call it before the feature point is set. A tie that
            // takes a side from the original needs no slope: a node without one left it null.
            if (WorkingXSection == null || WorkingStation == null || FeaturePoint == null
                || (m_WorkingSlope == null && mCutTie != TieSelectionType.UseOriginalTie && mFillTie != TieSelectionType.UseOriginalTie))
                return;

            NLLocation featureXSecLoc;
            if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out featureXSecLoc))
                return;

            NLLocation refPoint = FeaturePoint.Location;
            if (mOffset != null)
            {
                // With an offset, the new hinge is placed at the offset location rather than at
                // the feature point.
                refPoint = GetFeatureOffsetLocation();
                if (!refPoint.IsValid())
                    return;
            }

            NLLocation HIngeLoc;
            if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(refPoint, out HIngeLoc))
                return;

            IXSectionSlope cutSlope = null;
            IXSectionSlope fillSlope = null;

            // Splits the incoming working slope into its cut and fill parts; a single-node slope
            // fills only the side matching its type.
            if (WorkingSlope is CutFillXSectionSlope)
            {
                cutSlope = (WorkingSlope as CutFillXSectionSlope).CutSlope;
                fillSlope = (WorkingSlope as CutFillXSectionSlope).FillSlope;
            }
            else if (WorkingSlope is SingleNodeXSectionSlope)
            {
                if ((WorkingSlope as SingleNodeXSectionSlope).SlopeType == SlopeType.CutSlope)
                    cutSlope = WorkingSlope;
                else if ((WorkingSlope as SingleNodeXSectionSlope).SlopeType == SlopeType.FillSlope)
                    fillSlope = WorkingSlope;
            }

            
            // Clears m_CustomTieSlope as a side effect, which is why CustomTieIsWorkingSlope is
            // false after any rebuild.
            CutFillXSectionSlope originalSlope = GetOriginalSlope(HIngeLoc);
            SlopeDirectionType workingSlopeDirType;

            if (originalSlope != null)
                workingSlopeDirType = originalSlope.SlopeDirection;
            else
            {
                if (mOffset != null)
                {
                    // With an offset, the side is taken from the feature point rather than the
                    // moved hinge, so the slope does not flip when the offset crosses the centre.
                    workingSlopeDirType = (featureXSecLoc.x < 0) ? SlopeDirectionType.Left : SlopeDirectionType.Right;
                }
                else
                {
                    workingSlopeDirType = (HIngeLoc.x < 0) ? SlopeDirectionType.Left : SlopeDirectionType.Right;
                }                
            }

            //if only user selected Key in tie, we will create a single node slope..
            SingleNodeXSectionSlope newCutSlope = null;
            // The keyed-in value is read from the single-node slope, so a keyed-in side is
            // expected to be a SingleNodeXSectionSlope.
            if (cutSlope != null && mCutTie == TieSelectionType.KeyInTie)
                newCutSlope = new SingleNodeXSectionSlope(SCS900Strings.Txt_UserDefinedTie, new HingePoint(HIngeLoc), (cutSlope as SingleNodeXSectionSlope).Slope, cutSlope.SlopeType, workingSlopeDirType);

            SingleNodeXSectionSlope newFillSlope = null;
            if (fillSlope != null && mFillTie == TieSelectionType.KeyInTie)
                newFillSlope = new SingleNodeXSectionSlope(SCS900Strings.Txt_UserDefinedTie, new HingePoint(HIngeLoc), (fillSlope as SingleNodeXSectionSlope).Slope, fillSlope.SlopeType, workingSlopeDirType);


            // Taking the original overrides whatever cut part the working slope had; with no
            // original slope at the hinge the side is dropped.
            if (mCutTie == TieSelectionType.UseOriginalTie)
            {
                if (originalSlope != null)
                    cutSlope = originalSlope.CutSlope;
                else
                    cutSlope = null;    //set to default
            }

            if (mFillTie == TieSelectionType.UseOriginalTie)
            {
                if (originalSlope != null)
                    fillSlope = originalSlope.FillSlope;
                else
                    fillSlope = null;   //set to default
            }

            CutFillXSectionSlope slope = null;

            if (newCutSlope != null && newFillSlope != null)
            {
                slope = new CutFillXSectionSlope(newFillSlope, newCutSlope, WorkingSlope.Name, new HingePoint(HIngeLoc), workingSlopeDirType);
                m_WorkingSlope = slope;
                return;
            }
            else if (newCutSlope == null && newFillSlope != null)
            {
                if (cutSlope != null)
                {
                    slope = new CutFillXSectionSlope(newFillSlope, cutSlope, WorkingSlope.Name, new HingePoint(HIngeLoc), workingSlopeDirType);
                    m_WorkingSlope = slope;
                    return;
                }
                else
                {
                    m_WorkingSlope = newFillSlope;
                    return;
                }
            }
            else if (newCutSlope != null && newFillSlope == null)
            {
                if (fillSlope != null)
                {
                    slope = new CutFillXSectionSlope(fillSlope, newCutSlope, WorkingSlope.Name, new HingePoint(HIngeLoc), workingSlopeDirType);
                    m_WorkingSlope = slope;
                    return;
                }
                else
                {
                    m_WorkingSlope = newCutSlope;
                    return;
                }
            }
            else if (fillSlope == null && cutSlope != null)
            {
                m_WorkingSlope = cutSlope;
                return;
            }
            else if (fillSlope != null && cutSlope == null)
            {
                m_WorkingSlope = fillSlope;
                return;
            }
            else if (fillSlope == null && cutSlope == null)
            {
                m_WorkingSlope = null;
                return;
            }

            //Default is used.
            slope = new CutFillXSectionSlope(fillSlope, cutSlope, (WorkingSlope ?? originalSlope).Name, new HingePoint(HIngeLoc), workingSlopeDirType);
            if (slope != null)
                m_WorkingSlope = slope;

        }

        /// <summary>
        /// Returns the map objects for the cross-section view. While selecting, every listed slope
        /// is drawn except those at the working slope's or feature point's hinge, so the
        /// highlighted working slope is not drawn twice. The node marker, offset point and offset
        /// line follow. Catch-point labels are added only outside selection. GetSlopes may update
        /// m_SlopeBeingOverwridden here too.
        /// </summary>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            List<IMapObject> objs = new List<IMapObject>();

            //hinge point
            NLLocation HIngeLoc = new NLLocation();
            if (FeaturePoint != null)
                WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out HIngeLoc);

            //Add the other slopes while selecting.
            if (bSelection)
            {
                foreach (IXSectionSlope otherSlope in GetSlopes())
                {
                    if (m_WorkingSlope != null)
                    {
                        if (otherSlope.HingePoint.xHingeLoc.IsEqual(m_WorkingSlope.HingePoint.xHingeLoc))
                            continue;

                        if (HIngeLoc.IsValid() && otherSlope.HingePoint.xHingeLoc.IsEqual(HIngeLoc))
                            continue;
                    }

                    AddSlopeXSectionMapObject(otherSlope, UI, false, ref objs);
                }
            }

            // Drawn last and highlighted so it sits above the other slopes.
            if (m_WorkingSlope != null)
                AddSlopeXSectionMapObject(m_WorkingSlope, UI, true, ref objs);

            if (FeaturePoint != null)
            {
                if (SelectNode)
                {
                    MapPoint pt = CreatePointObj(HIngeLoc, string.Empty, Color.Blue, bSelection, UI);
                    objs.Add(pt);
                }

                if (mOffset != null)
                {
                    NLLocation featureOffset = GetFeatureOffsetLocation();

                    NLLocation featureOffsetLoc;
                    WorkingXSection.XSectionPlane.MapPointOntoXSection(featureOffset, out featureOffsetLoc);

                    // Only a slope-based offset moves the hinge, so only it gets a red line from
                    // the feature hinge to the offset point; the offset point itself is drawn only
                    // while selecting.
                    if (mOffset.OffsetType == RoadStakeOffsetType.Slope && featureOffsetLoc.IsValid())
                    {
                        MapPoint ptOffset;
                        if (bSelection)
                        {
                            ptOffset = CreateXSectionMapPointObject(featureOffsetLoc, Color.Red, false, UI.GetMapPenWidth(UIMapPenWidth.MapXSectionPointWidth), UI);
                            objs.Add(ptOffset);
                        }
                        MapLine line = CreateMapLineObject(HIngeLoc, featureOffsetLoc, Color.Red, false, UI.GetMapPenWidth(UIMapPenWidth.normal));
                        objs.Add(line);
                    }
                }
            }

            //add labels.
            if (bSelection != true)
                AddXSecCatchPointObj(gpsLoc, UI, objs);
                
            return objs;

        }
    }
}
