/*
 * Stakes the inner and outer batter rails beside a measured catch point on a cut or fill slope,
 * and builds the report, log entries, plan-map graphics and horizontal tolerance check for the
 * rail chosen by railState. CalculateCatchPointLocation runs first: it sets m_WorkingCatchPoint
 * and pSlopeType. CalculateRailLocations then needs that working point with a valid 3D measured
 * location; it copies the current results into the previous* fields before it recomputes them.
 * StakingLocation and the map graphics read the new results. DesignRailLocation, the deviation
 * line and the tolerance check read the copy taken before the latest calculation, and
 * RestorePreviousState copies it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel {
    /// <summary>
    /// RefCatchPointModel, XPlane, m_WorkingCatchPoint and MeasuredCatchPointLocation come from the
    /// base class, and every calculation here depends on them.
    /// </summary>
    public class BatterRailStakeCatchPointModel : BaseMultiStakeCatchPointModel {
        /// <summary>
        /// Selects which rail most outputs refer to; every check here compares with InnerRail, so
        /// any other value is treated as the outer rail.
        /// </summary>
        public enum BatterRailStakeType {
            InnerRail,
            OuterRail
        }

        /// <summary>
        /// Marks doubles that have not been calculated yet; every result field starts with it, so
        /// reports show this value until a calculation or report fills the field in.
        /// </summary>
        const double InvalidValue = NLConstants.NL_MISSING_DOUBLE;

        /// <summary>
        /// Only forwards to the base class; the rail state starts as InnerRail and all rail results
        /// start invalid.
        /// </summary>
        public BatterRailStakeCatchPointModel(IStakeoutCatchPointModel catchPtModel, NLLocation measuredLoc, IXSectionPlane xPlane)
            : base(catchPtModel, measuredLoc, xPlane) {

        }

        /// <summary>
        /// Stakeout rail type (inner or outer)
        /// </summary>
        BatterRailStakeType railState = BatterRailStakeType.InnerRail;
        public BatterRailStakeType StakeState {
            get {
                return railState;
            }
        }

        /// <summary>
        /// Only switches the state and recalculates nothing; the next CalculateRailLocations call
        /// reads the new state to decide how offset and width are taken.
        /// </summary>
        public void ChangeRailState(BatterRailStakeType eType) {
            railState = eType;
        }

        /// <summary>
        /// Set by CalculateCatchPointLocation. CutSlope selects the cut formulas in
        /// CalculateRailLocations, and any other value, None included, takes the fill path. It also
        /// picks the map line colour.
        /// </summary>
        SlopeType pSlopeType = SlopeType.None;
        /// <summary>
        /// Current rail results, rewritten by each successful CalculateRailLocations.
        /// </summary>
        NLLocation pInnerRailLoc = NLLocation.GetInvalidLoc();
        NLLocation pOuterRailLoc = NLLocation.GetInvalidLoc();
        double innerOffset = InvalidValue;
        double railWidth = InvalidValue;
        double hingeAzimuth = InvalidValue;
        double innerGuideNailSlopeDist = InvalidValue;
        /// <summary>
        /// Copy of the current results taken by SavePreviousState at the start of each rail
        /// calculation; it also serves as the design location for deviation and tolerance.
        /// </summary>
        NLLocation previousRailLoc = NLLocation.GetInvalidLoc();
        NLLocation previousOuterRailLoc = NLLocation.GetInvalidLoc();
        double previousInnerOffset = InvalidValue;
        double previousRailWidth = InvalidValue;
        double previousHingeAzimuth = InvalidValue;
        double previousInnerGuideNailSlopeDist = InvalidValue;
        /// <summary>
        /// Filled only by GenerateReport for the rail being staked and read by
        /// GenerateExtraLogInformation, so a rail that was never reported logs InvalidValue.
        /// </summary>
        double innerGuideNailHeight = InvalidValue;
        double outerGuideNailHeight = InvalidValue;

        /// <summary>
        /// Restore previously calculated values,
        /// reversing the changes made in CalculateRailLocations()
        /// </summary>
        public void RestorePreviousState() {
            // Copies back the six saved fields; pSlopeType and the guide nail heights are left as
            // they are. The copy is unchanged, so calling this twice gives the same result.
            pInnerRailLoc = previousRailLoc;
            pOuterRailLoc = previousOuterRailLoc;
            innerGuideNailSlopeDist = previousInnerGuideNailSlopeDist;
            innerOffset = previousInnerOffset;
            railWidth = previousRailWidth;
            hingeAzimuth = previousHingeAzimuth;
        }

        /// <summary>
        /// The location of the design staking location (inner rail or outer rail)
        /// </summary>
        public NLLocation DesignRailLocation {
            get {
                // Returns the rail location as it stood before the latest CalculateRailLocations
                // call, which may be the invalid location or a 2D one.
                switch (railState) {
                    case BatterRailStakeType.InnerRail:
                        if (previousRailLoc == null || (previousRailLoc.Is3d() == false)) {
                            NLLocation.GetInvalidLoc();
                        }
                        return previousRailLoc;

                    default:
                        if (previousOuterRailLoc == null || (previousOuterRailLoc.Is3d() == false)) {
                            NLLocation.GetInvalidLoc();
                        }
                        return previousOuterRailLoc;
                }
            }
        }

        /// <summary>
        /// The location of the rail being staked.
        /// </summary>
        public override NLLocation StakingLocation {
            get {
                // Returns the rail location from the latest calculation for the current state.
                switch (railState) {
                    case BatterRailStakeType.InnerRail:
                        if (pInnerRailLoc == null || (pInnerRailLoc.Is3d() == false)) {
                            NLLocation.GetInvalidLoc();
                        }
                        return pInnerRailLoc;
                    default:
                        if (pOuterRailLoc == null || (pOuterRailLoc.Is3d() == false)) {
                            NLLocation.GetInvalidLoc();
                        }
                        return pOuterRailLoc;
                }
            }
        }

        /// <summary>
        /// The location of the point on the 3D surface.
        /// </summary>
        public NLLocation CatchPointLocation {
            get {
                // Gives the invalid location when no working catch point exists yet or it fails
                // its own validity check.
                if (m_WorkingCatchPoint == null)
                    return NLLocation.GetInvalidLoc();
                if (m_WorkingCatchPoint.IsValidCatchPoint() == false)
                    return NLLocation.GetInvalidLoc();

                return m_WorkingCatchPoint.CatchPointLoc;
            }
        }

        /// <summary>
        /// Calculate where the catch point location lies on the 3D working surface.
        /// </summary>
        public bool CalculateCatchPointLocation(NLLocation gpsLoc) {
            // Returns false only when the reference model or its working slope is missing, or when
            // the new catch point location is invalid or 2D; every other path returns true.
            NLLocation mappedLoc;
            if (RefCatchPointModel == null)
                return false;
            if (RefCatchPointModel.WorkingSlope == null)
                return false;

            // Pairs the measured catch point with the GPS plan position lifted to the cut/fill
            // surface height there. It replaces m_WorkingCatchPoint before the checks below, so a
            // false result still leaves the new point in place.
            m_WorkingCatchPoint = new StakedCatchPointLocation(MeasuredCatchPointLocation, new NLLocation(gpsLoc.x, gpsLoc.y, RefCatchPointModel.GetCutFillLoc(gpsLoc).z));
            if (!m_WorkingCatchPoint.CatchPointLoc.IsValid())
                return false;
            if (!m_WorkingCatchPoint.CatchPointLoc.Is3d())
                return false;

            // Take the slope type from the working slope.
            var originalEditingSlopeType = this.RefCatchPointModel.WorkingSlope.SlopeType;
            // A working slope already marked as cut or fill decides the type, and the method
            // returns without looking at the cross-section.
            this.pSlopeType = originalEditingSlopeType;
            if (pSlopeType == SlopeType.CutSlope) {
                return true;
            }
            if (pSlopeType == SlopeType.FillSlope) {
                return true;
            }

            // Otherwise take it from where the location is on the working surface.
            if (!XPlane.MapPointOntoXSection(gpsLoc, out mappedLoc))
                return true;

            Double intersectingSlopeRadAng;
            NLLocation hingeLoc;
            // pSlopeType is overwritten by the type of the slope that the mapped position falls
            // on.
            RefCatchPointModel.WorkingSlope.IntersectingSlope(mappedLoc, out intersectingSlopeRadAng, out pSlopeType, out hingeLoc);

            return true;
        }

        /// <summary>
        /// Calculate stakeout rail locations from gps location and hinge azimuth
        /// </summary>
        public bool CalculateRailLocations(NLLocation gpsLoc, double dHingeAzimuth) {
            // Preconditions: reference model, working slope and a working catch point whose
            // measured location is valid and 3D. A failure here returns before the snapshot, so
            // the previous* fields are untouched.
            if (RefCatchPointModel == null)
                return false;
            if (RefCatchPointModel.WorkingSlope == null)
                return false;
            if (m_WorkingCatchPoint == null)
                return false;
            if (!m_WorkingCatchPoint.IsValidMeasuredPoint())
                return false;
            if (!m_WorkingCatchPoint.MeasuredLoc.Is3d())
                return false;

            // The snapshot is taken before any field changes, so RestorePreviousState returns to
            // the results in place before this call.
            SavePreviousState();
            // Reset so that an outer-rail calculation leaves the guide nail slope distance
            // invalid; only the inner-rail steps below set it again.
            innerGuideNailSlopeDist = InvalidValue;

            // Only CutSlope uses the cut formulas; FillSlope and None both use the fill path
            // further down.
            if (pSlopeType == SlopeType.CutSlope)
            {
                if (StakeState == BatterRailStakeType.InnerRail)
                {
                    // Without a GPS position the offset comes from the cut setting and the azimuth
                    // from the argument. Otherwise both come from the inverse from the measured
                    // point to the GPS position, so standing 1.5 m away gives innerOffset 1.5.
                    if (gpsLoc == null || gpsLoc.IsValid() == false)
                    {
                        innerOffset = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutInnerOffset.DoubleValue;
                        hingeAzimuth = dHingeAzimuth;
                    }
                    else
                    {
                        innerOffset = m_WorkingCatchPoint.MeasuredLoc.Inverse(gpsLoc, out hingeAzimuth);
                    }

                    // In the inner state the width is reset to the cut setting on each call.
                    railWidth = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth.DoubleValue;
                }
                else
                {
                    // pInnerRailLoc still holds the result of the previous calculation here,
                    // because the locations are only rebuilt below.
                    if (pInnerRailLoc != null)
                    {
                        if (pInnerRailLoc.IsValid() && gpsLoc != null && gpsLoc.IsValid())
                        {
                            // While staking the outer rail, the width is the live distance from
                            // the inner rail to the GPS position. innerOffset and hingeAzimuth
                            // keep their earlier values, as the width does with no GPS position.
                            railWidth = pInnerRailLoc.Inverse(gpsLoc);
                        }
                    }
                }

                NLLocation xHingeMappedLoc;
                // A false result here comes after the snapshot, so offset, width and azimuth may
                // already be updated while the rail locations keep their earlier values.
                if (!XPlane.MapXSectionPtOntoMap(RefCatchPointModel.WorkingSlope.HingePoint.xHingeLoc, out xHingeMappedLoc))
                    return false;

                Double hingeDist, hingeToStakeAzimuth;
                // hingeDist is the horizontal distance from the mapped hinge to the measured
                // point, and it is the divisor of both height ratios below.
                hingeDist = xHingeMappedLoc.Inverse(m_WorkingCatchPoint.MeasuredLoc, out hingeToStakeAzimuth);

                // The rail heights follow the straight line from the hinge through the measured
                // point. With the hinge at z 10, the measured point at z 12, hingeDist 4 and
                // innerOffset 1: heightAboveHinge 2, railDist 5, elevationDelta 2.5, so the inner
                // rail is 1 m along hingeAzimuth and 0.5 higher, at z 12.5. A hingeDist of zero
                // makes the ratio non-finite.
                double heightAboveHinge = m_WorkingCatchPoint.MeasuredLoc.z - xHingeMappedLoc.z;
                double railDist = hingeDist + innerOffset;
                double elevationDelta = heightAboveHinge * (railDist / hingeDist);
                pInnerRailLoc = m_WorkingCatchPoint.MeasuredLoc.Traverse3D(hingeAzimuth, innerOffset, elevationDelta - heightAboveHinge);

                // The outer height ratio uses the cut rail width setting, while the traverse uses
                // the railWidth field; the two differ when the outer width came from a GPS
                // position. With setting 2, hingeDist 4 and height 2, the outer rail sits 1.0
                // above the inner.
                railDist = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailCutRailWidth.DoubleValue;
                elevationDelta = heightAboveHinge * (railDist / hingeDist);
                pOuterRailLoc = pInnerRailLoc.Traverse3D(dHingeAzimuth, railWidth, elevationDelta);

                // The guide nail slope distance runs from the hinge to the inner rail and is only
                // set while staking the inner rail.
                if (StakeState == BatterRailStakeType.InnerRail)
                {
                    xHingeMappedLoc.SlopeDistance(pInnerRailLoc, out innerGuideNailSlopeDist);
                }

                return true;
            }
            else
            {
                // Same rules for offset, azimuth and width as the cut path, using the fill
                // settings.
                if (StakeState == BatterRailStakeType.InnerRail)
                {
                    if (gpsLoc == null || gpsLoc.IsValid() == false)
                    {
                        innerOffset = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillInnerOffset.DoubleValue;
                        hingeAzimuth = dHingeAzimuth;
                    }
                    else
                    {
                        innerOffset = m_WorkingCatchPoint.MeasuredLoc.Inverse(gpsLoc, out hingeAzimuth);
                    }
                    railWidth = StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailFillRailWidth.DoubleValue;
                }
                else
                {
                    if (pInnerRailLoc != null)
                    {
                        if (pInnerRailLoc.IsValid() && gpsLoc != null && gpsLoc.IsValid())
                        {
                            railWidth = pInnerRailLoc.Inverse(gpsLoc);
                        }
                    }
                }

                NLLocation mappedCatchPointLoc;
                // In the cross-section frame used below, x is horizontal distance from the hinge
                // and y is elevation, as the points built further down show.
                if (!XPlane.MapPointOntoXSection(m_WorkingCatchPoint.CatchPointLoc, out mappedCatchPointLoc))
                    return false;

                NLLocation xHingeMappedLoc;
                if (!XPlane.MapXSectionPtOntoMap(RefCatchPointModel.WorkingSlope.HingePoint.xHingeLoc, out xHingeMappedLoc))
                    return false;

                double sideSlopeRadAng;
                SlopeType slopeType;
                NLLocation hingeLocation;

                // Gives the side slope at the catch point; a false result ends the calculation
                // after the snapshot has been taken.
                if (!RefCatchPointModel.WorkingSlope.IntersectingSlope(mappedCatchPointLoc, out sideSlopeRadAng,
                                                                       out slopeType, out hingeLocation))
                {
                    return false;
                }
                // sideSlopeAzimuth is the slope line's direction in the cross-section frame, and
                // the traveler line is drawn parallel to it.
                double sideSlopeAzimuth = NLMath.Mod2PI(NLMath.SlopeToRad(sideSlopeRadAng));

                // rotate by pi/2
                double azimuth90 = NLMath.Mod2PI(sideSlopeAzimuth + Math.PI / 2);
                // The quarter-turn direction is folded into the range 0 to pi, so the traveler
                // start is always offset to the same side of the slope line.
                if (azimuth90 > Math.PI)
                {
                    azimuth90 -= Math.PI;
                }

                // The hinge in cross-section coordinates: offset 0 at the hinge elevation.
                NLLocation sideSlopeStartLoc = new NLLocation(0, RefCatchPointModel.WorkingSlope.HingePoint.xHingeLoc.y);
                // Traveler line start, offset from the hinge by the traveler length at right
                // angles to the slope. For traveler type 0 it is replaced below by a point that
                // distance straight above the hinge.
                NLLocation traverserStartLoc = sideSlopeStartLoc.Traverse2D(azimuth90, StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerLen.DoubleValue);
                // The stake sits at its horizontal distance from the hinge and its measured
                // elevation. With a stake 4 m out, innerOffset 1 and railWidth 2, the inner rail
                // is at x 5 and the outer at x 7. Their y is 0 because only x is used, as the base
                // of a vertical line.
                NLLocation stakeXSectionLoc = new NLLocation(m_WorkingCatchPoint.MeasuredLoc.Inverse(xHingeMappedLoc), m_WorkingCatchPoint.MeasuredLoc.z);
                NLLocation innerXSectionLoc = new NLLocation(stakeXSectionLoc.x + innerOffset, 0);
                NLLocation outerXSectionLoc = new NLLocation(innerXSectionLoc.x + railWidth, 0);

                if (StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerType.IntValue == 0) {
                    traverserStartLoc = new NLLocation(sideSlopeStartLoc.x, sideSlopeStartLoc.y + StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerLen.DoubleValue);
                }

                NLLocation innerRailSlopeLoc;

                // Intersects the traveler line, parallel to the slope, with the vertical at the
                // inner rail offset; the y of the result is the inner rail elevation.
                NLMath.LineXLine(traverserStartLoc, sideSlopeAzimuth, innerXSectionLoc, Math.PI / 2, out innerRailSlopeLoc);

                // The plan position comes from the measured point moved innerOffset along
                // hingeAzimuth, and the height comes from the cross-section intersection.
                this.pInnerRailLoc = this.m_WorkingCatchPoint.MeasuredLoc.Traverse2D(this.hingeAzimuth, this.innerOffset);
                this.pInnerRailLoc = new NLLocation(pInnerRailLoc.x, pInnerRailLoc.y, innerRailSlopeLoc.y);

                NLLocation outerRailSlopeLoc;

                NLMath.LineXLine(traverserStartLoc, sideSlopeAzimuth, outerXSectionLoc, Math.PI / 2, out outerRailSlopeLoc);

                // The outer rail is placed railWidth from the inner rail along the argument
                // azimuth, with its height from the outer intersection.
                this.pOuterRailLoc = this.pInnerRailLoc.Traverse2D(dHingeAzimuth, railWidth);
                this.pOuterRailLoc = new NLLocation(pOuterRailLoc.x, pOuterRailLoc.y, outerRailSlopeLoc.y);

                if (StakeState == BatterRailStakeType.InnerRail)
                {
                    // Type 1 measures the guide nail distance from the traveler point directly
                    // above or below the hinge. Any other type measures it from the traveler start
                    // point, which is above the hinge for type 0 and offset at right angles
                    // otherwise.
                    if (StakeoutCatchPointSettingWorkflowArgs.StakeCPBatterRailTravelerType.IntValue == 1) {
                        NLLocation hingeTravellerLoc;

                        NLMath.LineXLine(traverserStartLoc, sideSlopeAzimuth, sideSlopeStartLoc, Math.PI / 2, out hingeTravellerLoc);
                        innerGuideNailSlopeDist = hingeTravellerLoc.Inverse(innerRailSlopeLoc);
                    }
                    else
                    {
                        innerGuideNailSlopeDist = traverserStartLoc.Inverse(innerRailSlopeLoc);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Creates the report of the staked rail
        /// </summary>
        public override Report GenerateReport(NLLocation gpsLoc) {
            // Adds to the base report, in order: guide nail data, deviation from the design
            // location, catch point inverse, offset slope and toe offset slope, then a diagram
            // unless stakes are placed at the measured point.
            Report report = base.GenerateReport(gpsLoc);
            IDoubleFormatter doubleFormatter;
            double dDeltaZ;

            // Height and elevation of Guidenail
            doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance);
            ReportGroupItem guideNailItem = base.RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, base.m_WorkingCatchPoint.MeasuredLoc, gpsLoc);
            dDeltaZ = 0.0;
            // When the staked point carries a top-of-stake elevation, the guide nail height is
            // measured down from that elevation rather than from the GPS position.
            object topOfStakeElvAttribute = ((IStakeoutModel) this.RefCatchPointModel).GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
            if (topOfStakeElvAttribute != null) {
                JOB_TOPOFSTAKE_ELV topOfStakeElv = (JOB_TOPOFSTAKE_ELV)topOfStakeElvAttribute;
                // A positive or zero difference prints as a plain value; a negative one prints its
                // size in the "above" format. With top 101.2 and rail 100.5 the height is 0.7, and
                // the elevation printed is 101.2 − 0.7 = 100.5, the rail height.
                dDeltaZ = topOfStakeElv.dTopOfStkElv - this.StakingLocation.z;
                NLSmartString value;
                if (dDeltaZ >= 0.0)
                    value = doubleFormatter.ToString(dDeltaZ);
                else
                    value = SCS900Strings.Value_Above_NumFormat(doubleFormatter.ToString(-dDeltaZ));

                guideNailItem.AddItem(SCS900Strings.Lbl_GuideNailHeight, value);
                guideNailItem.AddItem(SCS900Strings.Lbl_GuideNailElv, doubleFormatter.ToString(topOfStakeElv.dTopOfStkElv - dDeltaZ));
            } else {
                // Without that attribute the height is rail z minus GPS z, so the elevation
                // printed is again the rail height: a GPS z of 99.8 and a rail at 100.5 give 0.7
                // and 100.5.
                dDeltaZ = this.StakingLocation.z - gpsLoc.z;
                guideNailItem.AddItem(SCS900Strings.Lbl_GuideNailHeight, doubleFormatter.ToString(dDeltaZ));
                guideNailItem.AddItem(SCS900Strings.Lbl_GuideNailElv, doubleFormatter.ToString(gpsLoc.z + dDeltaZ));
            }

            // slope distances
            doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SlopeDistance);

            // Stores the height for the log under the rail being staked. The inner rail also shows
            // its offset and slope distance; the outer rail shows its width.
            if (this.StakeState == BatterRailStakeType.InnerRail) {
                this.innerGuideNailHeight = dDeltaZ;
                guideNailItem.AddItem(SCS900Strings.Lbl_InnerStakeOffset, doubleFormatter.ToString(this.innerOffset));
                guideNailItem.AddItem(SCS900Strings.Lbl_BatterRailSlopeDist, doubleFormatter.ToString(this.innerGuideNailSlopeDist));
            } else {
                this.outerGuideNailHeight = dDeltaZ;
                guideNailItem.AddItem(SCS900Strings.Lbl_BatterRailWidth, doubleFormatter.ToString(this.railWidth));
            }

            report.AddGroupItem(guideNailItem);

            ReportGroupItem deviationItem = new ReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_HORZ_AND_VERT_DEVIATION, SCS900Strings.Lbl_DeviationFromDesign, null);
            // The horizontal deviation is measured to the rail location saved before the latest
            // calculation, not to the current StakingLocation.
            if (this.StakeState == BatterRailStakeType.InnerRail) {
                deviationItem.AddItem(SCS900Strings.Lbl_HorzDist, doubleFormatter.ToString(this.previousRailLoc.Inverse(gpsLoc)));
            } else {
                deviationItem.AddItem(SCS900Strings.Lbl_HorzDist, doubleFormatter.ToString(this.previousOuterRailLoc.Inverse(gpsLoc)));
            }

            report.AddGroupItem(deviationItem);

            ReportGroupItem reportGroupItem = base.RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse, base.m_WorkingCatchPoint.MeasuredLoc);

            report.AddGroupItem(reportGroupItem);

            ReportGroupItem offsetSlopeItem = base.RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope, base.m_WorkingCatchPoint.MeasuredLoc);

            report.AddGroupItem(offsetSlopeItem);

            ReportGroupItem toeOffsetSlopeItem = base.RefCatchPointModel.GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope, base.m_WorkingCatchPoint.MeasuredLoc);

            report.AddGroupItem(toeOffsetSlopeItem);

            // Measured-point placement gets no diagram.
            if (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt) {
                return report;
            }

            NLLocation mappedCatchPointLoc;
            if (XPlane.MapPointOntoXSection(m_WorkingCatchPoint.CatchPointLoc, out mappedCatchPointLoc) == false) {
                return report;
            }

            // 2D, cross-section
            double sideSlopeRadAng;
            NLLocation xHingeLoc;
            SlopeType slopeType;

            // We'll also want to provide a sketch of the cut/fill at this point
            if (RefCatchPointModel.WorkingSlope.IntersectingSlope(mappedCatchPointLoc, out sideSlopeRadAng, out slopeType, out xHingeLoc)) {
                if (StakeState == BatterRailStakeType.InnerRail) {
                    if (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.StakeLine) {
                        report.AddDiagram(() => slopeType == SlopeType.CutSlope
                            ? SCS900Bitmaps.cut_batter_guidenail_top_vga
                            : SCS900Bitmaps.fill_batter_guidenail_top_vga);
                    } else {
                        report.AddDiagram(() => slopeType == SlopeType.CutSlope
                            ? SCS900Bitmaps.cut_batter_guidenail_bottom_vga
                            : SCS900Bitmaps.fill_batter_guidenail_bottom_vga);
                    }
                } else {
                    if (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.StakeLine) {
                        report.AddDiagram(() => slopeType == SlopeType.CutSlope
                            ? SCS900Bitmaps.cut_batter_guidenail_out_top_vga
                            : SCS900Bitmaps.fill_batter_guidenail_out_top_vga);
                    } else {
                        report.AddDiagram(() => slopeType == SlopeType.CutSlope
                            ? SCS900Bitmaps.cut_batter_guidenail_out_bottom_vga
                            : SCS900Bitmaps.fill_batter_guidenail_out_bottom_vga);
                    }
                }
            }

            return report;
        }

        /// <summary>
        /// Adds the rail offset, width and guide nail heights to the report
        /// </summary>
        public override void GenerateExtraLogInformation(Report report) {
            IDoubleFormatter doubleFormatter;
            // An untitled group with id 0. Both heights stay InvalidValue until GenerateReport has
            // run while staking each rail.
            ReportGroupItem reportGroupItem = new ReportGroupItem(0u, null, null);

            doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SlopeDistance);
            reportGroupItem.AddItem(SCS900Strings.Lbl_InnerStakeOffset, doubleFormatter.ToString(this.innerOffset));

            reportGroupItem.AddItem(SCS900Strings.Lbl_BatterRailWidth, doubleFormatter.ToString(this.railWidth));
            doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance);

            reportGroupItem.AddItem(SCS900Strings.Lbl_InnerGuideNailHeight, doubleFormatter.ToString(this.innerGuideNailHeight));
            reportGroupItem.AddItem(SCS900Strings.Lbl_OuterGuideNailHeight, doubleFormatter.ToString(this.outerGuideNailHeight));
            report.AddGroupItem(reportGroupItem);
        }

        /// <summary>
        /// Create graphicals to show the staking points in relation to the catch point and the hinge.
        /// </summary>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI) {
            // Starts from the reference model's plan objects and adds rail graphics only when a
            // working slope exists and the rail locations are valid. The early returns still hand
            // back the objects already added.
            List<IMapObject> list = new List<IMapObject>();
            if (base.RefCatchPointModel == null) {
                return list;
            }

            foreach (IMapObject current in ((IPositionMapModel)base.RefCatchPointModel).GetPlanMapObjects(gpsLoc, UI)) {
                list.Add(current);
            }

            if (base.RefCatchPointModel.WorkingSlope != null) {
                if (this.railState == BatterRailStakeType.InnerRail) {
                    if (this.pInnerRailLoc.IsValid() == false) {
                        return list;
                    }

                    // Red for cut, blue for fill, gray for any other slope type.
                    Color lineColor = Color.Gray;
                    if (this.pSlopeType == SlopeType.CutSlope) {
                        lineColor = Color.Red;
                    } else {
                        if (this.pSlopeType == SlopeType.FillSlope) {
                            lineColor = Color.Blue;
                        }
                    }

                    NLLocation mappedHingeLoc;
                    if (!XPlane.MapXSectionPtOntoMap(RefCatchPointModel.WorkingSlope.HingePoint.xHingeLoc, out mappedHingeLoc)) {
                        return list;
                    }

                    NLLocation xSectionTopEdge;
                    // The top edge is the foot of the perpendicular from the catch point onto the
                    // line through the hinge along the reference hinge azimuth.
                    NLMath.LineXLine(mappedHingeLoc, RefCatchPointModel.HingeAzimuth, m_WorkingCatchPoint.CatchPointLoc, NLMath.Mod2PI(RefCatchPointModel.HingeAzimuth + Math.PI / 2), out xSectionTopEdge);

                    MapLine mapLine2 = CreateMapLineObject(mappedHingeLoc, xSectionTopEdge, lineColor, true, UI.GetMapPenWidth(UIMapPenWidth.Light));
                    list.Add(mapLine2);
                    MapLine mapLine = CreateMapLineObject(this.m_WorkingCatchPoint.CatchPointLoc, this.pInnerRailLoc, Color.LightGreen, true, UI.GetMapPenWidth(UIMapPenWidth.Light));
                    list.Add(mapLine);
                    MapPoint mapPoint = this.CreatePlanMapPointObject(this.m_WorkingCatchPoint.CatchPointLoc, Color.Black, false, UI);
                    list.Add(mapPoint);
                    MapPoint mapLoc = CreatePlanMapPointObject(xSectionTopEdge, string.Empty, UI.GetGUISettings().GetJobPointIcon(jobPointRecType.JOB_REC_TYPE_SLIGHT_RIGHT_OF_GRADE, jobDataGroup.JOB_DATA_GRP_1), false, UI);
                    list.Add(mapLoc);
                    MapPoint mapPoint2 = this.CreatePlanMapPointObject(this.pInnerRailLoc, Color.LightGreen, true, UI);

                    // The inner rail point is labelled with the horizontal distance from the GPS
                    // position, formatted with the setting's horizontal formatter.
                    if (null != gpsLoc && gpsLoc.IsValid() && this.pInnerRailLoc.IsValid()) {
                        double d = gpsLoc.Inverse(this.pInnerRailLoc);
                        mapPoint2.Name = StakeoutCatchPointSettingWorkflowArgs.HFormatter.ToString(d).ToString();
                    }

                    list.Add(mapPoint2);
                } else {
                    // The outer view needs both rails valid because it draws the line between
                    // them.
                    if (this.pInnerRailLoc.IsValid() == false) {
                        return list;
                    }

                    if (this.pOuterRailLoc.IsValid() == false)
                    {
                        return list;
                    }

                    Color lineColor2 = Color.Gray;
                    if (this.pSlopeType == SlopeType.CutSlope) {
                        lineColor2 = Color.Red;
                    } else {
                        if (this.pSlopeType == SlopeType.FillSlope) {
                            lineColor2 = Color.Blue;
                        }
                    }

                    NLLocation mappedHingeLoc;
                    if (!XPlane.MapXSectionPtOntoMap(RefCatchPointModel.WorkingSlope.HingePoint.xHingeLoc, out mappedHingeLoc)) {
                        return list;
                    }

                    NLLocation xSectionTopEdge;
                    NLMath.LineXLine(mappedHingeLoc, RefCatchPointModel.HingeAzimuth, m_WorkingCatchPoint.CatchPointLoc, NLMath.Mod2PI(RefCatchPointModel.HingeAzimuth + Math.PI / 2), out xSectionTopEdge);

                    MapLine mapLine4 = CreateMapLineObject(mappedHingeLoc, xSectionTopEdge, lineColor2, true, UI.GetMapPenWidth(UIMapPenWidth.Light));
                    list.Add(mapLine4);

                    MapLine mapLine2 = CreateMapLineObject(m_WorkingCatchPoint.CatchPointLoc, pInnerRailLoc, Color.LightGreen, true, UI.GetMapPenWidth(UIMapPenWidth.Light));
                    list.Add(mapLine2);

                    MapLine mapLine3 = this.CreateMapLineObject(this.pInnerRailLoc, this.pOuterRailLoc, Color.LightGreen, true, UI.GetMapPenWidth(UIMapPenWidth.Light));
                    list.Add(mapLine3);

                    var mapPoint2 = CreatePlanMapPointObject(this.m_WorkingCatchPoint.CatchPointLoc, Color.Black, false, UI);
                    list.Add(mapPoint2);

                    MapPoint topEdgePoint = CreatePlanMapPointObject(xSectionTopEdge, string.Empty, UI.GetGUISettings().GetJobPointIcon(jobPointRecType.JOB_REC_TYPE_SLIGHT_RIGHT_OF_GRADE, jobDataGroup.JOB_DATA_GRP_1), false, UI);
                    list.Add(topEdgePoint);

                    var interSectionMapPoint = CreatePlanMapPointObject(this.pInnerRailLoc, Color.LightGreen, true, UI);
                    list.Add(interSectionMapPoint);

                    MapPoint mapPoint3 = this.CreatePlanMapPointObject(this.pOuterRailLoc, Color.LightGreen, true, UI);

                    // The outer rail point is labelled with the horizontal distance from the GPS
                    // position.
                    if (null != gpsLoc && gpsLoc.IsValid() && this.pOuterRailLoc.IsValid()) {
                        double d = gpsLoc.Inverse(this.pOuterRailLoc);
                        mapPoint3.Name = StakeoutCatchPointSettingWorkflowArgs.HFormatter.ToString(d).ToString();
                    }

                    list.Add(mapPoint3);
                }
            }

            return list;
        }

        /// <summary>
        /// Called only by CalculateRailLocations, after its preconditions pass; copies the same six
        /// fields that RestorePreviousState copies back.
        /// </summary>
        void SavePreviousState() {
            previousRailLoc = pInnerRailLoc;
            previousOuterRailLoc = pOuterRailLoc;
            previousInnerGuideNailSlopeDist = innerGuideNailSlopeDist;
            previousInnerOffset = innerOffset;
            previousRailWidth = railWidth;
            previousHingeAzimuth = hingeAzimuth;
        }

        /// <summary>
        /// In tolerance only when the GPS position is valid, the saved design location is valid,
        /// and the horizontal distance is strictly below the horizontal tolerance setting. A
        /// tolerance of 0.05 and a distance of 0.03 gives in tolerance, and 0.05 exactly does not.
        /// </summary>
        protected override ReportGroupItem GetInToleranceReport(NLLocation gpsLoc) {
            double horizontalDist = InvalidValue;
            double verticalDist = InvalidValue;
            bool inTolerance = false;
            if (gpsLoc.IsValid()) {
                if (this.StakeState == BatterRailStakeType.InnerRail) {
                    if (this.previousRailLoc.IsValid() == false) {
                        // With no valid saved inner rail location the result is always out of
                        // tolerance.
                        return new ReportGroupDataItem<bool>((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck, inTolerance ? SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance, null, inTolerance);
                    }

                    horizontalDist = gpsLoc.Inverse(this.previousRailLoc);
                    if (gpsLoc.Is3d()) {
                        if (this.previousRailLoc.Is3d()) {
                            gpsLoc.VerticalDistance(this.previousRailLoc, out verticalDist);
                        }
                    }

                    inTolerance = (horizontalDist < StakeoutSettingArgs.HorizontalTolerance.DoubleValue);
                } else {
                    if (this.previousOuterRailLoc.IsValid() == false) {
                        return new ReportGroupDataItem<bool>((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck, inTolerance ? SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance, null, inTolerance);
                    }

                    horizontalDist = gpsLoc.Inverse(this.previousOuterRailLoc);
                    if (gpsLoc.Is3d() && this.previousOuterRailLoc.Is3d()) {
                        gpsLoc.VerticalDistance(this.previousOuterRailLoc, out verticalDist);
                    }
                }

                inTolerance = (horizontalDist < StakeoutSettingArgs.HorizontalTolerance.DoubleValue);
            }

            return new ReportGroupDataItem<bool>((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck, (inTolerance) ? SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance, null, inTolerance);
        }
    }
}
