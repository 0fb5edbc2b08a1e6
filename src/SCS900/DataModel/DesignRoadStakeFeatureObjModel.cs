using System;
using System.Collections.Generic;
using System.Drawing;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;

using Brimeto.SCS900.UI;

using SCS900Strings = Brimeto.SCS900.Resources.SCS900Strings;

namespace Brimeto.SCS900.DataModel
{
    public class DesignRoadStakeFeatureObjModel : BaseRoadStakeFeatureObjModel
    {
        private const double MissingValue = NLConstants.NL_MISSING_DOUBLE;

        #region Public methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xsection"></param>
        public DesignRoadStakeFeatureObjModel(IGCXSection xsection)
            : base(xsection)
        {
        }

        #endregion

        #region Overrides of base methods

        /// <summary>
        /// Get stakeout road feature stakeout method.
        /// </summary>
        public override StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod StakeRoadFeatureMethod
        {
            get { return StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.Design; }
        }

        /// <summary>
        /// Override base to determine adjacent segment in real time.
        /// </summary>
        /// <param name="point">Selected feature point. If this value is set to null, feature point is cleared and UI is disabled.</param>
        protected override void SetFeaturePoint(IGCPoint point)
        {
            if (null!=OffsetObj)
            {
                if (null != point)
                {
                    // Horizontal offsets carry no adjacent segment, and the cast below is only
                    // made for the other offset types.
                    if (OffsetObj is AdjacentSegmentBasedRoadFeatureOffsetObject)
                    {
                        // Point may be different or selected after offsetObj has been set.
                        // So we may need to reset adjacent segment.
                        IGCSegment s =
                            ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjPreviousSegment ?
                              GetPreviousSegment(point) : GetNextSegment(point);
                        ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).SetAdjacentSegment(s, ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjPreviousSegment);
                    }
                }
            }
            // The adjacent segment is recomputed before the base stores the new point, so the
            // segment stays paired with the point being set, keeping the same previous/next side
            // the user chose.
            base.SetFeaturePoint(point);
        }

