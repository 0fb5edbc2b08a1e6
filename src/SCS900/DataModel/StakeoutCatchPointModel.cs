/*
 * Produces catch-point stakeout targets, staked-point attributes and report content for a
 * side-slope stakeout, on top of StakeoutSideSlopeDataModel. GetStakeoutLoc asks the feature for
 * the catch point derived from the current GPS location, and GenerateStakePtAttributes records
 * results for a measured catch point. CreateReportGroupItems then requests four display items
 * through GetReportGroupItem, which builds the tolerance, point-name, stake-data and
 * catch-point-to-hinge groups itself and leaves other options to the base class. Several members
 * pick a nail offset from the catch-point stake method: None gives zero, VerticalSingle the
 * single-stake setting, and any other method the dual-stake setting.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// This class represents a Stakeout CatchPoint Model
    /// </summary>
    public class StakeoutCatchPointModel : StakeoutSideSlopeDataModel, IPositionMapModel, IStakeoutCatchPointModel
    {
        /// <summary>
        /// Object constructor
        /// </summary>        
        /// <param name="stakeCatchFeature">The stakeout point line feature</param>
        /// <param name="stakeoutPoint">the design point to stakeout</param>
        /// <param name="isLineStakeout">is it currently a line stakeout workflow</param>
        public StakeoutCatchPointModel(IStakeoutPointLine stakeCatchFeature, IGCPoint stakeoutPoint, bool isLineStakeout)
            : base(stakeCatchFeature,stakeoutPoint,isLineStakeout)
        {
        }

        /// <summary>
        /// The target is whatever catch point the feature calculates from the given GPS location,
        /// with 0 passed as the second argument.
        /// </summary>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            return Feature.CalcCatchPoint(gpsLoc,0);
        }

        /// <summary>
        /// Format distance along baseline
        /// Converts to user's distance units and formats value according to user's preferences.
        /// </summary>
        /// <param name="dStation">distance along baseline   (m)</param>
        /// <returns>string of formatted station.</returns>
        public NLSmartString FormatStation(double dStation)
        {
            // Uses the formatter of the currently selected road station from the workflow
            // settings, so the output follows that station's display units rather than a fixed
            // format.
            return StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Formatter.ToString(dStation, false);
        }

        #region Override base for stakeout catch point requirements
        /// <summary>
        /// The four items are added in a fixed order, and that order is the order of the groups in
        /// the report; each one is built from the same measured location.
        /// </summary>
        protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
        {
            List<ReportGroupItem> grpItemList = new List<ReportGroupItem>();
            grpItemList.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_IN_TOLERANCE, measuredLoc));
            grpItemList.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME, measuredLoc));
            grpItemList.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA, measuredLoc));
            grpItemList.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_CATCH_POINT_TO_HINGE, measuredLoc));
            return grpItemList;
        }

        /// <summary>
        /// Generate the computed data from the staking
        /// </summary>
        /// <param name="model"></param>
        public void GenerateStakePtAttributes(IStakeoutMultiStakeCatchpointModel model)
        {
            // A null model is ignored and no attributes are generated.
            if (model != null)
            {
                // The measured catch point is recorded together with the target that
                // GetStakeoutLoc derives from that same location, so the two attribute sets stay
                // consistent.
                GenerateStakePtAttributes(model.MeasuredCatchPointLocation,GetStakeoutLoc(model.MeasuredCatchPointLocation));
                
                // Only batter rail models get an extra station/offset attribute, taken from the
                // rail's staking location rather than the measured catch point.
                if (model is BatterRailStakeCatchPointModel)
                {
                    JOB_STATIONOFFSET so = new JOB_STATIONOFFSET();
                    NLLocation planLoc = ((BatterRailStakeCatchPointModel)model).StakingLocation;
                    // The offset is the inverse distance from the design station location to the
                    // rail's plan location; the station itself comes from DesignStation and not
                    // from that location.
                    double offset = Feature.DesignStationLocation.Inverse(planLoc);
                    so.dStation = DesignStation;
                    // For a slope running left the inverse distance is negated, so the stored
                    // offset is negative on the left and positive on the right.
                    if (WorkingSlope != null && WorkingSlope.SlopeDirection == SlopeDirectionType.Left)
                    {
                        so.dOffset = -offset;
                    }
                    else
                    {
                        so.dOffset = offset;
                    }
                    // This is stored after the measured-point attributes are generated, so it is
                    // written last for batter rail models.
                    SetStakedPtAttribute(PointAttributes.DesignStationOffset, so);
                }
            }
        }

        /// <summary>
        /// Generate the computed data from the staking
        /// </summary>
        /// <param name="stkPoint"></param>
        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {
            // The base attributes are generated first; only afterwards is the design surface info
            // copied across.
            base.GenerateStakePtAttributes(stkPoint);

            // The copy happens only when the staked point carries design surface info, so a
            // missing value leaves the attribute as the base generation left it.
            if (stkPoint[PointAttributes.DesignSurfaceInfo] != null)
            {
                SetStakedPtAttribute(PointAttributes.DesignSurfaceInfo,stkPoint[PointAttributes.DesignSurfaceInfo]);
            }
        }
        /// <summary>
        /// Get the report group item
        /// </summary>
        /// <param name="nDisplayOp"></param>
        /// <param name="measuredLoc"></param>
        /// <returns></returns>
        public override ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            switch (nDisplayOp)
            {
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_IN_TOLERANCE:
                    {
                        // The result counts as in tolerance only when the stored tolerance equals
                        // STAKEOUT_IN; every other value is reported as out of tolerance. The
                        // CutFillTolerances attribute is cast with no null check, so it must
                        // already be set when this item is requested.
                        bool inTolerance = ((JOB_CUTFILL_TOLERANCE)GetStakedPtAttribute(PointAttributes.CutFillTolerances)).eTolerance == jobReportTolerance.STAKEOUT_IN;
                        // The boolean is kept as the item's data next to the message, so consumers
                        // can read the result without parsing the text.
                        return new ReportGroupDataItem<bool>(nDisplayOp, (inTolerance)?
                            SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance, null, inTolerance);
                    }
                case (uint) StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME:
                    {
                        // The name and description become fixed text; an attribute that is absent
                        // becomes null and is passed on as null.
                        NLSmartString pointName = GetStakedPtAttribute(PointAttributes.Name) != null? NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Name).ToString()) : null;
                        NLSmartString desc = GetStakedPtAttribute(PointAttributes.Description) != null? NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Description).ToString()) : null;

                        return CreateStakedPointNameGroupItem(pointName, desc);
                    }
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA:
                    // The measured location is passed as both the catch point and the measured
                    // location, so the stake data describes the measured point itself.
                    return GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA, measuredLoc, measuredLoc);
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_CATCH_POINT_TO_HINGE:
                    {
                        // The group header is created first so that it can be returned empty when
                        // no hinge is available.
                        ReportGroupItem grpItem = new ReportGroupItem(nDisplayOp,
                            SCS900Strings.Value_PtToPtFormat(SCS900Strings.Item_CatchPoint, SCS900Strings.Item_HingePoint), null);
                        // With an invalid hinge location the group keeps its title but has no
                        // rows.
                        if (!HingeLocation.IsValid())
                        {
                            return grpItem;
                        }

                        double vOffset = 0;
                        // None uses no nail offset; VerticalSingle takes the single-stake setting and
                        // every other method takes the dual-stake setting.
                        if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                        {
                            vOffset = (StakeoutCatchPointSettingWorkflowArgs.StakeMethod ==
                                       StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle)
                                ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                                : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                        }

                        // Use the nail elevation when the nail is offset from grade
                        NLLocation stakedLoc = measuredLoc;
                        // With a nonzero nail offset only the elevation is replaced, by the nail
                        // elevation from GetCutFillLoc, while x and y stay measured; for example a
                        // measured z of 100.00 and a nail z of 100.50 give a staked z of 100.50.
                        if (vOffset != 0)
                        {
                            NLLocation nailLoc = GetCutFillLoc(measuredLoc);
                            stakedLoc = new NLLocation(stakedLoc.x, stakedLoc.y, nailLoc.z);
                        }

                        double deltaElev;
                        // The return value gives the horizontal offset to the hinge; only the
                        // elevation difference is kept from the out parameters and the other
                        // outputs are discarded.
                        double horizOffset = stakedLoc.Inverse(HingeLocation, out _, out _, out _, out deltaElev);
                        // These stay at the missing-value sentinel unless both points are 3D, and
                        // are still passed to the formatters in that case.
                        double vertOffset = NLConstants.NL_MISSING_DOUBLE;
                        double slope = NLConstants.NL_MISSING_DOUBLE;
                        double slopeDist = NLConstants.NL_MISSING_DOUBLE;
                        if (stakedLoc.Is3d() && HingeLocation.Is3d())
                        {
                            vertOffset = deltaElev;
                            HingeLocation.SlopeDistance(stakedLoc, out slopeDist);
                            // The slope is measured between the two points in cross-section
                            // coordinates, with the side taken from the working slope's direction.
                            NLLocation stakedXSLoc = Feature.PlanLocToXS(stakedLoc);
                            NLLocation hingeXSLoc = Feature.PlanLocToXS(HingeLocation);
                            slope = NLMath.SlopeBetweenXSectionLoc(stakedXSLoc, hingeXSLoc, WorkingSlope.IsLeftDirection());
                        }

                        // Rows are added in a fixed order: horizontal offset, vertical offset to
                        // thousandths, slope, then slope distance.
                        IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DIST_DEFAULT);
                        grpItem.AddItem(SCS900Strings.Column_HorizOffset, formatter.ToString(horizOffset));
                        formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DIST_THOUSANDTHS_MANDATORY);
                        grpItem.AddItem(SCS900Strings.Lbl_VOffset, formatter.ToString(vertOffset));
                        // The grade formatter type is chosen from the slope value itself, so the
                        // display style can change with that value.
                        formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                        grpItem.AddItem(SCS900Strings.Slope_Prompt, formatter.ToString(slope));
                        formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DIST_DEFAULT);
                        grpItem.AddItem(SCS900Strings.Lbl_SlopeDistance, formatter.ToString(slopeDist));
                        return grpItem;
                    }
                default:
                    // Any display option not handled here is built by the base class.
                    return base.GetReportGroupItem(nDisplayOp, measuredLoc);
            }
        }
        /// <summary>
        /// Get the report group item
        /// </summary>
        /// <param name="nDisplayOp"></param>
        /// <param name="catchPtLoc"></param>
        /// <param name="measuredLoc"></param>
        /// <returns></returns>
        public ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation catchPtLoc, NLLocation measuredLoc)
        {
            // Only the stake data option is handled here; any other option falls through to the
            // null return at the end.
            switch (nDisplayOp)
            {
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA:
                    ReportGroupItem grpItem =
                        new ReportGroupItem(nDisplayOp,SCS900Strings.Lbl_StakeData, null);

                    // The origin point and its direction rows appear only for point stakeout, not
                    // for line stakeout.
                    if (!IsLineStakeout)
                    {
                        grpItem.AddItem(SCS900Strings.Lbl_OriginPt, NLSmartString.FromFixedText(StakeoutPoint.Name));

                        // Both branches format HingeAzimuth; only the formatter and the label
                        // differ, depending on whether the user's direction unit is mils azimuth.
                        if (Map.MainMapClass.theGUISettings.AngleDirectionUnit == DirectionsUnits.MilsAz)
                        {
                            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LABEL_MIL);
                            grpItem.AddItem(SCS900Strings.Lbl_OriginAzimuth, formatter.ToString(HingeAzimuth));
                        }
                        else
                        {
                            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LABEL_BEARING);
                            grpItem.AddItem(SCS900Strings.Lbl_OriginBearing, formatter.ToString(HingeAzimuth));
                        }
                    }

                    // The slope row is left out when GetSlopeReportItem finds no cross-section
                    // location or no slope intersection.
                    ReportItem slopeItem = GetSlopeReportItem(catchPtLoc);
                    if (slopeItem != null)
                    {
                        grpItem.AddItem(slopeItem);
                    }                                        
                    
                    AddStationInfoToReport(grpItem, true, catchPtLoc);
                    IDoubleFormatter formatter1 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DIST_THOUSANDTHS_MANDATORY);
                    // Only the label depends on the stake placement setting: measured elevation
                    // for tMeasuredPt, ground elevation otherwise; the value shown is the measured
                    // z either way.
                    NLSmartString lbl =
                        (StakeoutSettingArgs.StakePlacement.IntValue == (int) StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)?
                        SCS900Strings.Lbl_MeasuredElev:SCS900Strings.Lbl_GroundElev;
                    
                    grpItem.AddItem(lbl, formatter1.ToString(measuredLoc.z));

                    // The top-of-stake row is added only when that attribute has been recorded.
                    if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                    {
                        JOB_TOPOFSTAKE_ELV tos = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                        grpItem.AddItem(SCS900Strings.TopOfStake, formatter1.ToString(tos.dTopOfStkElv));
                    }
                    // If stake nail is specified and is above or below grade show offset        
                    if (!ReportOnlyModel &&
                        StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                    {
                        // The nail rows are skipped for report-only models and when the stake
                        // method is None.
                        double vOffset = (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == 
                                          StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle)          // Methods where we store nail v offset settings
                            ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue    // Contextual offset for the specific method
                            : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                        if (vOffset != 0)
                        {
                            NLLocation nailLoc = GetCutFillLoc(catchPtLoc);// get the final grade location for this nail
                            grpItem.AddItem(SCS900Strings.Lbl_NailElev, formatter1.ToString(nailLoc.z));

                            if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                            {
                                // The height is top of stake minus nail elevation. A negative
                                // result means the nail is above the top of stake and is shown as
                                // a positive value in the "above" format: a top of 101.20 and a
                                // nail at 101.50 give -0.30, shown as 0.300 above.
                                double dHeight = TopOfStake - nailLoc.z;
                                if (dHeight < 0)
                                {
                                    grpItem.AddItem(SCS900Strings.Lbl_NailHeight, SCS900Strings.Value_Above_NumFormat(formatter1.ToString(-dHeight)));
                                }
                                else
                                {
                                    grpItem.AddItem(SCS900Strings.Lbl_NailHeight, formatter1.ToString(dHeight));
                                }
                            }
                            else
                            {
                                // Without a top of stake, the signed nail height is taken relative
                                // to the catch point instead: a nail at 100.25 over a catch point
                                // at 100.00 shows 0.250.
                                grpItem.AddItem(SCS900Strings.Lbl_NailHeight, formatter1.ToString(nailLoc.z - catchPtLoc.z));
                            }
                        }
                    }
                    return grpItem;
            }

            // Reached for every display option other than stake data.
            return null;
        }


        /// <summary>
        /// Get the slope used at the given location
        /// </summary>
        /// <returns></returns>
        public double SlopeUsed(NLLocation gpsLoc)
        {
            // The missing-value sentinel is returned when there is no working slope or when no
            // ground intersection is found.
            double slope = NLConstants.NL_MISSING_DOUBLE;
            if (WorkingSlope == null)
            {
                return slope;
            }

            NLLocation xsLoc = Feature.PlanLocToXS(gpsLoc);
            double hOffsetToNail = 0;
            // The offset uses the same single- and dual-stake nail settings as the report code,
            // with None giving zero.
            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
            {
                hOffsetToNail = (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle)
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                    : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
            }

            if (hOffsetToNail != 0)
            {
                // The test point shifts only the cross-section y by the offset, so a point at
                // (12.0, 98.0) with an offset of 0.5 becomes (12.0, 98.5); the slope is then taken
                // where that point meets the ground.
                NLLocation testPoint = new NLLocation(xsLoc.x, xsLoc.y + hOffsetToNail);   // Slope intersection test out from catchpoint
                NLLocation slopeIntersect;
                if (WorkingSlope.SlopeXGround(testPoint, out slopeIntersect))
                {
                    // testPoint is reused as the out parameter for the plan location, which is not
                    // used afterwards.
                    WorkingSlope.IntersectingSlope(slopeIntersect, out slope, out SlopeType slopeType, out testPoint);
                }
            }
            else if (WorkingSlope.SlopeXGround(xsLoc, out gpsLoc))            
            {
                // With no nail offset the catch point itself is intersected with the ground;
                // gpsLoc is reused to hold the intersection and then the plan location, neither of
                // which is returned.
                WorkingSlope.IntersectingSlope(gpsLoc, out slope, out SlopeType slopeType, out gpsLoc);     // Distance offset to Nail is not used, return geometric slope
            }

            // If the intersection fails, the sentinel set at the start is returned unchanged.
            return slope;
        }

        /// <summary>
        /// Returns a header-only ReportGroupItem, typed as ReportItem, whose title states the slope
        /// as top of slope or toe of slope; it returns null when there is no cross-section location
        /// or the slope does not intersect.
        /// </summary>
        protected ReportItem GetSlopeReportItem(NLLocation measuredLoc)
        { 
            IDoubleFormatter dblFormatter=null;
            NLLocation catchPtLoc = Feature.PlanLocToXS(measuredLoc);

            if (catchPtLoc != null)
            {
                double slope;
                SlopeType slopeType;
                NLLocation planLocOnSlope;

                if (WorkingSlope.IntersectingSlope(catchPtLoc, out slope, out slopeType, out planLocOnSlope))
                {
                    // The formatter is chosen from the signed slope before the absolute value is
                    // taken, so a slope of -0.5 selects its format from -0.5 but is displayed as
                    // 0.5.
                    dblFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                    slope = System.Math.Abs(slope);

                    // A cut slope is labelled top of slope; any other slope type is labelled toe
                    // of slope.
                    if (slopeType == SlopeType.CutSlope)
                    {
                        return new ReportGroupItem(0, SCS900Strings.Lbl_TopOfSlopeFormat(dblFormatter.ToString(slope)), null);
                    }
                    else
                    {
                        return new ReportGroupItem(0, SCS900Strings.Lbl_ToeOfSlopeFormat(dblFormatter.ToString(slope)), null);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Generate the report diagram
        /// </summary>
        /// <param name="report"></param>
        /// <param name="measuredLoc"></param>
        protected override void GenerateReportDiagram(Report report, NLLocation measuredLoc)
        {
            // No diagram is added for report-only models, when no nail is used, or when the chosen
            // method's nail offset is zero.
            GetReportBitmapHandler bmpHandler = null;
            // No diagram is added for report-only models, with no nail, or when the stake method's
            // nail offset is zero.
            if (ReportOnlyModel || StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.None
                || (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail).DoubleValue == 0)
            {
                return;
            }

            // The placement setting is read once here and captured by the delegate, so the bitmap
            // follows the value at the time the diagram is added.
            StakeoutSettingArgs.StakeMarkingTypes eType = (StakeoutSettingArgs.StakeMarkingTypes)StakeoutSettingArgs.StakePlacement.IntValue;            
            if (bmpHandler == null)
                bmpHandler = delegate {
                    // A StakeLine placement shows the nail-top bitmap; every other placement shows
                    // the plain nail bitmap.
                    return (eType == StakeoutSettingArgs.StakeMarkingTypes.StakeLine) ? SCS900Bitmaps.stakemark_nail_top : SCS900Bitmaps.stakemark_nail; };
            report.AddDiagram(bmpHandler);
        }
        #endregion Override base for stakeout catch point requirements

    }
}
