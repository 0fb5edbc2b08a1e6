/*
 * Stakes a catch point with a second stake set off from it. The staking location is the measured
 * catch point moved along the hinge azimuth by the configured lateral offset. The class builds
 * report groups that compare the GPS position with the catch point, draws the plan-map lines and
 * points, and checks the horizontal tolerance against that location. GenerateReport also changes
 * state: when no working catch point exists, it creates one from the GPS position and picks the
 * slope type that colours the map. It also stores the horizontal offset that
 * GenerateExtraLogInformation later writes to the log.
 */
using System.Collections.Generic;
using System.Drawing;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public class DualStakeCatchPointModel :BaseMultiStakeCatchPointModel
    {
        /// <summary>
        /// Last horizontal distance from the GPS position to the reference location, set by
        /// GenerateReport. It stays missing until a report has been built with a valid measured
        /// point, and that missing value is what the log shows.
        /// </summary>
        double CurrentHorizontalOffsets = NLConstants.NL_MISSING_DOUBLE;
        /// <summary>
        /// Slope type of the edge nail, chosen in GenerateReport when the working catch point is
        /// created. CreateMapObjects reads it only to colour the hinge line.
        /// </summary>
        private SlopeType mEdgeNailType = SlopeType.FillSlope;

        public DualStakeCatchPointModel(IStakeoutCatchPointModel catchPtModel, NLLocation measuredLoc, IXSectionPlane xPlane)
            : base(catchPtModel, measuredLoc, xPlane)
        {
        }

        public override Brimeto.Notelib.NLLocation StakingLocation
        {
            get
            {
                // Without a working catch point that has a valid measured point, the result is an
                // invalid location, so callers must test it with IsValid before using it.
                if (m_WorkingCatchPoint == null || (m_WorkingCatchPoint.IsValidMeasuredPoint() == false))
                {
                    return NLLocation.GetInvalidLoc();
                }

                // Moves the measured point in 2D along the hinge azimuth by the dual lateral
                // offset setting; with an offset of 2.0 the stake lies 2.0 linear units from the
                // measured point in the hinge direction.
                return m_WorkingCatchPoint.MeasuredLoc.Traverse2D(RefCatchPointModel.HingeAzimuth,
                                                                StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset.DoubleValue);
            }
        }

        public override Report GenerateReport(NLLocation gpsLoc)
        {
            Report   report   = base.GenerateReport(gpsLoc);
            
            double verticalOffset = NLConstants.NL_MISSING_DOUBLE;
            double horizontalOffsetToCatPoint = NLConstants.NL_MISSING_DOUBLE;

            ReportGroupItem catPointOffsetInfo = null;
            IDoubleFormatter df = null;

            if (m_WorkingCatchPoint == null)
            {
                report.AddGroupItem(RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, gpsLoc));
            }
            else
            {
                report.AddGroupItem(RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, m_WorkingCatchPoint.MeasuredLoc, gpsLoc));
                if (m_WorkingCatchPoint.IsValidMeasuredPoint())
                {
                    NLLocation loc = m_WorkingCatchPoint.MeasuredLoc;
                    // For the vertical dual method with a nonzero vertical offset to the nail,
                    // offsets are measured to the catch point location instead of the measured
                    // location.
                    if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalDual
                      && StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue != 0.0)
                        {
                            loc = m_WorkingCatchPoint.CatchPointLoc;
                        }
                    
                        // Inverse returns the horizontal distance and passes the vertical
                        // difference out. The stored copy is what the extra log information
                        // reports.
                        horizontalOffsetToCatPoint = gpsLoc.Inverse(loc, out _, out _, out _, out verticalOffset);
                        CurrentHorizontalOffsets = horizontalOffsetToCatPoint;
                        // A vertical offset only has meaning when both locations carry an
                        // elevation, so otherwise it is reset to missing before formatting.
                        if (!loc.Is3d() || !gpsLoc.Is3d())
                        {
                            verticalOffset = NLConstants.NL_MISSING_DOUBLE;
                        }
                        gpsLoc.SlopeDistance(loc, out double  catPtslopeDistance);
                    
                        df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UNIT_LINEAR);
                        catPointOffsetInfo = new ReportGroupItem(65536u, SCS900Strings.Lbl_MeasurementToCatchPt);
                        catPointOffsetInfo.AddItem(SCS900Strings.Column_HorizOffset, df.ToString(horizontalOffsetToCatPoint));
                        df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UNIT_LINEAR);
                        catPointOffsetInfo.AddItem(SCS900Strings.Lbl_VOffset, df.ToString(verticalOffset));
                        df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UNIT_LINEAR);
                        catPointOffsetInfo.AddItem(SCS900Strings.Lbl_SlopeDistance, df.ToString(catPtslopeDistance));
                        report.AddGroupItem(catPointOffsetInfo);
                }
            }

            // The catch point inverse group uses the working catch point if there is one, falling
            // back to the GPS position before the point is captured.
            report.AddGroupItem(RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse, (m_WorkingCatchPoint == null ? gpsLoc : m_WorkingCatchPoint.MeasuredLoc)));
            if (m_WorkingCatchPoint == null)
            {
                report.AddGroupItem(RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope, gpsLoc));
                report.AddGroupItem(RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope, gpsLoc));
            }
            else
            {
                report.AddGroupItem(RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope,
                                                                          m_WorkingCatchPoint.MeasuredLoc));
                report.AddGroupItem(RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope,
                                                                          m_WorkingCatchPoint.MeasuredLoc));
            }

            // Runs after the report groups are added, so the first report without a working point
            // still shows GPS-based values. Later reports use the working point created here from
            // the GPS x and y and the cut/fill elevation.
            if (m_WorkingCatchPoint == null)
            {
                NLLocation vpLoc = new NLLocation(gpsLoc.x, gpsLoc.y, RefCatchPointModel.GetCutFillLoc(gpsLoc).z);
                m_WorkingCatchPoint = new StakedCatchPointLocation(MeasuredCatchPointLocation, vpLoc);
                mEdgeNailType = RefCatchPointModel.WorkingSlope.SlopeType;
                // The starting slope type is refined only for a real, stable slope and only when
                // the GPS position maps onto the cross section; otherwise None or UnStable is kept
                // for the map colour.
                if (mEdgeNailType != SlopeType.None && mEdgeNailType != SlopeType.UnStable)
                {
                    if (XPlane.MapPointOntoXSection(gpsLoc, out NLLocation pt))
                    {
                        RefCatchPointModel.WorkingSlope.IntersectingSlope(pt, out _, out mEdgeNailType, out _);
                    }
                }
            }

            // The nail diagram is added only for the vertical dual method with a nonzero vertical
            // offset to the nail. The stake-line placement gets the top-view image.
            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalDual) return report;
            if (StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue == 0) return report;
            if (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.StakeLine)
            {
                report.AddDiagram(() =>  SCS900Bitmaps.stakemark_nail_top);
            }
            else
            {
                report.AddDiagram(() => SCS900Bitmaps.stakemark_nail);
            }

            return report;
        }

        /// <summary>
        /// Logs the configured lateral offset with its unit next to the last horizontal offset from
        /// GenerateReport.
        /// </summary>
        public override void GenerateExtraLogInformation(Report report)
        {
            ReportGroupItem group = new ReportGroupItem();
            group.AddItem(SCS900Strings.Lbl_LatOffset_To_RefStake, StakeoutCatchPointSettingWorkflowArgs.StakeCPDualLateralOffset.ValueWithUnit);
            group.AddItem(SCS900Strings.Lbl_LateralOffsetToRefStake, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UNIT_LINEAR).ToString(CurrentHorizontalOffsets));
            report.AddGroupItem(group);
        }

        /// <summary>
        /// Starts with the reference model's own plan objects, then adds the dual-stake geometry
        /// only once a working catch point with a valid catch point location exists.
        /// </summary>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            MapLine          mapLine;
            MapPoint         mapPt;
            Icon             ic;
            List<IMapObject> mapObjects = new List<IMapObject>();
          
            if (RefCatchPointModel != null)
            {
                foreach (IMapObject obj in ((IPositionMapModel)RefCatchPointModel).GetPlanMapObjects(gpsLoc, UI))
                {
                    mapObjects.Add(obj);
                }
            }
            if (m_WorkingCatchPoint != null && m_WorkingCatchPoint.CatchPointLoc.IsValid())
            {
                double distFromCP = m_WorkingCatchPoint.CatchPointLoc.Inverse(StakingLocation, out _);

                // Gray is used for any ordinary slope, red when no slope was found, and blue for
                // an unstable slope.
                Color clr = Color.Gray;
                if (mEdgeNailType == SlopeType.None)
                {
                    clr = Color.Red;
                }
                else if (mEdgeNailType == SlopeType.UnStable)
                {
                    clr = Color.Blue;
                }

                // Intersects the hinge line, running along the hinge azimuth, with a line through
                // the catch point turned a quarter turn from it. Mod2PI wraps that angle into one
                // revolution. crossLoc is where the catch point projects square onto the hinge
                // line.
                NLMath.LineXLine(RefCatchPointModel.HingeLocation, RefCatchPointModel.HingeAzimuth, 
                                 m_WorkingCatchPoint.CatchPointLoc, NLMath.Mod2PI(RefCatchPointModel.HingeAzimuth + NLMath.HalfPI), out NLLocation crossLoc);
                // The coloured line runs from the hinge to that crossing, and the green line joins
                // the catch point to the offset stake.
                mapLine = CreateMapLineObject(RefCatchPointModel.HingeLocation, crossLoc, clr, true, UI.GetMapPenWidth(UIMapPenWidth.LARGE));  
                mapObjects.Add(mapLine);

                mapLine = CreateMapLineObject(m_WorkingCatchPoint.CatchPointLoc, StakingLocation, Color.LightGreen, true, UI.GetMapPenWidth(UIMapPenWidth.LARGE));
                mapObjects.Add(mapLine);

                mapPt = CreatePlanMapPointObject(m_WorkingCatchPoint.CatchPointLoc, Color.Black, false, UI);
                mapObjects.Add(mapPt);
                
                ic = UI.GetGUISettings().GetJobPointIcon(jobPointRecType.JOB_REC_TYPE_SLIGHT_RIGHT_OF_GRADE, jobDataGroup.JOB_DATA_GRP_1);
                mapPt = CreatePlanMapPointObject(crossLoc, string.Empty, ic, false, UI);
                mapObjects.Add(mapPt);

                mapPt = CreatePlanMapPointObject(StakingLocation, Color.LightGreen, true, UI);
                
                // The staking point is labelled with its horizontal distance from the GPS
                // position, formatted by the horizontal formatter, only when both locations are
                // valid.
                if (gpsLoc != null && gpsLoc.IsValid() && StakingLocation.IsValid())
                {
                    distFromCP = gpsLoc.Inverse(StakingLocation);
                    mapPt.Name = StakeoutCatchPointSettingWorkflowArgs.HFormatter.ToString(distFromCP).ToString();
                }
                mapObjects.Add(mapPt);
            }
            return mapObjects;
        }

        /// <summary>
        /// Only the horizontal distance decides the result, with a strict less-than: with a 0.05
        /// tolerance, 0.03 is in tolerance and 0.05 is not. An invalid GPS position always reports
        /// out of tolerance.
        /// </summary>
        protected override ReportGroupItem GetInToleranceReport(NLLocation gpsLoc)
        {
            bool isInTolerance = false;
            if (gpsLoc.IsValid())
            {
                double dist = NLConstants.NL_MISSING_DOUBLE;
                double deltaZ = NLConstants.NL_MISSING_DOUBLE;

                // Before a catch point is captured, the target is the reference model's stakeout
                // location for the current GPS position rather than the offset stake.
                NLLocation stakingLoc = m_WorkingCatchPoint != null ? StakingLocation : ((IStakeoutModel) RefCatchPointModel).GetStakeoutLoc(gpsLoc);
                dist = gpsLoc.Inverse(stakingLoc);
                if (stakingLoc.Is3d() && gpsLoc.Is3d())
                    gpsLoc.VerticalDistance(stakingLoc, out deltaZ);
                
                isInTolerance = (dist < StakeoutSettingArgs.HorizontalTolerance.DoubleValue);
            }
            return new ReportGroupDataItem<bool>((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck, 
                                                            isInTolerance ? SCS900Strings.Msg_StakeLocationInTolerance
                                                                          : SCS900Strings.Msg_StakeLocationOutOfTolerance, null, isInTolerance);
        }
    }
}