        /// <summary>
        /// Perform a valid check for current road feature for this model.
        /// </summary>
        /// <param name="bInvalidProjection">output value for validation</param>
        /// <returns>True if current road feature is valid or False if current road feature is not valid and have warning message prompt.</returns>
        public bool IsOffsetValid(out bool bInvalidProjection)
        {
            bInvalidProjection = false;

            if (null != OffsetObj)                          // have offset specified.
            {
                if (OffsetObj is AdjacentSegmentBasedRoadFeatureOffsetObject)
                {
                    // check if adjacent segment is select
                    IGCSegment s = ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment;

                    if (null == s)
                        return false;                       // Adjacent segment not specified.

                    // Additional check for dual segments control settings.
                    if (OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
                    {
                        if (null == ((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).ReferenceSegment)
                            return false;                   // Reference segment not specified.
                    }

                    double endGrade = 0;
                    double adjSlope = WorkingXSection.GetSegmentSlope(((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment, 0.0, out endGrade);
                    // A missing slope or one equal to pi/2 after wrapping into 0..2pi means the
                    // adjacent segment is vertical on the cross-section, so the feature cannot be
                    // projected onto it; bInvalidProjection tells the caller to warn about
                    // projection rather than about an unselected segment.
                    if (NLConstants.IsMissingValue(adjSlope) || NLMath.IsZeroDistance(NLMath.Mod2PI(adjSlope) - (Math.PI / 2.0)))
                    {
                        bInvalidProjection = true;
                        return false;
                    }

                    // Adjacent-only offsets need no reference segment, so validation ends here for
                    // them.
                    if (OffsetObj.OffsetType != RoadStakeOffsetType.Dual)
                        return true;

                    endGrade = 0;
                    double refSlope = WorkingXSection.GetSegmentSlope(((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).ReferenceSegment, 0.0, out endGrade);

                    // Same vertical-segment test as for the adjacent segment, applied to the
                    // reference segment; both must be non-vertical for a dual projection.
                    if (NLConstants.IsMissingValue(refSlope) || NLMath.IsZeroDistance(NLMath.Mod2PI(refSlope) - (Math.PI / 2.0)))
                    {
                        bInvalidProjection = true;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Clear selected (feature point and current road) object.
        /// </summary>
        public override void ClearSelectedObj()
        {
            // The feature point is cleared before the offset so SetFeaturePoint still sees the
            // current offset and leaves the UI disabled consistently; a null point is the
            // documented way to clear it.
            SetFeaturePoint(null);
            ApplyOffset(null);
        }

        /// <summary>
        /// Indicate whether or not to use a new model object.
        /// </summary>
        /// <param name="newModel"></param>
        /// <returns></returns>
        public override bool WasOffsetCreated(IStakeoutRoadFeatureModel newModel)
        {
            // A new model only counts as created when the base accepts it and it is the same
            // design type, so the casts below are valid.
            if (false == base.WasOffsetCreated(newModel))
                return false;

            if (typeof(DesignRoadStakeFeatureObjModel) != newModel.GetType())
                return false;

            // Adjacent and dual offsets both need an adjacent segment on the new model; dual also
            // needs a reference segment.
            if (OffsetObj.OffsetType == RoadStakeOffsetType.Adjacent ||
                OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
            {
                if (null == ((AdjacentSegmentBasedRoadFeatureOffsetObject)((DesignRoadStakeFeatureObjModel)newModel).OffsetObj).AdjacentSegment)
                    return false;
            }

            if (OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
            {
                if (null == ((DualSegmentsBasedRoadFeatureOffsetObject)((DesignRoadStakeFeatureObjModel)newModel).OffsetObj).ReferenceSegment)
                    return false;
            }

            return true;
        }

        /// <summary> 
        /// Create road objects.
        /// </summary>
        /// <param name="newXSection"></param>
        /// <returns></returns>
        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            IStakeoutRoadModel newModel = new DesignRoadStakeFeatureObjModel(newXSection);

            // A null result tells the caller the road objects could not be built for this
            // cross-section.
            if (!CreateRoadObjects(newXSection, ref newModel))
                return null;

            return newModel;
        }

        /// <summary>
        /// To construct an array list of Xsection-Map objects used for drawing on a Xsection screen.
        /// </summary>
        /// <param name="gpsLoc">Located current position.</param>
        /// <param name="UI">User interface factory object.</param>
        /// <param name="bSelection">
        /// Indicate that we are currently running the workflow for new road feature selection.
        /// </param>
        /// <returns>Created Xsection MapObject list.</returns>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            List<IMapObject> objects = base.CreateXSecObjects(gpsLoc, UI, bSelection);

            if (null != FeaturePoint && null != OffsetObj)
            {
                if (OffsetObj is AdjacentSegmentBasedRoadFeatureOffsetObject)
                {
                    IGCSegment adjSegment = (OffsetObj as AdjacentSegmentBasedRoadFeatureOffsetObject).AdjacentSegment;

                    // For dual offsets with a non-zero segment offset, the adjacent line is drawn
                    // shifted by that offset so it matches the line used for staking.
                    if (adjSegment != null &&
                        OffsetObj.OffsetType == RoadStakeOffsetType.Dual &&
                        (OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject).SegmentOffset != 0.0)
                    {
                        adjSegment = WorkingXSection.OffsetXSectionSegment(
                            adjSegment,
                            (OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject).SegmentOffset,
                            (OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject).SegmentOffsetType);
                    }

                    NLLocation currLoc = NLLocation.Invalid, currXsecLoc = GetFeatureStakeoutLocation(gpsLoc, bSelection),
                        prevLoc = NLLocation.Invalid, nextLoc = NLLocation.Invalid;
                    // The current stakeout location is mapped into cross-section coordinates; if
                    // that fails, currLoc stays invalid and no adjacent lines are drawn.
                    WorkingXSection.XSectionPlane.MapPointOntoXSection(currXsecLoc, out currLoc);

                    if (null != adjSegment && currLoc.IsValid())
                    {
                        WorkingXSection.XSectionPlane.MapPointOntoXSection(adjSegment.Point1.Location, out prevLoc);
                        WorkingXSection.XSectionPlane.MapPointOntoXSection(adjSegment.Point2.Location, out nextLoc);

                        // The thick red line is the adjacent segment itself; the thin red line
                        // joins the current location to the segment's first point.
                        objects.Add(CreateMapLineObject(prevLoc, nextLoc, Color.Red, true, UI.GetMapPenWidth(UIMapPenWidth.LineWidth3)));
                        objects.Add(CreateMapLineObject(currLoc, prevLoc, Color.Red, false, UI.GetMapPenWidth(UIMapPenWidth.LineWidth2)));
                    }
                }

                if (OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
                {
                    IGCSegment refSegment = (OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject).ReferenceSegment;

                    // The reference segment is shifted by the same offset and offset type as the
                    // adjacent one, so both drawn lines stay consistent.
                    if (refSegment != null &&
                        (OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject).SegmentOffset != 0.0)
                    {
                        refSegment = WorkingXSection.OffsetXSectionSegment(
                            refSegment,
                            (OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject).SegmentOffset,
                            (OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject).SegmentOffsetType);
                    }

                    if (null != refSegment)
                    {
                        NLLocation refLoc = NLLocation.Invalid, currLoc = NLLocation.Invalid, nextLoc = NLLocation.Invalid;
                        WorkingXSection.XSectionPlane.MapPointOntoXSection(refSegment.Point1.Location, out refLoc);
                        WorkingXSection.XSectionPlane.MapPointOntoXSection(refSegment.Point2.Location, out nextLoc);

                        MapLine refLine = CreateMapLineObject(refLoc, nextLoc, Color.Blue, true, UI.GetMapPenWidth(UIMapPenWidth.LineWidth3));
                        objects.Add(refLine);

                        NLLocation featureLoc = GetDualSegmentFeatureStakeoutLocation(gpsLoc, bSelection);
                        // The feature location is only drawn when it has elevation; a 2D location
                        // cannot be placed on the cross-section.
                        if (featureLoc.Is3d())
                        {
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(featureLoc, out currLoc);

                            // Thin blue line from the dual-segment feature location to the
                            // reference segment's first point, plus a marker at that location.
                            MapLine offsetLine = CreateMapLineObject(currLoc, refLoc, Color.Blue, false, UI.GetMapPenWidth(UIMapPenWidth.LineWidth2));
                            objects.Add(offsetLine);

                            MapPoint mapPt = CreateXSectionMapPointObject(currLoc, Color.Blue, false, UI.GetMapPenWidth(UIMapPenWidth.LineWidth1), UI);
                            objects.Add(mapPt);
                        }
                    }
                }
            }

            return objects;
        }

        /// <summary>
        /// To get the stake point information in story board format for current road feature. If current road feature was selected on the
        /// story board previously, the contents maybe updated based on the display option chosen.<br />
        /// By default, the offset location will be displayed and its offset distances in horizontal and vertical direction w.r.t
        /// the starting location. If a "Show Grade" display option is selected, the projected grade distance from the road feature
        /// to the roadway center line will be displayed.
        /// </summary>
        /// <param name="startPoint">The starting point for this staking job.</param>
        /// <param name="startPtDisplayName">Smart string that was generated for the starting point.</param>
        /// <param name="displayOp">
        /// Story board display option, which described in Brimeto.SCS900.Framework.Data.STORYBOARD_DISPLAY_OPTIONS
        /// </param>
        protected override ReportGroupItem GetStoryBoardReport(IGCPoint startPoint,
            NLSmartString startPtDisplayName, uint displayOp)
        {
            // Only report-only models for features that were not the selected feature build their
            // own grade report; every other case uses the base report.
            if (ReportOnlyModel)
            {
                JOB_ROADWAY_FEATURE rwFeature = (JOB_ROADWAY_FEATURE)GetStakedPtAttribute(PointAttributes.RoadFeature);

                if (rwFeature.bIsSelectedFeature)
                    return base.GetStoryBoardReport(startPoint, startPtDisplayName, displayOp);

                // The report is measured from the feature point itself rather than from the job's
                // starting point.
                startPoint = FeaturePoint;
                startPtDisplayName = NLSmartString.FromFixedText(FeaturePoint.Name);
            }
            else
            {
                return base.GetStoryBoardReport(startPoint, startPtDisplayName, displayOp);
            }

            // ReportGroupItem instance
            ReportGroupItem group = new ReportGroupItem(
                displayOp,
                SCS900Strings.Lbl_FeatureMeasurement,
                null);

            // Without the Show Grade option the group is returned empty, with no centerline
            // measurements.
            if (displayOp != (uint)StakeReportType.StakeFeatureSBReport)
                return group;

            if (null == WorkingXSection)
                return group;

            // MissingValue marks a quantity that could not be computed; any that stay unset are
            // passed to the formatters as is.
            double horzOffset = MissingValue,
                vertOffset = MissingValue,
                slope = MissingValue;

            NLLocation cntLoc = WorkingXSection.GetCenterLineLocation();    // center line location

            // A valid 3D-capable location is measured against the design centerline position by
            // inverse; the vertical offset is only kept when both ends have elevation, otherwise
            // it stays MissingValue.
            if (startPoint.Location.IsValid())
            {
                horzOffset = startPoint.Location.Inverse(
                    cntLoc,             // using design center line
                    out double azimuth,
                    out double slopeDistance,
                    out double inverseSlope,
                    out double deltaZ); // vertical offset

                if ((startPoint.Location.Is3d()) && (cntLoc.Is3d()))
                    vertOffset = deltaZ;

                // Compute slope between feature location and centerline position.
                NLLocation featureXSecLoc = NLLocation.Invalid, cntXSecLoc = NLLocation.Invalid;
                WorkingXSection.XSectionPlane.MapPointOntoXSection(cntLoc, out cntXSecLoc);
                WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out featureXSecLoc);

                // The last argument tells the slope routine whether the feature lies left of the
                // centerline (negative cross-section x).
                slope = NLMath.SlopeBetweenXSectionLoc(featureXSecLoc, cntXSecLoc, (featureXSecLoc.x < 0.0));
            }
            else
            {
                // Without a full location, a feature that has a cross-section offset x and a valid
                // elevation is still reported in cross-section terms, taking the centerline at x =
                // 0.
                if ((startPoint.Location.x != MissingValue) &&
                    (startPoint.Location.IsVerticalValid()))
                {
                    // Cross-section points are built as (offset, elevation), so y holds the
                    // elevation. Example: feature x = -3.5, z = 101.2, centerline z = 101.5 gives
                    // a horizontal offset of 3.5 and a vertical offset of 0.3.
                    NLLocation featureVertXSecLoc = new NLLocation(startPoint.Location.x, startPoint.Location.z);
                    NLLocation cntVertXSecLoc = new NLLocation(0.0, cntLoc.z);

                    horzOffset = Math.Abs(featureVertXSecLoc.x);
                    // The vertical offset is centerline minus feature elevation, so a feature
                    // below the centerline reports a positive value.
                    vertOffset = cntVertXSecLoc.y - featureVertXSecLoc.y;
                    slope = NLMath.SlopeBetweenXSectionLoc(featureVertXSecLoc, cntVertXSecLoc, (featureVertXSecLoc.x < 0.0));
                }
                else
                    return group;
            }

            ReportGroupItem subgroup = new ReportGroupItem(
                0,  // display option is 0 b/c its display options is solely determined from the parent reporte group
                SCS900Strings.Value_PtToPtFormat(startPtDisplayName, SCS900Strings.Item_CenterLine),
                null);

            IDoubleFormatter f = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NonZeroOperation);

            subgroup.AddItem(SCS900Strings.Column_HorizOffset, f.ToString(horzOffset));
            // Horizontal offset is shown unsigned, while vertical offset uses the signed formatter
            // so above/below stays visible.
            f = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SignedNonZeroOperation);
            subgroup.AddItem(SCS900Strings.Lbl_VOffset, f.ToString(vertOffset));
            // The slope format follows the user's grade display setting and is chosen per value.
            f = Formatters.Instance.GetDoubleFormatter(
                DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
            subgroup.AddItem(SCS900Strings.Slope_Prompt, f.ToString(slope));

            group.AddItem(subgroup);

            return group;
        }

        #endregion
    }
}
