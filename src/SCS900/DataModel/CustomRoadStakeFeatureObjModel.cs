/*
 * Finds a stakeout feature point where a picked cross-section segment, shifted by the custom
 * segment offset, crosses a custom line between a start point and an end point. Setting
 * CustomSegment stores the segment as picked, rebuilds the shifted working segment from it, then
 * recomputes the feature point. Changing the start or end point recomputes the feature point too.
 * Drawing, report rows and stake attributes are all built from these same points. When the model
 * moves to another cross-section, a new instance is created, the counterpart of the picked segment
 * is found with GetSimilarSegment, and it is copied in before the feature point is recomputed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using static Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public class CustomRoadStakeFeatureObjModel : BaseCustomRoadStakeFeatureObjModel
    {
        /// <summary>
        /// Segment exactly as selected, before any offset. It is kept so the offset can be
        /// reapplied after offset changes, and so its counterpart can be looked up on another
        /// cross-section.
        /// </summary>
        private IGCSegment mCustomOrigSegment;
        /// <summary>
        /// Working segment, derived from mCustomOrigSegment by OffsetXSectionSegment. Intersection
        /// and drawing use this one, and callers never assign it directly.
        /// </summary>
        private IGCSegment mCustomSegment;

        public override StakeRoadFeatureMethod StakeRoadFeatureMethod => StakeRoadFeatureMethod.Custom;

        public CustomRoadStakeFeatureObjModel(IGCXSection xsection)
            : base(xsection)
        {
        }

        #region Properties
        /// <summary>
        /// The getter returns the shifted working segment, but the setter takes the segment as
        /// picked. With a nonzero CustomSegmentOffset, reading back after a set gives a different
        /// segment than the one assigned.
        /// </summary>
        public IGCSegment CustomSegment
        {
            get
            {
                return mCustomSegment;
            }
            set
            {
                // The value goes into the original field only. The working segment is rebuilt in
                // RefreshCustomSegment, which leaves mCustomSegment unchanged when WorkingXSection
                // is null.
                mCustomOrigSegment = value;
                RefreshCustomSegment();
            }
        }

        public IGCSegment CustomOrigSegment
        {
            get
            {
                return mCustomOrigSegment;
            }
        }
        #endregion Properties

        #region StakeoutRoadObject methods
        /// <summary>
        /// Start and end are cleared first, so the RefreshFeaturePoint calls those setters trigger
        /// return early on the null checks. That is why the feature point is cleared explicitly
        /// afterwards.
        /// </summary>
        public override void ClearSelectedObj()
        {
            SetCustomStartPoint(null);
            SetCustomEndPoint(null);
            // Needed because RefreshFeaturePoint never resets FeaturePoint when the start or end
            // point is missing; it just returns.
            SetFeaturePoint(null);  
            CustomSegment = null;
            ApplyOffset(null);
        }
        #endregion StakeoutRoadObject methods

        #region Custom object/Segment helpers
        /// <summary>
        /// Sets both segment fields directly, without the WorkingXSection null check and without
        /// recomputing the feature point. CreateRoadObjects calls RefreshFeaturePoint right after
        /// this on the new model.
        /// </summary>
        protected void CopyClassParam(IGCSegment origSegment)
        {
            mCustomOrigSegment = origSegment;
            mCustomSegment = WorkingXSection.OffsetXSectionSegment(mCustomOrigSegment, CustomSegmentOffset, CustomSegmentOffsetType);
        }

        /// <summary>
        /// Reapplies the current offset and offset type to the original segment, then recomputes
        /// the feature point against the working cross-section.
        /// </summary>
        protected override void RefreshCustomSegment()
        {
            if (WorkingXSection == null)
                return;

            mCustomSegment = WorkingXSection.OffsetXSectionSegment(mCustomOrigSegment, CustomSegmentOffset, CustomSegmentOffsetType);

            RefreshFeaturePoint(WorkingXSection);
        }

        /// <summary>
        /// All four points are projected into 2D cross-section coordinates, the two lines are
        /// intersected there, and the result is mapped back to map coordinates. Any failed
        /// projection returns early and leaves the previous FeaturePoint in place. FeaturePoint
        /// becomes null only when every projection succeeds and LineXLine reports no intersection.
        /// </summary>
        protected override void RefreshFeaturePoint(IGCXSection xsection)
        {
            if ((CustomStartPoint == null) || (CustomEndPoint == null) 
                || (mCustomSegment == null))
                return;

            // Project custom segment onto xsection
            NLLocation nlCustomSegLoc1;
            if (!xsection.XSectionPlane.MapPointOntoXSection(CustomSegment.Point1.Location, out nlCustomSegLoc1))
                return;

            NLLocation nlCustomSegLoc2;
            if (!xsection.XSectionPlane.MapPointOntoXSection(CustomSegment.Point2.Location, out nlCustomSegLoc2))
                return;


            // Project custom stakeout road onto xsection
            NLLocation nlCustomStartLoc;
            if (!xsection.XSectionPlane.MapPointOntoXSection(CustomStartPoint.Location, out nlCustomStartLoc))
                return;

            NLLocation nlCustomEndLoc;
            if (!xsection.XSectionPlane.MapPointOntoXSection(CustomEndPoint.Location, out nlCustomEndLoc))
                return;

            NLLocation nlIntersectLoc;
            bool bIntersect = NLMath.LineXLine(nlCustomSegLoc1, nlCustomSegLoc2, nlCustomStartLoc, nlCustomEndLoc, out nlIntersectLoc, false);
            // LineXLine works on cross-section coordinates, so the hit must be converted back to a
            // map location before it can become FeaturePoint. If that conversion fails, the old
            // feature point is kept.
            if (bIntersect)
            {
                if (!xsection.XSectionPlane.MapXSectionPtOntoMap(nlIntersectLoc, out nlIntersectLoc))
                    return;

                // Create SCS900 intersection Map Point
                LocationPoint featurePt = new LocationPoint(nlIntersectLoc);

                // Name intersection point as Custom Segment
                featurePt.Name = SCS900Strings.Item_StakeRoadCustomFeature.ToString();
                // The new point gets the fixed custom feature name, which the report later shows
                // under the feature label.
                FeaturePoint = featurePt;
            }
            else
                FeaturePoint = null;
        }
        #endregion Custom object/Segment helpers
      
        #region Update Custom
        /// <summary>
        /// The feature point depends on both endpoints, so changing either one recomputes it
        /// against WorkingXSection. While the other endpoint is still null this changes nothing.
        /// </summary>
        protected override void SetCustomStartPoint(IGCPoint customStartPoint)
        {
            base.SetCustomStartPoint(customStartPoint);
            RefreshFeaturePoint(WorkingXSection);
        }

        protected override void SetCustomEndPoint(IGCPoint customEndPoint)
        {
            base.SetCustomEndPoint(customEndPoint);
            RefreshFeaturePoint(WorkingXSection);
        }

        #endregion Update Custom

        #region Map Object methods
        /// <summary>
        /// Map view drawing is left entirely to the base class.
        /// </summary>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            return base.CreateMapObjects(gpsLoc, UI, bSelection);
        }

        /// <summary>
        /// Adds the custom geometry to the base cross-section objects: red for the start/end line,
        /// blue for the segment, solid for the lines themselves and dashed for extensions to the
        /// feature point. A point that cannot be projected is still drawn, using an invalid
        /// location, rather than skipped.
        /// </summary>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            List<IMapObject> mapObjects = base.CreateXSecObjects(gpsLoc, UI, bSelection);

            #region Create Xsection objects
            Color selectedCustomColor = Color.Red;
            if (CustomStartPoint != null)
            {
                NLLocation nlCustomStartLoc;
                MapPoint customStartPt;
                if (WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomStartPoint.Location, out nlCustomStartLoc))
                    customStartPt = CreateXSectionMapPointObject(nlCustomStartLoc, selectedCustomColor, 
                        bSelection, UI);
                else
                    customStartPt = CreateXSectionMapPointObject(NLLocation.GetInvalidLoc(), selectedCustomColor,
                        bSelection, UI);

                mapObjects.Add(customStartPt);
            }

            if (CustomEndPoint != null)
            {
                NLLocation nlCustomEndLoc;
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomEndPoint.Location, out nlCustomEndLoc))
                    nlCustomEndLoc = NLLocation.GetInvalidLoc();

                MapPoint customEndPt = CreateXSectionMapPointObject(nlCustomEndLoc, selectedCustomColor, 
                    bSelection, UI);

                mapObjects.Add(customEndPt);
            }

            // Draws CustomSegment, the shifted working segment, not the segment as picked.
            if (CustomSegment != null)
            {
                NLLocation nlCustomStart;
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomSegment.Point1.Location, out nlCustomStart))
                    nlCustomStart = NLLocation.GetInvalidLoc();

                NLLocation nlCustomEnd;
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomSegment.Point2.Location, out nlCustomEnd))
                    nlCustomEnd = NLLocation.GetInvalidLoc();

                // Solid blue line for the segment. If a feature point exists, a dashed blue line
                // then runs from it back to the segment's first point, showing how far the segment
                // was extended to reach the intersection.
                MapLine customSegObject = CreateMapLineObject(nlCustomStart, nlCustomEnd, Color.Blue, true,
                    UI.GetMapPenWidth(UIMapPenWidth.SelectedSolid));
                mapObjects.Add(customSegObject);

                if (FeaturePoint != null)
                {
                    NLLocation nlIntersectLoc;
                    if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out nlIntersectLoc))
                        nlIntersectLoc = NLLocation.GetInvalidLoc();

                    customSegObject = CreateMapLineObject(nlIntersectLoc, nlCustomStart, Color.Blue,
                        false, UI.GetMapPenWidth(UIMapPenWidth.SelectedDash));
                    mapObjects.Add(customSegObject);
                }
            }

            // Draw intersection line between custom start-end point
            if ((CustomStartPoint != null) && (CustomEndPoint != null))
            {
                NLLocation nlCustomStart;
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomStartPoint.Location, out nlCustomStart))
                    nlCustomStart = NLLocation.GetInvalidLoc();

                NLLocation nlCustomEnd;
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomEndPoint.Location, out nlCustomEnd))
                    nlCustomEnd = NLLocation.GetInvalidLoc();

                // Solid red line for the custom start-end line. The dashed red line below joins
                // the intersection back to the start point.
                MapLine customSegObject = CreateMapLineObject(nlCustomStart, nlCustomEnd, Color.Red,
                    true, UI.GetMapPenWidth(UIMapPenWidth.SelectedSolid));
                mapObjects.Add(customSegObject);

                if (FeaturePoint != null)
                {
                    NLLocation nlIntersectLoc;
                    if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out nlIntersectLoc))
                        nlIntersectLoc = NLLocation.GetInvalidLoc();

                    customSegObject = CreateMapLineObject(nlIntersectLoc, nlCustomStart, Color.Red,
                        false, UI.GetMapPenWidth(UIMapPenWidth.SelectedDash));
                    mapObjects.Add(customSegObject);

                    if (OffsetObj != null)
                    {
                        // For any offset type except slope, a dashed line joins the projected
                        // stakeout location to the feature point. The projection result is not
                        // checked, so the out location is used as returned.
                        if (OffsetObj.OffsetType != RoadStakeOffsetType.Slope)
                        {
                            // Draw offset line from the stakeout location (projected onto the xsection) to
                            // the feature point
                            NLLocation stakeLoc = GetFeatureStakeoutLocation(gpsLoc, bSelection);

                            NLLocation adjacentSegOffsetLoc;
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(stakeLoc, out adjacentSegOffsetLoc);

                            customSegObject = CreateMapLineObject(adjacentSegOffsetLoc, nlIntersectLoc, Color.Red,
                                false, UI.GetMapPenWidth(UIMapPenWidth.SelectedDash));

                            mapObjects.Add(customSegObject);
                        }
                    }
                }
            }
            #endregion Create Xsection objects

            return mapObjects;
        }
        #endregion Map Object methods

        #region product specific methods
        /// <summary>
        /// Builds on the base attribute. It clears both flags and records the slope of the
        /// start-end line, which a slope-type offset replaces with its own slope. dSlopeDistance
        /// stays 0 unless there is an offset object with a nonzero fixed horizontal offset. For
        /// example, FixedHorizontalOffset 0 gives a stored slope distance of 0.
        /// </summary>
        protected override JOB_ROADWAY_FEATURE GetRoadFeatureStakePtAttribute(NLLocation measuredLoc, NLLocation stakeLoc)
        {
            JOB_ROADWAY_FEATURE roadFeatPtAtt = base.GetRoadFeatureStakePtAttribute(measuredLoc, stakeLoc);

            roadFeatPtAtt.bIsSelectedFeature = false;
            roadFeatPtAtt.bIsCenterNode = false;

            // Segment slope
            double dPtSlope;
            // Needs both CustomStartPoint and CustomEndPoint set; only the returned segment slope
            // is used here, and dPtSlope is discarded.
            double dSegmentSlope = WorkingXSection.GetSegmentSlope(CustomStartPoint.Location, CustomEndPoint.Location, 0, out dPtSlope);
            roadFeatPtAtt.dFeatureProjSlope = dSegmentSlope;

            double dSlopeDistance = 0;
            if (OffsetObj != null)
            {
                if (OffsetObj.OffsetType == RoadStakeOffsetType.Slope)
                {
                    SlopeBasedRoadStakeOffsetObject slopeObj = OffsetObj as SlopeBasedRoadStakeOffsetObject;
                    roadFeatPtAtt.dFeatureProjSlope = slopeObj.Slope;
                }

                if (OffsetObj.FixedHorizontalOffset != 0)
                {
                    // The success flag returned by SlopeDistance is ignored here, unlike in the
                    // report path, which adds its row only on success.
                    stakeLoc.SlopeDistance(FeaturePoint.Location, out dSlopeDistance);
                }
            }
            roadFeatPtAtt.dSlopeDistance = dSlopeDistance;

            return roadFeatPtAtt;
        }

        /// <summary>
        /// Writes the feature rows for a staked point: feature name, projected and intersect
        /// slopes, the optional offset rows, feature and projected elevations, the marking
        /// elevation, and then the base cut/fill rows.
        /// </summary>
        protected override void GetFeatureGroupReport(ref ReportGroupItem featureGroup, NLLocation stakeLoc, NLLocation measuredLoc)
        {
            JOB_ROADWAY_FEATURE roadFeatPtAtt = (JOB_ROADWAY_FEATURE)GetStakedPtAttribute(PointAttributes.RoadFeature);

            double dVerticalStakeOffset = roadFeatPtAtt.dVertOffset;
            double dTOS = NLConstants.NL_MISSING_DOUBLE;
            // Top-of-stake elevation stays NL_MISSING_DOUBLE when the staked point has no such
            // attribute.
            if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                dTOS = ((JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv)).dTopOfStkElv;

            double dCutFill = NLConstants.NL_MISSING_DOUBLE;
            double dCutFillToStake = NLConstants.NL_MISSING_DOUBLE;
            bool bCut = false;
            double dMarkingValue = NLConstants.NL_MISSING_DOUBLE;
            // Cut/fill is measured against the stake elevation plus the stored vertical offset.
            // For example, stakeLoc.z 100.00 with dVertOffset 0.50 gives a target of 100.50.
            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, stakeLoc.z + dVerticalStakeOffset, dTOS,
                ref dCutFill, ref dCutFillToStake, ref bCut, ref dMarkingValue);

            #region Report Segment/ Feature RF
            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_Feature,
                NLSmartString.FromFixedText(FeaturePoint.Name));

            // Get projected and intersection slopes
            double dPtSlope;
            // Projected slope comes from the start-end line and intersect slope from the shifted
            // segment. Each value gets its own formatter, chosen from that value by the user's
            // grade display setting.
            double dSegmentSlope = WorkingXSection.GetSegmentSlope(CustomStartPoint.Location, CustomEndPoint.Location, 
                0, out dPtSlope);

            double dFeatureSlope = WorkingXSection.GetSegmentSlope(CustomSegment, 0, out dPtSlope);

            IDoubleFormatter doubleFormatter = Formatters.Instance.GetDoubleFormatter(
                DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dSegmentSlope));

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_ProjectedSlope,
                doubleFormatter.ToString(dSegmentSlope));

            doubleFormatter = Formatters.Instance.GetDoubleFormatter(
                DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dFeatureSlope));

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_IntersectSlope,
                doubleFormatter.ToString(dFeatureSlope));

            // Create IDoubleFormatter for Intersection Point Horizontal offset
            doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.RoadStaking_Slope);

            // The offset row appears only when the segment was actually shifted.
            if (CustomSegmentOffset != 0)
            {
                featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_IntrsctSlopeOffset,
                    doubleFormatter.ToString(CustomSegmentOffset));
            }
            #endregion Report Segment/ Feature RF

            if (OffsetObj != null)
            {
                #region Report Projected Slope
                double dSlope = 0;
                if (OffsetObj.OffsetType == RoadStakeOffsetType.Slope)
                {
                    SlopeBasedRoadStakeOffsetObject slopeObj = OffsetObj as SlopeBasedRoadStakeOffsetObject;
                    dSlope = slopeObj.Slope;

                    doubleFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dSlope));

                    featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_OffsetSlope,
                        doubleFormatter.ToString(dSlope));
                }
                #endregion Report Projected Slope

                #region Report Slope Distance
                // Same condition as in GetRoadFeatureStakePtAttribute, but here the row is added
                // only if SlopeDistance succeeds.
                if (OffsetObj.FixedHorizontalOffset != 0)
                {
                    double dSlopeDistance;
                    if (stakeLoc.SlopeDistance(FeaturePoint.Location, out dSlopeDistance))
                    {
                        doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Dimension);
                        featureGroup.AddItem(SCS900Strings.Lbl_SlopeDistance,
                            doubleFormatter.ToString(dSlopeDistance));
                    }
                }
                #endregion Report Slope Distance
            }

            // For report
            IDoubleFormatter doubleFormatter2 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.RoadStaking_Slope);

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_FeatureElev, 
                doubleFormatter2.ToString(FeaturePoint.Location.z));

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_ProjectedElv, 
                doubleFormatter2.ToString(stakeLoc.z));

            // When StakePlacement is tMeasuredPt, the marked or guide-line elevation row is left out. The
            // label depends on whether a vertical offset was applied.
            if (StakeoutSettingArgs.StakePlacement.IntValue != (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)
            {
                // A zero vertical offset labels the value as the marked elevation, and any other
                // value labels it as the guide-line elevation.
                featureGroup.AddItem((roadFeatPtAtt.dVertOffset == 0) ?
                    SCS900Strings.Lbl_RoadStaking_MarkedElev :
                    SCS900Strings.Lbl_RoadStaking_GuideLineElv,
                    doubleFormatter2.ToString(dMarkingValue));
            }

            AddReportItemForCutFill(featureGroup, stakeLoc, measuredLoc);
        }

        /// <summary>
        /// The base update runs first. The picked segment is then matched on newXSection against
        /// WorkingXSection and assigned through the setter, which rebuilds the offset segment and
        /// the feature point.
        /// </summary>
        protected override void UpdateSelectedObjects(IGCXSection newXSection)
        {
            base.UpdateSelectedObjects(newXSection);
            CustomSegment = newXSection.GetSimilarSegment(CustomOrigSegment, WorkingXSection);
        }

        /// <summary>
        /// Fails when the base objects cannot be created or when newXSection has no segment similar
        /// to the picked one. On success the new model gets the matched segment and its feature
        /// point is computed against newXSection.
        /// </summary>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel model)
        {
            if (!base.CreateRoadObjects(newXSection, ref model))
                return false;

            IGCSegment newCustomSegment = newXSection.GetSimilarSegment(CustomOrigSegment, WorkingXSection);
            if (newCustomSegment == null)
                return false;

            ((CustomRoadStakeFeatureObjModel)model).CopyClassParam(newCustomSegment);
            ((CustomRoadStakeFeatureObjModel)model).RefreshFeaturePoint(newXSection);

            return true;
        }

        /// <summary>
        /// Returns null instead of a half-filled model when CreateRoadObjects fails.
        /// </summary>
        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            IStakeoutRoadModel newModel = new CustomRoadStakeFeatureObjModel(newXSection);
            if (!CreateRoadObjects(newXSection, ref newModel))
                return null;

            return newModel;
        }

        /// <summary>
        /// A segment pick goes through the CustomSegment setter, so offset and feature point
        /// follow. If nothing is found within dSearchRadius, the current segment stays selected.
        /// </summary>
        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
            if (type == SelectionRoadObjType.Segment)
            {
                IGCSegment selectedSegment = GetClosestSegment(loc, dSearchRadius);
                if (selectedSegment != null)
                {
                    CustomSegment = selectedSegment;
                }
            }
            else
            {
                base.SelectObjectOnNewMousePosition(loc, type, dSearchRadius);
            }
        }

        /// <summary>
        /// Stepping is relative to the segment as picked, not the shifted one, and the result goes
        /// through the setter.
        /// </summary>
        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
            if (type == SelectionRoadObjType.Segment)
            {
                CustomSegment = GetPreviousSegment(mCustomOrigSegment);
            }
            else
            {
                base.SelectPreviousObject(type);
            }
        }

        public override void SelectNextObject(SelectionRoadObjType type)
        {
            if (type == SelectionRoadObjType.Segment)
            {
                CustomSegment = GetNextSegment(mCustomOrigSegment);
            }
            else
            {
                base.SelectNextObject(type);
            }
        }

        /// <summary>
        /// A segment counts as valid only while a working segment exists.
        /// </summary>
        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            if (type == SelectionRoadObjType.Segment)
                return CustomSegment != null;
            else
                return base.IsObjectValid(type);
        }

        /// <summary>
        /// adjacentSeg is not used here. The result is where a line through xHorizOffsetLoc at an
        /// angle of Math.PI / 2 meets the custom start-end line, or an invalid location when either
        /// endpoint is missing.
        /// </summary>
        protected override NLLocation GetAdjacentOffsetLocation(IGCSegment adjacentSeg, NLLocation xHorizOffsetLoc)
        {
            if ((CustomStartPoint == null) || (CustomEndPoint == null))
                return NLLocation.GetInvalidLoc();

            return GetIntersectXSectionLocation(CustomStartPoint.Location, CustomEndPoint.Location, xHorizOffsetLoc, 
                Math.PI / 2);
        }
        #endregion product specific methods
    }
}
