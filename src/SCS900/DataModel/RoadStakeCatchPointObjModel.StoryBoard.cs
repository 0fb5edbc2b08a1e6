/*
 * Builds the storyboard report for a road catch-point stakeout. The report is a titled group of
 * point-to-point rows, each giving horizontal offset, vertical offset, slope and slope distance.
 * Rows run from the staked start point to the hinge, then through the working cross-section's base
 * polyline points toward the centerline, on the side given by the sign of the start point's
 * cross-section x. The display option sets the title, and it decides whether each row is measured
 * from the previous point or always from the start. The model's WorkingXSection, WorkingSlope,
 * WorkingStation and HingeLocation supply all the geometry.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using System.Linq;

namespace Brimeto.SCS900.DataModel
{
    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel
    {
        /// <summary>
        /// Returns a titled group that is empty when startPoint is null or cannot be mapped onto
        /// the cross-section plane; otherwise it holds one child group per measured segment, in
        /// walk order.
        /// </summary>
        protected override ReportGroupItem GetStoryBoardReport(IGCPoint startPoint, NLSmartString startPtDisplayName, uint displayOp)
        {
            ReportGroupItem storyBoardReport;
            NLSmartString namePromptDisplyString;
            // The display option StakeFeatureSBReport selects the feature storyboard. Any other value gives the
            // cross-section storyboard, which changes both the title and how the distances are
            // chained below.
            if (displayOp == (uint)StakeReportType.StakeFeatureSBReport)
            {
                namePromptDisplyString = SCS900Strings.Lbl_FeatureStoryboard;
            }
            else
            {
                namePromptDisplyString = SCS900Strings.Lbl_CrossSectionStoryboard;
            }
            // The title group is created before any checks, so every early return still yields a
            // report with a heading and no rows.
            storyBoardReport = new ReportGroupItem(displayOp, namePromptDisplyString);
            if (startPoint != null)
            {
                double horzOffset = 0.0;
                double vertOffset = 0.0;
                double slopeDistance = 0.0;
                double segmentDistance = 0.0;
                double slope = 0.0;
                LocationPoint hingeCLPoint = null;
                NLSmartString basePtName;
                // A start point with an empty Name is shown as the missing string instead of the
                // caller's display name, even if one was supplied.
                if (startPoint != null && startPoint.Name.Length > 0)
                {
                    basePtName = startPtDisplayName;
                }
                else
                {
                    basePtName = NLConstants.NL_MISSING_SMARTSTRING;
                }
                NLSmartString hingeCLDisplayName;
                NLLocation basePtInXSection;
                NLLocation startLocInXSection;
                // Each value in a row has its own format: horizontal offset and slope distance use
                // two decimals, vertical offset uses four, and slope uses the user's grade format
                // chosen from the slope value itself.
                var formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                hingeCLPoint = new LocationPoint(HingeLocation);
                var hingeName = SCS900Strings.Lbl_Hinge;
                hingeCLPoint.Name = hingeName.ToString();
                // The mapped x of the start point picks the walk direction further down, so a
                // failed mapping ends the report with no rows at all.
                if (WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out startLocInXSection) == false)
                {
                    return storyBoardReport;
                }
                // A start-to-hinge row is added only when the hinge differs in plan from the
                // working station point; when they coincide, the walk below starts straight from
                // the start point.
                if (hingeCLPoint.Location.IsEqual2d(WorkingStation.Point) == false)
                {
                    hingeCLDisplayName = hingeName;
                    // Vertical offset stays missing unless both ends are 3D, so a 2D point reports
                    // no height difference instead of a false one.
                    horzOffset = NLConstants.NL_MISSING_DOUBLE;
                    vertOffset = NLConstants.NL_MISSING_DOUBLE;
                    horzOffset = startPoint.Location.Inverse(hingeCLPoint.Location, out _, out _, out _, out double deltaZ);
                    if (startPoint.Location.Is3d() == true)
                    {
                        if (hingeCLPoint.Location.Is3d() == true)
                        {
                            vertOffset = deltaZ;
                        }
                    }
                    // Only the slope is used from this call; the horizontal figure in the row
                    // comes from the inverse above.
                    slope = WorkingXSection.GetSegmentSlope(startPoint.Location, hingeCLPoint.Location, 0, out segmentDistance);
                    startPoint.Location.SlopeDistance(hingeCLPoint.Location, out slopeDistance);
                    var segmentReport = new ReportGroupItem(0u, SCS900Strings.Value_PtToPtFormat(basePtName, hingeCLDisplayName));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                    segmentReport.AddItem(SCS900Strings.Column_HorizOffset, formatter.ToString(horzOffset));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance4Digit);
                    segmentReport.AddItem(SCS900Strings.Lbl_VOffset, formatter.ToString(vertOffset));
                    formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                    segmentReport.AddItem(SCS900Strings.Slope_Prompt, formatter.ToString(slope));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                    segmentReport.AddItem(SCS900Strings.Lbl_SlopeDistance, formatter.ToString(slopeDistance));
                    storyBoardReport.AddItem(segmentReport);
                }
                // The hinge x in cross-section coordinates is the lower bound (left walk) or upper
                // bound (right walk) of the points that are reported.
                var hingeLoc = WorkingSlope.HingePoint.xHingeLoc;
                // In the cross-section view the chain continues from the hinge, so the next row
                // reads hinge to first base point; the feature view keeps the original start as
                // the base.
                if (displayOp != (uint)StakeReportType.StakeFeatureSBReport)
                {
                    startPoint = hingeCLPoint;
                    basePtName = hingeName;
                }
                // A negative start x walks the base points in ascending x, from the hinge toward
                // zero. Otherwise they are walked in descending x. Example: hinge at -8, base
                // points at -12, -8, -5, -2, 0, 3 and start at -10 give the rows hinge→-5, -5→-2
                // and -2→centerline; the point at 3 ends the scan.
                if (startLocInXSection.x < 0.0)
                {
                    foreach (var polyline in WorkingXSection.GetBasePolylines(uint.MaxValue))
                    {
                        for (int  i = 0; i < polyline.PointCount; i++)
                        {
                            var basePt = polyline.GetPoint(i);
                            // The base is mapped again on every pass because startPoint may have
                            // moved to the previous base point in the cross-section view.
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out basePtInXSection);
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(basePt.Location, out NLLocation baseLocInXSection);
                            // A candidate is skipped if it is the current base point or sits at
                            // the same cross-section location, which prevents zero-length rows,
                            // and also if it lies outside the hinge.
                            if (basePt != startPoint && baseLocInXSection.IsEqual(basePtInXSection) == false
                                && baseLocInXSection.x >= hingeLoc.x)
                            {
                                // A point at the hinge x is not reported again, since the hinge
                                // row (or the hinge as base) already covers it.
                                if (NLMath.IsSameDistance(baseLocInXSection.x, hingeLoc.x) == false)
                                {
                                    // Passing zero by more than the 0.0001 tolerance ends the scan
                                    // of the current polyline only; the outer loop still moves on
                                    // to the next polyline.
                                    if (baseLocInXSection.x > 0.0001)
                                    {
                                        break;
                                    }

                                    // A point at x = 0 within distance tolerance is labelled as
                                    // the centerline whatever its own name. Other points use their
                                    // name, or the missing string when it is empty.
                                    if (NLMath.IsZeroDistance(baseLocInXSection.x))
                                    {
                                        hingeCLDisplayName = SCS900Strings.Item_CenterLine;
                                    }
                                    else
                                    {
                                        hingeCLDisplayName = basePt.Name.Length > 0 ?
                                                NLSmartString.FromFixedText(basePt.Name) : NLConstants.NL_MISSING_SMARTSTRING;
                                    }

                                    // Same row build as for the hinge segment, measured from the
                                    // current base to this base point.
                                    horzOffset = NLConstants.NL_MISSING_DOUBLE;
                                    vertOffset = NLConstants.NL_MISSING_DOUBLE;
                                    horzOffset = startPoint.Location.Inverse(basePt.Location, out _,
                                    out _, out _, out double deltaZ);
                                    if (startPoint.Location.Is3d() == true)
                                    {
                                        if (basePt.Location.Is3d() == true)
                                        {
                                            vertOffset = deltaZ;
                                        }
                                    }
                                    slope = WorkingXSection.GetSegmentSlope(startPoint.Location, basePt.Location, 0, out segmentDistance);
                                    startPoint.Location.SlopeDistance(basePt.Location, out slopeDistance);
                                    var segmentReport = new ReportGroupItem(0u, SCS900Strings.Value_PtToPtFormat(basePtName, hingeCLDisplayName));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Column_HorizOffset, formatter.ToString(horzOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance4Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_VOffset, formatter.ToString(vertOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                                    segmentReport.AddItem(SCS900Strings.Slope_Prompt, formatter.ToString(slope));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_SlopeDistance, formatter.ToString(slopeDistance));
                                    storyBoardReport.AddItem(segmentReport);
                                    // In the feature view (StakeFeatureSBReport), every segment is measured from
                                    // the original start point, so the base is not advanced. For
                                    // example, with points at x = -6 and -3, the rows are start→-6
                                    // and start→-3, not start→-6 and -6→-3.
                                    if (displayOp == (uint)StakeReportType.StakeFeatureSBReport)
                                    {
                                        continue;
                                    }
                                    // In the cross-section view this point becomes the base and
                                    // its label the "from" name, so rows chain point to point.
                                    startPoint = basePt;
                                    basePtName = hingeCLDisplayName;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The mirror walk for a start at x ≥ 0: polylines and their points are taken
                    // in reverse order, so x falls from the hinge toward zero.
                    foreach (var polyline in WorkingXSection.GetBasePolylines(uint.MaxValue).Reverse())
                    {
                        for (int i = polyline.PointCount - 1; i >= 0; i--)
                        {
                            var basePt = polyline.GetPoint(i);
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(basePt.Location, out NLLocation baseLocInXSection);
                            // Remapped each pass for the same reason as the left-side walk,
                            // because the base may have advanced.
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out basePtInXSection);
                            // Here only points at or inside the hinge x (x ≤ hingeLoc.x) qualify,
                            // besides the same self and same-location exclusions.
                            if (basePt != startPoint && baseLocInXSection.IsEqual(basePtInXSection) == false
                                && baseLocInXSection.x <= hingeLoc.x)
                            {
                                if (NLMath.IsSameDistance(baseLocInXSection.x, hingeLoc.x) == false)
                                {
                                    // A point more than 0.0001 below zero ends the scan of this
                                    // polyline; later polylines in the reversed sequence are still
                                    // visited.
                                    if (baseLocInXSection.x < -0.0001)
                                    {
                                        break;
                                    }

                                    // Labelling follows the left-side rule: near-zero x is the
                                    // centerline, otherwise the point name or the missing string.
                                    if (NLMath.IsZeroDistance(baseLocInXSection.x))
                                    {
                                            hingeCLDisplayName = SCS900Strings.Item_CenterLine;
                                    }
                                    else
                                    {
                                        hingeCLDisplayName = basePt.Name.Length > 0 ?
                                                NLSmartString.FromFixedText(basePt.Name) : NLConstants.NL_MISSING_SMARTSTRING;
                                    }

                                    horzOffset = NLConstants.NL_MISSING_DOUBLE;
                                    vertOffset = NLConstants.NL_MISSING_DOUBLE;
                                    horzOffset = startPoint.Location.Inverse(basePt.Location, out _, out _, out _, out double deltaZ);
                                    if (startPoint.Location.Is3d() == true)
                                    {
                                        if (basePt.Location.Is3d() == true)
                                        {
                                            vertOffset = deltaZ;
                                        }
                                    }
                                    slope = WorkingXSection.GetSegmentSlope(startPoint.Location, basePt.Location, 0, out segmentDistance);
                                    startPoint.Location.SlopeDistance(basePt.Location, out slopeDistance);
                                    var segmentReport = new ReportGroupItem(0u, SCS900Strings.Value_PtToPtFormat(basePtName, hingeCLDisplayName));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Column_HorizOffset, formatter.ToString(horzOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance4Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_VOffset, formatter.ToString(vertOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                                    segmentReport.AddItem(SCS900Strings.Slope_Prompt, formatter.ToString(slope));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_SlopeDistance, formatter.ToString(slopeDistance));
                                    storyBoardReport.AddItem(segmentReport);
                                    // Feature view: the base stays at the original start, so the
                                    // next row is measured from it again.
                                    if (displayOp == (uint)StakeReportType.StakeFeatureSBReport)
                                    {
                                        continue;
                                    }
                                    // Cross-section view: advance the base so the next row starts
                                    // at this point.
                                    startPoint = basePt;
                                    basePtName = hingeCLDisplayName;
                                }
                            }
                        }
                    }
                }
            }
            // Reached with the title only when startPoint is null; otherwise it carries the hinge
            // row (if any) and every walked segment.
            return storyBoardReport;
        }
    }
}
