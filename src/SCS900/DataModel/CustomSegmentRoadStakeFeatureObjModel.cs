using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Road staking model with Custom Segment stakeout: for road feature to be staked on either the road shape or custom segment line
    /// </summary>
    public class CustomSegmentRoadStakeFeatureObjModel : BaseCustomRoadStakeFeatureObjModel
    {
        #region Fields

        private IGCSegment customSegment; // custom segment line

        #endregion

        #region Properties

        /// <summary>
        /// Property of the road staking method to stake this road feature
        /// </summary>
        override public StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod StakeRoadFeatureMethod
        {
          get { return StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod.CustomSegment; }
        }

        /// <summary>
        /// Property of the XSection Segment to stake this road feature
        /// </summary>
        public IGCSegment CustomSegment
        {
            get { return customSegment; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xsection">Working cross section.</param>
        public CustomSegmentRoadStakeFeatureObjModel(IGCXSection xsection) : base(xsection)
        {
        }

        #endregion
        
        /// <summary>
        /// When user wants to start a new RoadStakeFeatureObjModel, in the case of SCS800 Survey command, then call ClearSelectedObj()
        /// But ClearSelectedObj typically should not clear the offset on the slope painting.
        /// </summary>
        public override void ClearSelectedObj()
        {
            // Clear Custm Start Point
            SetCustomStartPoint(null);            
            // Clear Custom End Point
            SetCustomEndPoint(null);
            // Clear the feature point
            SetFeaturePoint(null);
            // Clear Offset object and Offset value
            ApplyOffset(null);
        }
                
        /// <summary>
        /// Refreshing the Custom Segment upon change in custm start/end point
        /// </summary>
        protected override void RefreshCustomSegment()
        {
            // Without a working cross section the segment is left unchanged and the feature point
            // is not refreshed.
            if (WorkingXSection == null)
                return;

            // Rebuilt from the start and end points plus the offset and offset type each time
            // either point changes, so the segment and feature point always reflect the latest
            // values.
            customSegment = WorkingXSection.OffsetXSectionSegment(CustomStartPoint,
                                                                  CustomEndPoint,
                                                                  CustomSegmentOffset,
                                                                  CustomSegmentOffsetType);

            // Refresh Feature Point
            RefreshFeaturePoint(WorkingXSection);
        }

        /// <summary>
        /// Refreshes the FeaturePoint property
        /// </summary>
        /// <param name="xsection"></param>
        protected override void RefreshFeaturePoint(IGCXSection xsection)
        {
            // Cleared first so a missing segment leaves no stale feature point from an earlier
            // refresh.
            FeaturePoint = null;

            //No feature point if there is no custom segment
            if (customSegment == null)
                return;

            //The feature point is the first point of the custom segment
            LocationPoint featurePoint = new LocationPoint(customSegment.Point1.Location);
            // The feature point takes the custom start point's name, since it sits at the
            // segment's first point; a null or empty name becomes an empty string.
            featurePoint.Name = string.IsNullOrEmpty(CustomStartPoint.Name) ? string.Empty : CustomStartPoint.Name;

            FeaturePoint = featurePoint;
        }

        /// <summary>
        /// Sets the custom start point and refresh road segment.
        /// </summary>
        protected override void SetCustomStartPoint(IGCPoint customStartPoint)
        {
            // Base stores the point first, because RefreshCustomSegment reads CustomStartPoint.
            base.SetCustomStartPoint(customStartPoint);

            RefreshCustomSegment();
        }

        /// <summary>
        /// Sets the custom end point and refresh road segment.
        /// </summary>
        protected override void SetCustomEndPoint(IGCPoint customEndPoint)
        {
            // Base stores the point first, because RefreshCustomSegment reads CustomEndPoint.
            base.SetCustomEndPoint(customEndPoint);

            RefreshCustomSegment();
        }

        /// <summary>
        /// Creates a clone of this model including a clone of the road objects this model is using.
        /// </summary>
        /// <param name="newXSection"></param>
        /// <param name="model"></param>
        /// <returns>True if clone succeeds.</returns>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel model)
        {
            // The clone's segment is rebuilt against the new cross section rather than copied,
            // because the offset segment depends on that section's shape.
            if (!base.CreateRoadObjects(newXSection, ref model))
                return false;

            ((CustomSegmentRoadStakeFeatureObjModel)model).RefreshCustomSegment();

            return true;
        }

        /// <summary>
        /// Creates a copy of this model.
        /// </summary>
        /// <returns>A copy of this model.</returns>
        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            IStakeoutRoadModel model = new CustomSegmentRoadStakeFeatureObjModel(newXSection);
            // A failed object clone yields null rather than a half-built model.
            if(!CreateRoadObjects(newXSection, ref model))
                return null;
            return model;
        }

        /// <summary>
        /// Creates the map objects. 
        /// </summary>
        /// <param name="UI"></param>
        /// <param name="bSelection">Is this a selected point.</param>
        /// <returns></returns>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            // No map objects of its own; only the cross-section view gets the custom segment
            // drawing.
            return base.CreateMapObjects(gpsLoc, UI, bSelection);
        }

        /// <summary>
        /// Creates the XSect map objects.
        /// </summary>
        /// <param name="gpsLoc">As measured GPS location</param>
        /// <param name="UI">UI</param>
        /// <param name="bSelection">Is this a selected point.</param>
        /// <returns>Map object list of custom start/end point and the custom segment itself</returns>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            // The segment points are drawn in red, after the base objects, so they appear on top.
            List<IMapObject> objects = base.CreateXSecObjects(gpsLoc, UI, bSelection);

            MapLine lineObject = null;
            NLLocation stakeLoc;
            
            if (customSegment != null)
            {
                NLLocation mapPoint1;
                bool b1 = WorkingXSection.XSectionPlane.MapPointOntoXSection(customSegment.Point1.Location, out mapPoint1);
                // A point that does not map onto the section plane is passed on as an invalid
                // location rather than dropped, so the start and end markers always come as a
                // pair.
                NLLocation xsectPoint1 = b1 ? mapPoint1 : NLLocation.GetInvalidLoc();
                IMapObject startPointMapObj = CreateXSectionMapPointObject(xsectPoint1, Color.Red, bSelection, UI);
                objects.Add(startPointMapObj);

                NLLocation mapPoint2;
                bool b2 = WorkingXSection.XSectionPlane.MapPointOntoXSection(customSegment.Point2.Location, out mapPoint2);
                NLLocation xsectPoint2 = b2 ? mapPoint2 : NLLocation.GetInvalidLoc();
                IMapObject endPointMapObj = CreateXSectionMapPointObject(xsectPoint2, Color.Red, bSelection, UI);
                objects.Add(endPointMapObj);

                lineObject = CreateMapLineObject(xsectPoint1, xsectPoint2, Color.Red, true, UI.GetMapPenWidth(UIMapPenWidth.Medium) );
                objects.Add(lineObject);

                // A thin line from the stake location to the segment start shows the offset; slope
                // offsets are left out here.
                if (OffsetObj != null && OffsetObj.OffsetType != RoadStakeOffsetType.Slope)
                {
                    stakeLoc = GetFeatureStakeoutLocation(gpsLoc, bSelection);

                    NLLocation mapPoint;
                    // The mapping result is not checked here, unlike the segment points above.
                    WorkingXSection.XSectionPlane.MapPointOntoXSection(stakeLoc, out mapPoint);

                    lineObject = CreateMapLineObject(mapPoint, xsectPoint1, Color.Red, false, UI.GetMapPenWidth(UIMapPenWidth.Thin));
                    objects.Add(lineObject);
                }
            }
            else
            {
                // Until both points exist there is no segment, so only the points already chosen
                // are drawn.
                if (CustomStartPoint != null)
                {
                    NLLocation mapPoint;
                    bool b = WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomStartPoint.Location, out mapPoint);
                    NLLocation xsectPoint = b ? mapPoint : NLLocation.GetInvalidLoc();
                    IMapObject startPointMapObj = CreateXSectionMapPointObject(xsectPoint, Color.Red, bSelection, UI);
                    objects.Add(startPointMapObj);
                }
                if (CustomEndPoint != null)
                {
                    NLLocation mapPoint;
                    bool b = WorkingXSection.XSectionPlane.MapPointOntoXSection(CustomEndPoint.Location, out mapPoint);
                    NLLocation xsectPoint = b ? mapPoint : NLLocation.GetInvalidLoc();
                    IMapObject endPointMapObj = CreateXSectionMapPointObject(xsectPoint, Color.Red, bSelection, UI);
                    objects.Add(endPointMapObj);
                }
            }

            return objects;
        }

        /// <summary>
        /// Gets the RoadFeatureStake Point JOB_ROADWAY_FEATURE attribute to stake out
        /// </summary>
        /// <param name="measuredLoc">measured location.</param>
        /// <param name="stakeLoc">Location to stake.</param>
        /// <returns>Returns the job attribute.</returns>
        protected override JOB_ROADWAY_FEATURE GetRoadFeatureStakePtAttribute(NLLocation measuredLoc, NLLocation stakeLoc)
        {
            JOB_ROADWAY_FEATURE attrib = base.GetRoadFeatureStakePtAttribute(measuredLoc, stakeLoc);
            double slopeDist = 0.0;

            attrib.bIsSelectedFeature = false;
            attrib.bIsCenterNode = false;

            double endGrade;
            // The projected slope defaults to the custom segment's own slope; a slope offset
            // overrides it below.
            double slope = WorkingXSection.GetSegmentSlope(customSegment, 0.0, out endGrade);
            attrib.dFeatureProjSlope = slope;

            if (OffsetObj != null)
            {
                SlopeBasedRoadStakeOffsetObject slopeObj = OffsetObj as SlopeBasedRoadStakeOffsetObject;

                if (OffsetObj.OffsetType == RoadStakeOffsetType.Slope)
                {
                    attrib.dFeatureProjSlope = slopeObj.Slope;
                }

                // Slope distance is only recorded for a non-zero fixed horizontal offset;
                // otherwise it stays 0.
                if (OffsetObj.FixedHorizontalOffset != 0)
                {
                    //Get the slope distance between the staked location and the feature point
                    stakeLoc.SlopeDistance(FeaturePoint.Location, out slopeDist);                        
                }
            }
            attrib.dSlopeDistance = slopeDist;
            return attrib;
        }

        /// <summary>
        /// Replicates the report items from the calculated stakeout/measured values.
        /// </summary>
        /// <param name="featureGroup">The current report item group.</param>
        /// <param name="stakeLoc">The calculated stake location.</param>
        /// <param name="measuredLoc">The measured GPS location.</param>
        protected override void GetFeatureGroupReport(ref ReportGroupItem featureGroup,
                                                            NLLocation stakeLoc, NLLocation measuredLoc)
        {
            // add report item for road feature name
            JOB_ROADWAY_FEATURE roadFeature = 
                        (JOB_ROADWAY_FEATURE)GetStakedPtAttribute(PointAttributes.RoadFeature);
            NLSmartString value;
            
            NLSmartString labelFormat;
            // -9.99e27 marks "not computed"; ComputeStakeMarkingValues overwrites these through
            // ref only when it has a reference.
            double delta = NLConstants.NL_MISSING_DOUBLE; // assign a bogus value in case we don't have a reference point

            double markedOffset = delta; // assign a bogus value in case we don't have a reference point
            double guideLineElv = delta; // assign a bogus value in case we don't have a reference point
            double slopeDistance = delta; // assign a bogus value in case we don't have a reference point
            bool bMarked = false;  // Don't calculate markedOffset if do not have a reference point

            IDoubleFormatter dbl2Formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Signed2Digit);

            double vertOffset = roadFeature.dVertOffset;
            double topOfStakeElv = NLConstants.NL_MISSING_DOUBLE; // assign a bogus value in case we don't have a top of stake elevation

            if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
            {
                topOfStakeElv = ((JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv)).dTopOfStkElv;
            }

            // The target elevation includes the vertical offset, so a design z of 100.00 with a
            // 0.50 offset gives a target of 100.50.
            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z,
                                                             stakeLoc.z + vertOffset,
                                                             topOfStakeElv, // staking parameter
                                                             ref delta,
                                                             ref markedOffset,
                                                             ref bMarked,
                                                             ref guideLineElv);

            value = Formatters.Instance.GetStringFormatter(StringFormatTypes.NullTolerantString).
                ToString(NLSmartString.FromFixedText(FeaturePoint.Name));

            // Empty names are shown as the missing-value marker so the report row is never blank.
            if (value.IsEmpty())
                value = NLConstants.NL_MISSING_SMARTSTRING;

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_Feature, value);

            // Custom Segment section must be on
            value = Formatters.Instance.GetStringFormatter(StringFormatTypes.NullTolerantString).
                ToString(NLSmartString.FromFixedText(CustomStartPoint.Name));
            if (value.IsEmpty())
                value = NLConstants.NL_MISSING_SMARTSTRING;

            // Node 1 is the custom start point and node 2 the end point, matching the segment
            // direction.
            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_CustSegNodeFormat(NLSmartString.From(1)), value);

            value = Formatters.Instance.GetStringFormatter(StringFormatTypes.NullTolerantString).
                ToString(NLSmartString.FromFixedText(CustomEndPoint.Name));
            if (value.IsEmpty())
                value = NLConstants.NL_MISSING_SMARTSTRING;

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_CustSegNodeFormat(NLSmartString.From(2)), value);

            // The segment offset row appears only when an offset is set.
            if (CustomSegmentOffset != 0)
            {
                featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_ProjSlopeOffset, dbl2Formatter.ToString(CustomSegmentOffset));
            }

            double endGrade;
            // The slope picks its own grade formatter, so the signed two-digit formatter must be
            // restored before the elevation rows.
            double slope = WorkingXSection.GetSegmentSlope(customSegment, 0d, out endGrade);

            // format the slope
            dbl2Formatter = Formatters.Instance.GetDoubleFormatter(
                DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_ProjectedSlope, dbl2Formatter.ToString(slope));

            if (OffsetObj != null)
            {
                double staggeredSlope = 0.0;               
                if (OffsetObj.OffsetType == RoadStakeOffsetType.Slope)
                {
                    SlopeBasedRoadStakeOffsetObject slopeObj = OffsetObj as SlopeBasedRoadStakeOffsetObject;
                    staggeredSlope = slopeObj.Slope;

                    // update the format
                    dbl2Formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(staggeredSlope));

                    featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_OffsetSlope, dbl2Formatter.ToString(staggeredSlope));
                }

                if (OffsetObj.FixedHorizontalOffset != 0)
                {
                    // The distance row is added only when SlopeDistance reports success.
                    if (stakeLoc.SlopeDistance(FeaturePoint.Location, out slopeDistance))
                    {
                        dbl2Formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Unsigned2Digit);
                        featureGroup.AddItem(SCS900Strings.Lbl_SlopeDistance, dbl2Formatter.ToString(slopeDistance));
                    }
                }
            }

            dbl2Formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Signed2Digit);
            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_FeatureElev, dbl2Formatter.ToString(FeaturePoint.Location.z));

            featureGroup.AddItem(SCS900Strings.Lbl_RoadStaking_ProjectedElv, dbl2Formatter.ToString(stakeLoc.z));

            // Placing for a machine has no marked or guide-line elevation to report.
            if (StakeoutSettingArgs.StakePlacement.IntValue != (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)
            {
                // With no vertical offset the guide line is the marked elevation itself, hence the
                // different label.
                featureGroup.AddItem((vertOffset == 0 ? SCS900Strings.Lbl_RoadStaking_MarkedElev : SCS900Strings.Lbl_RoadStaking_GuideLineElv), dbl2Formatter.ToString(guideLineElv));
            }

            AddReportItemForCutFill(featureGroup, stakeLoc, measuredLoc);
        }

        /// <summary>
        /// The adjacent segment is not used; the offset location is always taken from the custom
        /// segment.
        /// </summary>
        protected override NLLocation GetAdjacentOffsetLocation(IGCSegment adjacentSeg, NLLocation xHorizOffsetLoc)
        {
          if (customSegment == null) 
          {
            return NLLocation.GetInvalidLoc();
          }

            // The offset location is projected onto the custom segment line at a right angle (π/2)
            // through the horizontal offset point.
            return GetIntersectXSectionLocation(customSegment.Point1.Location,
                                     customSegment.Point2.Location,
                                     xHorizOffsetLoc,
                                     Math.PI / 2);
        }
    }
}
