/*
 * Formats report group items for a staked road catch point, picking the content from a
 * display-option code. The one-location GetReportGroupItem covers the point name, offset/slope,
 * tolerance, the centerline or hinge inverse and the staked station/offset, and it passes stake
 * data to the two-location overload. Values come from the working cross-section and slope when
 * these exist, or from stored point attributes such as the hinge point for report-only models.
 * Several branches apply the same vertical nail offset, chosen from the catch-point stake method,
 * and any option not handled returns null. Static helpers at the end return the stake mark icons.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel
    {
        #region FormatReportGroupItem
        /// <summary>
        /// Returns null for any option not listed. It also returns null when an offset/slope case
        /// has no working cross-section, or when the staked station/offset case has no stored
        /// attribute, because those cases break out of the switch.
        /// </summary>
        public ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            switch (nDisplayOp)
            {
                // The name and description come from stored point attributes, not from
                // measuredLoc. Each is null when its attribute is absent.
                case (uint)StakeoutABPointPositionTaskData.DisplayDataOption_StakedPtName:
                    {
                        NLSmartString pointNameStr = (GetStakedPtAttribute(PointAttributes.Name) != null) ?
                            NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Name).ToString()) : null;
                        NLSmartString pointDescStr = (GetStakedPtAttribute(PointAttributes.Description) != null) ?
                            NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Description).ToString()) : null;
                        return CreateStakedPointNameGroupItem(pointNameStr, pointDescStr);
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope:
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope:
                    {
                        if (WorkingXSection == null)
                            break;
                        double dVOffsetToNail = 0.0;

                        // The None method has no vertical offset to the nail. VerticalSingle uses
                        // the single offset and any other method uses the dual offset.
                        if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            dVOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ?
                                StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                        // With a non-zero nail offset, only the elevation changes: it becomes the
                        // z of GetCutFillLoc for the measured location, while x and y stay as
                        // measured.
                        LocationPoint catchPoint = new LocationPoint(measuredLoc);
                        if (dVOffsetToNail != 0)
                        {
                            NLLocation catchPointVer;
                            catchPointVer = this.GetCutFillLoc(measuredLoc);
                            catchPoint = new LocationPoint(new NLLocation(catchPoint.Location.x, catchPoint.Location.y, catchPointVer.z));
                        }

                        // The point is named with the catch point abbreviation and passed to the
                        // storyboard report under the same option code that was requested.
                        NLSmartString lbl = SCS900Strings.Item_CatchPoint_Abbr;
                        catchPoint.Name = lbl.ToString();  
                        return nDisplayOp == (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope ?
                            GetStoryBoardReport(catchPoint, lbl, (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope) :
                            GetStoryBoardReport(catchPoint, lbl, (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope);

                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck:
                    {
                        // The point counts as in tolerance only when the stored cut/fill tolerance
                        // result is STAKEOUT_IN. This case casts that attribute directly, so it
                        // expects the attribute to be set.
                        bool bTolChk = ((JOB_CUTFILL_TOLERANCE)GetStakedPtAttribute(PointAttributes.CutFillTolerances)).eTolerance == jobReportTolerance.STAKEOUT_IN;
                        return new ReportGroupDataItem<bool>((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck,  
                            bTolChk ? SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance,
                               null, bTolChk);
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData:
                    {
                        // Stake data has no separate catch point here, so the measured location
                        // serves as both the catch point and the measured point.
                        return GetReportGroupItem(nDisplayOp, measuredLoc, measuredLoc);
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse:
                    {
                        ReportGroupItem inverseGroup;
                        NLLocation cntrLnLoc;
                        // A report-only model with no cross-section measures from the stored hinge
                        // point's easting, northing and elevation. Any other model measures from
                        // the working cross-section's centerline location. The group title names
                        // which reference was used.
                        if (ReportOnlyModel && WorkingXSection == null)
                        {
                            inverseGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse,
                                SCS900Strings.Value_PtToPtFormat(SCS900Strings.Lbl_Hinge, SCS900Strings.Item_CatchPoint_Abbr));
                            JOB_STAKEOUT_HINGEPT hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
                            cntrLnLoc = new NLLocation(hingePt.dHingePtE, hingePt.dHingePtN, hingePt.dHingePtElv);
                        }
                        else
                        {
                            inverseGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse,
                                SCS900Strings.Value_PtToPtFormat(SCS900Strings.Item_CenterLine, SCS900Strings.Item_CatchPoint_Abbr));
                            cntrLnLoc = WorkingXSection.GetCenterLineLocation();
                        }

                        // An invalid reference gives the titled group with no values in it.
                        if (!cntrLnLoc.IsValid())
                            return inverseGroup;

                        // Same nail-offset choice as the offset/slope case: the None method has
                        // no vertical offset, VerticalSingle uses the single offset, and every
                        // other method uses the dual offset.
                        double dVOffsetToNail = 0.0;
                        if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            dVOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ?
                                StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                        NLLocation tmpCatchPtLoc = measuredLoc;
                        if (dVOffsetToNail != 0)
                        {
                            NLLocation cutFillLoc = GetCutFillLoc(measuredLoc);
                            // As in the offset/slope case, only z is replaced, by the cut/fill
                            // elevation.
                            tmpCatchPtLoc = new NLLocation(tmpCatchPtLoc.x, tmpCatchPtLoc.y, cutFillLoc.z);
                        }

                        double catchPtAzimuth, catchPtDistance, catchPtSlope, catchPtVDist;
                        // Inverse returns the horizontal offset shown in the report, and also
                        // gives azimuth, distance, slope and vertical distance. The vertical
                        // offset, slope and slope distance stay at the missing value unless both
                        // locations are 3D.
                        double catchPtHOffset = cntrLnLoc.Inverse(tmpCatchPtLoc, out catchPtAzimuth, out catchPtDistance, out catchPtSlope, out catchPtVDist);
                        double dVOffset = NLConstants.NL_MISSING_DOUBLE;
                        double dPtSlope = NLConstants.NL_MISSING_DOUBLE;
                        double dSlopeDist = NLConstants.NL_MISSING_DOUBLE;
                        if (tmpCatchPtLoc.Is3d() && cntrLnLoc.Is3d())
                        {
                            dVOffset = catchPtVDist;
                            cntrLnLoc.SlopeDistance(tmpCatchPtLoc, out dSlopeDist);
                            // With a cross-section, both points are projected onto it and the
                            // slope follows the working slope's direction. Without one, a plane is
                            // built through the reference from the stored hinge azimuth and side.
                            // The reference is then taken as (0, its elevation) in that plane.
                            if (WorkingXSection != null)
                            {
                                NLLocation ptProj;
                                WorkingXSection.XSectionPlane.MapPointOntoXSection(tmpCatchPtLoc, out ptProj);
                                NLLocation cntrLnProj;
                                WorkingXSection.XSectionPlane.MapPointOntoXSection(cntrLnLoc, out cntrLnProj);

                                dPtSlope = NLMath.SlopeBetweenXSectionLoc(ptProj, cntrLnProj, m_WorkingSlope.IsLeftDirection());
                            }
                            else
                            {
                                JOB_STAKEOUT_HINGEPT hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
                                CPBasedXSectionPlane xsectPlane = new CPBasedXSectionPlane(cntrLnLoc, hingePt.dAzimuth, hingePt.bLeft);
                                NLLocation catchPtProj;
                                xsectPlane.MapPointOntoXSection(tmpCatchPtLoc, out catchPtProj);
                                dPtSlope = NLMath.SlopeBetweenXSectionLoc(catchPtProj, new NLLocation(0, cntrLnLoc.z), hingePt.bLeft);
                            }
                        }

                        IDoubleFormatter horizFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Horizontal);
                        inverseGroup.AddItem(SCS900Strings.Column_HorizOffset, horizFormatter.ToString(catchPtHOffset));
                        IDoubleFormatter vertFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Vertical);
                        inverseGroup.AddItem(SCS900Strings.Lbl_VOffset, vertFormatter.ToString(dVOffset));
                        // The slope formatter type is chosen from dPtSlope itself. The slope
                        // distance uses the horizontal formatter.
                        IDoubleFormatter slopeFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dPtSlope));
                        inverseGroup.AddItem(SCS900Strings.Slope_Prompt, slopeFormatter.ToString(dPtSlope));
                        inverseGroup.AddItem(SCS900Strings.Lbl_SlopeDistance, horizFormatter.ToString(dSlopeDist));
                        return inverseGroup;
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedStationOffset:
                    {
                        // With no stored measured station/offset, this case breaks to the final
                        // null.
                        if (GetStakedPtAttribute(PointAttributes.MeasuredStationOffset) == null)
                            break;
                        JOB_STATIONOFFSET stakedStaOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.MeasuredStationOffset);
                        ReportGroupItem stakedStaOffsetGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedStationOffset, null, null);
                        stakedStaOffsetGroup.AddItem(SCS900Strings.Lbl_StakedStation, FormatStation(stakedStaOffset.dStation));
                        IDoubleFormatter horizFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Horizontal);
                        stakedStaOffsetGroup.AddItem(SCS900Strings.Lbl_StakedOffset, horizFormatter.ToString(stakedStaOffset.dOffset));
                        return stakedStaOffsetGroup;
                    }
            }
            return null; 
          }
      
        #endregion

        #region FormatReportGroupItem using catch point and stake point
        /// <summary>
        /// Handles only stake data and returns null for every other option. It first adds a
        /// top-of-slope or toe-of-slope label. It then appends, in order, the design
        /// station/offset, the reference line station/offset, the elevation and the top of stake.
        /// Live models with a nail offset also get the nail elevation and nail height.
        /// </summary>
        public ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation catchPtLoc, NLLocation measuredLoc)
        {
            switch (nDisplayOp)
            {
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData:
                    {
                        ReportGroupItem stakeDataGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_StakeData);
                        if (ReportOnlyModel)
                        {
                            // For a report-only model, the slope value is the absolute stored
                            // hinge slope. The side comes from comparing the catch elevation plus
                            // the nail offset with the hinge elevation. Example: hinge z 100.0,
                            // catch z 99.8 and offset 0.3 give 100.1, which is above the hinge, so
                            // top of slope; an equal or lower value gives toe of slope.
                            JOB_STAKEOUT_HINGEPT hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
                            NLLocation hingePtLoc = new NLLocation(hingePt.dHingePtE, hingePt.dHingePtN, hingePt.dHingePtElv);

                            NLLocation tmpLoc = catchPtLoc;
                            double dVOffsetToNail = 0;
                            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            {
                                dVOffsetToNail = (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle) ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                            }
                            if (dVOffsetToNail != 0)
                            {
                                tmpLoc = new NLLocation(catchPtLoc.x, catchPtLoc.y, catchPtLoc.z + dVOffsetToNail);
                            }

                            double slope = System.Math.Abs(hingePt.dSlope);
                            // Value 1 selects the top-of-slope label and value 2 the toe-of-slope
                            // label below; toe is the default.
                            int slopeType = 2;

                            if (tmpLoc.z > hingePtLoc.z)
                                slopeType = 1;

                            IDoubleFormatter slopeFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                            switch (slopeType)
                            {
                                case 1:
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_TopOfSlopeFormat(slopeFormatter.ToString(slope))));
                                    }
                                    break;
                                case 2:
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_ToeOfSlopeFormat(slopeFormatter.ToString(slope))));
                                    }
                                    break;
                            }
                        }
                        else 
                        {
                            //Project catch point into xsection
                            NLLocation projPt = null;
                            // The catch point is projected into section coordinates and the nail
                            // offset is added to y, the section's vertical. If the projection or
                            // the slope intersection fails, no slope label is added, but the rest
                            // of the group still follows.
                            if (WorkingXSection.XSectionPlane.MapPointOntoXSection(catchPtLoc, out projPt))
                            {
                                double dVOffsetToNail = 0;
                                if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                                {
                                    dVOffsetToNail = (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle) ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                                }
                                if (dVOffsetToNail != 0)
                                {
                                    projPt = new NLLocation(projPt.x, projPt.y + dVOffsetToNail);
                                }
                                double slope;
                                SlopeType slopeType;
                                NLLocation intersectionPt;
                                // The intersection is taken in section coordinates on the
                                // offset-adjusted point and reports the slope value and its type.
                                if (m_WorkingSlope.IntersectingSlope(projPt, out slope, out slopeType, out intersectionPt))
                                {
                                    // The formatter type is chosen from the signed slope, before
                                    // the slope is made positive for display.
                                    IDoubleFormatter slopeFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                                    slope = System.Math.Abs(slope);

                                    // A cut slope is labelled top of slope; every other slope
                                    // type is labelled toe of slope.
                                    if (slopeType == SlopeType.CutSlope)
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_TopOfSlopeFormat(slopeFormatter.ToString(slope))));
                                    }
                                    else
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_ToeOfSlopeFormat(slopeFormatter.ToString(slope))));
                                    }
                                }
                            }
                        }
                        IDoubleFormatter horizFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Horizontal);
                        // This expects the design station/offset attribute to be present. The
                        // design offset row is left out when its offset is the missing value.
                        JOB_STATIONOFFSET catchPtStaOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.DesignStationOffset);
                        stakeDataGroup.AddItem(SCS900Strings.Lbl_DesignStation, FormatStation(catchPtStaOffset.dStation));
                        if (catchPtStaOffset.dOffset != NLConstants.NL_MISSING_DOUBLE)
                        {
                            stakeDataGroup.AddItem(SCS900Strings.Lbl_DesignOffset, horizFormatter.ToString(catchPtStaOffset.dOffset));
                        }
                        // Reference line rows are added only when a reference alignment exists,
                        // the lookup succeeds and it returns a station point. The last argument
                        // tells the lookup whether the reference line is an alignment.
                        if (GlobalData.HasReferenceAlignment)
                        {
                            double offset = NLConstants.NL_MISSING_DOUBLE;
                            StationPoint stationPoint = null;
                            if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(catchPtLoc, out stationPoint, out offset, GlobalData.ReferenceLineType == PolylineType.Alignment))
                            {
                                if (stationPoint != null)
                                {
                                    stakeDataGroup.AddItem(SCS900Strings.Lbl_RefLineStation, this.FormatStation(stationPoint.Station));
                                    stakeDataGroup.AddItem(SCS900Strings.Lbl_RefLineOffset, horizFormatter.ToString(offset));
                                }
                            }
                        }
                        IDoubleFormatter elevformatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Vertical);
                        // The value is always measuredLoc.z and only its label changes. It reads
                        // measured elevation when stakes are placed at the measured point, and
                        // ground elevation otherwise.
                        NLSmartString elevLabel = (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt) ? SCS900Strings.Lbl_MeasuredElev : SCS900Strings.Lbl_GroundElev;
                        stakeDataGroup.AddItem(elevLabel, elevformatter.ToString(measuredLoc.z));

                        if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                        {
                            JOB_TOPOFSTAKE_ELV stakeTopElev = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                            stakeDataGroup.AddItem(SCS900Strings.TopOfStake, elevformatter.ToString(stakeTopElev.dTopOfStkElv));
                        }
                        // Nail rows are added only for live models whose stake method is not None
                        // and whose nail offset is non-zero.
                        if (!ReportOnlyModel)
                        {
                            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != 
                                StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            {
                                double dSOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeMethod ==
                                    StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ? 
                                    StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                                if (dSOffsetToNail != 0)
                                {
                                    NLLocation loc;
                                    // The nail elevation is the z of GetCutFillLoc for the catch
                                    // point.
                                    loc = GetCutFillLoc(catchPtLoc);
                                    stakeDataGroup.AddItem(SCS900Strings.Lbl_NailElev, elevformatter.ToString(loc.z));
                                    if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                                    {
                                        JOB_TOPOFSTAKE_ELV topElev = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                                        // The height runs from the TopOfStake property down to the
                                        // nail. A negative result means the nail sits above the
                                        // stake top, so it is shown as a positive amount with the
                                        // above format. Example: top 101.2 and nail 101.5 give
                                        // -0.3, reported as 0.3 above.
                                        double nailHeight = TopOfStake - loc.z;
                                        if (nailHeight < 0)
                                        {
                                            NLSmartString str = SCS900Strings.Value_Above_NumFormat(elevformatter.ToString(-nailHeight));
                                            stakeDataGroup.AddItem(SCS900Strings.Lbl_NailHeight, str);
                                        }
                                        else
                                        {
                                            stakeDataGroup.AddItem(SCS900Strings.Lbl_NailHeight, elevformatter.ToString(nailHeight));
                                        }
                                    }
                                    else
                                    {
                                        // Without a stored stake top, the height is the nail
                                        // elevation minus the catch point elevation.
                                        stakeDataGroup.AddItem(SCS900Strings.Lbl_NailHeight, elevformatter.ToString(loc.z - catchPtLoc.z));
                                    }
                                }
                            }
                        }
                        return stakeDataGroup;
                    }
            }
            return null;
        }
        #endregion

        #region topmost mark
            /// <summary>
            /// Returns the stored bitmap resource as it is.
            /// </summary>
            private static NLSmartBitmap GetStakeMarkTopMarkIcon()
            {
                return SCS900Bitmaps.stakemark_nail_top;
            }

            private static NLSmartBitmap GetStakeMarkIcon()
            {
                return SCS900Bitmaps.stakemark_nail;
            }

            /// <summary>The diagram of a stake with its nail at the vertical offset, marked at the measured point.</summary>
            private static Bitmap DrawReportDiaWithOffset()
            {
                // Nothing is drawn here: the stored nail icon is returned, relying on
                // NLSmartBitmap being usable where a Bitmap is expected.
                return GetStakeMarkIcon();
            }

            /// <summary>The diagram of a stake with its nail at the vertical offset, marked from its top.</summary>
            private static Bitmap DrawReportDiaWithOffsetHinged()
            {
                // Returns the top-mark nail icon in the same way, with no drawing.
                return GetStakeMarkTopMarkIcon();
            }
            #endregion
    }
}
