using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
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
    /// A rd obj model that will yield a stake cp pt when staked
    /// </summary>
    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel
    {
        /// <summary>
        /// Gets the stake out location in the current map coordinate system
        /// </summary>
        /// <param name="gpsLoc">The location on the GPS coordinate systems</param>
        /// <returns>The location in the current map coordinate system</returns>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            // if the file doesn't have 3d coordinates then dont know elevation
            if (m_WorkingSlope != null && gpsLoc != null && gpsLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out var onLoc))
            {
                // None stakes on the slope itself, so the gap is 0; the single and dual methods
                // each use their own vertical offset to the nail. A zero offset is handled the
                // same way as None below.
                var dGapSize = StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                        ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                        : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue
                    : 0; // this is None

                if (dGapSize != 0)
                {
                    // With a vertical offset to the nail, the slope is intersected at the raised
                    // or lowered position, and the vertical through the measured point is then
                    // crossed with the line at angle PI/2 through that intersection.
                    NLLocation catchTemp = new NLLocation(onLoc.x, onLoc.y + dGapSize);
                    if (!m_WorkingSlope.SlopeXGround(catchTemp, out var newFreeLocTemp))
                    {
                        // When the offset position does not reach the ground, the method returns
                        // an invalid location rather than falling back to the plain slope
                        // intersection.
                        return NLLocation.GetInvalidLoc();
                    }

                    // The result keeps the measured cross-section x and takes its y from the slope
                    // hit, so the nail stays vertically over or under the user.
                    NLMath.LineXLine(onLoc, 0, newFreeLocTemp, Math.PI / 2, out var catchLocTemp);
                    WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(catchLocTemp, out var mapLocTemp);
                    return mapLocTemp;
                }

                // Get the projected point on the slope
                if (m_WorkingSlope.SlopeXGround(onLoc, out var newFreeLoc))
                {
                    WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(newFreeLoc, out var mapLoc);
                    return mapLoc;
                }
            }

            return NLLocation.GetInvalidLoc();

        }

        /// <summary>
        /// Returns the slope point vertically in line with the user, or an invalid location when
        /// the slope, 3D position or cross-section projection is missing.
        /// </summary>
        public NLLocation GetCutFillLoc(NLLocation gpsLoc)
        {
            // Report-only models use the hinge stored with the staked point, not the working slope
            // and cross-section.
            if (ReportOnlyModel)
                return GetReportOnlyCutFillLoc(gpsLoc);

            // if the file doesn't have 3d coordinates then dont know elevation
            if (m_WorkingSlope != null && gpsLoc != null && gpsLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out var onLoc))
            {
                var dGapSize = StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                        ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                        : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue
                    : 0; // this is None

                if (dGapSize != 0)
                {
                    var catchLoc = new NLLocation(onLoc.x, onLoc.y + dGapSize);
                    // Unlike the stakeout location, the cut/fill location intersects the slope
                    // along the vertical (PI/2) from the offset point and maps that hit straight
                    // back to the map.
                    if (m_WorkingSlope.SlopeXGround(catchLoc, Math.PI / 2, out var newFreeLocTemp))
                    {
                        WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(newFreeLocTemp, out var mapLocTemp);
                        return mapLocTemp;
                    }
                    return NLLocation.GetInvalidLoc();
                }

                // Get the projected point on the slope
                if (m_WorkingSlope.SlopeXGround(onLoc, Math.PI / 2, out var newFreeLoc))
                {
                    WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(newFreeLoc, out var mapLoc);
                    return mapLoc;
                }
            }

            return NLLocation.GetInvalidLoc();
        }

        /// <summary>
        /// Gets the cut/fill location from the hinge point stored with the staked point
        /// </summary>
        /// <param name="gpsLoc">The location on the GPS coordinate systems</param>
        private NLLocation GetReportOnlyCutFillLoc(NLLocation gpsLoc)
        {
            // This cast throws if the staked point has no hinge point attribute, so report-only
            // models need one stored with the point.
            var hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
            var hingeLoc = new NLLocation(hingePt.dHingePtE, hingePt.dHingePtN, hingePt.dHingePtElv);
            var hingePlane = new CPBasedXSectionPlane(hingeLoc, hingePt.dAzimuth, hingePt.bLeft);
            hingePlane.MapPointOntoXSection(gpsLoc, out var xsLoc);

            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
            {
                var dGapSize = StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                    : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                if (dGapSize != 0)
                {
                    // The offset is added to the cross-section y (elevation), so the slope is
                    // intersected at the nail height rather than at the measured height.
                    xsLoc = new NLLocation(xsLoc.x, xsLoc.y + dGapSize);
                }
            }

            double dSlopeAngle;
            // A negative slope is measured from the magnitude and mirrored toward the left side; a
            // positive slope points below the horizontal, as -angle on the right or angle - PI on
            // the left, wrapped to 0..2PI. Example: a slope of 0.5 on the right gives an angle of
            // about 0.4636 for a negative value and about 5.8195 for a positive one.
            if (hingePt.dSlope < 0)
            {
                dSlopeAngle = NLMath.RobustAtan2(Math.Abs(hingePt.dSlope), 1.0);
                dSlopeAngle = hingePt.bLeft ? NLMath.Mod2PI(Math.PI - dSlopeAngle) : dSlopeAngle;
            }
            else
            {
                dSlopeAngle = NLMath.RobustAtan2(hingePt.dSlope, 1.0);
                dSlopeAngle = hingePt.bLeft ? NLMath.Mod2PI(dSlopeAngle - Math.PI) : NLMath.Mod2PI(-dSlopeAngle);
            }

            // The slope line runs through (0, hinge elevation) in cross-section coordinates, and
            // the result keeps the GPS plan position with the elevation where the vertical through
            // the shifted point meets that line.
            NLMath.LineXLine(new NLLocation(0.0, hingeLoc.z), dSlopeAngle, xsLoc, Math.PI / 2, out var slopeLoc);
            return new NLLocation(gpsLoc.x, gpsLoc.y, slopeLoc.y);
        }

        /// <summary>
        /// Gets a map obj list for the plan
        /// </summary>
        /// <param name="gpsLoc">The user staked loc</param>
        /// <param name="UI">The gcui factory, to create the necessary IMapObjs</param>
        /// <param name="bSelection">True if the obj list should draw as selected, false otherwise</param>
        /// <param name="bShowCatch">True if it should show the neast tie</param>
        /// <returns></returns>
        public IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, bool bShowCatch)
        {
            var tempList = CreateMapObjectsForSelectedStation(gpsLoc, UI, bSelection, bShowCatch);

            // XSMin is needed as the origin of the vertical plane used to compute the tangent
            // hinge point; without it no guide lines are added.
            if (bShowCatch && m_WorkingSlope != null && gpsLoc != null && WorkingXSection != null && WorkingXSection.XSMin != null &&
                gpsLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out var xsLoc))
            {
                // The guide lines link the hinge to its tangent point, and the user to that same
                // tangent point.
                var worldPlane = new PlanarPlane(Math.PI / 2, WorkingXSection.XSMin.xMinLoc);
                var tanHingeLoc = m_WorkingSlope.ComputeHingePoint(worldPlane);
                var hingeLine = new List<NLPointF> { m_WorkingSlope.HingePoint.xHingeLoc.ToNLPointF(), tanHingeLoc.ToNLPointF() };
                var catchLine = new List<NLPointF> { xsLoc.ToNLPointF(), tanHingeLoc.ToNLPointF() };

                tempList = tempList.Concat(new[]
                {
                    UI.GetPolyLine(hingeLine, MapColorType.kGrayLine, false),
                    UI.GetPolyLine(catchLine, MapColorType.kGrayLine, false)
                });
            }

            return tempList;
        }

        /// <summary>
        /// Gets a map obj list for the tangent profile
        /// </summary>
        /// <param name="gpsLoc">The user staked loc</param>
        /// <param name="UI">The gcui factory, to create the necessary IMapObjs</param>
        /// <param name="bSelection">True if the obj list should draw as selected, false otherwise</param>
        /// <param name="locTangent">The current stake out point at the location in the tangent plan</param>
        /// <returns></returns>
        public IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, NLLocation locTangent)
        {
            var tempList = CreateMapObjectsForSelectedStation(gpsLoc, UI, bSelection, locTangent);

            if (m_WorkingSlope != null && gpsLoc != null && WorkingXSection != null &&
                gpsLoc.Is3d() && locTangent != null)
            {
                // The guide line is drawn at the slope's cross-section distance for the tangent
                // location, stepped out along both the normal direction and its reverse from the
                // plane origin.
                var XSABSLoc = m_WorkingSlope.GetXSABS(locTangent);
                var tempLoc1 = NLMath.GetLocation(WorkingXSection.XSectionPlane.Origin,
                    WorkingXSection.XSectionPlane.NormalDirection, XSABSLoc);
                var tempLoc2 = NLMath.GetLocation(WorkingXSection.XSectionPlane.Origin,
                    NLMath.Mod2PI(WorkingXSection.XSectionPlane.NormalDirection - Math.PI), XSABSLoc);

                var hingeLine = new List<NLPointF> { tempLoc1.ToNLPointF(), tempLoc2.ToNLPointF() };

                tempList = tempList.Concat(new[]
                {
                    UI.GetPolyLine(hingeLine, MapColorType.kGrayLine, false),
                    UI.GetPolyLine(new List<NLPointF> { locTangent.ToNLPointF() }, MapColorType.kGrayLine, true)
                });
            }

            return tempList;
        }

        /// <summary>
        /// Gets if the location is on the same side of the hinge
        ///  ie location x &lt;= hinge x if the slope goes left
        ///  ie location x &gt;= hinge x if the slope goes right
        /// </summary>
        /// <param name="mapLoc">The location in the map coordinate system</param>
        public bool IsSameSideAsHingePoint(NLLocation mapLoc)
        {
            // Without a 3D location or a projection onto the cross-section, this always returns
            // false.
            if (m_WorkingSlope != null && mapLoc != null && mapLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(mapLoc, out var xsLoc))
            {
                // A position exactly level with the hinge x counts as the same side for both
                // directions.
                if (m_WorkingSlope.IsLeftDirection() && xsLoc.x <= WorkingSlope.HingePoint.xHingeLoc.x)
                {
                    return true;
                }
                if (!m_WorkingSlope.IsLeftDirection() && xsLoc.x >= WorkingSlope.HingePoint.xHingeLoc.x)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets if the location is close to the hinge
        /// </summary>
        /// <param name="mapLoc">The location in the map coordinate system</param>
        /// <param name="dTol">The tolerance to consider it close</param>
        public bool IsLocationCloseToHinge(NLLocation mapLoc, double dTol)
        {
            if (m_WorkingSlope != null && mapLoc != null && mapLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(mapLoc, out var xsLoc))
            {
                // The distance is measured in cross-section coordinates, so the tolerance is in
                // offset and elevation units, and the comparison is strict.
                if (xsLoc.Inverse(m_WorkingSlope.HingePoint.xHingeLoc) < dTol)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets if the slope is a single tie slope, hence the hinge point is 0, 0
        /// </summary>
        public bool IsSingleTieSlope()
        {
            // Only the exact type matches; derived slope types are not treated as single tie.
            if (m_WorkingSlope != null && m_WorkingSlope.GetType() == typeof(SingleNodeXSectionSlope))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the tied hinge location in the Model coordinate
        /// if input slope is null or Workingxsection is null, return NLLocation.GetInvalidLoc()
        /// </summary>
        public virtual NLLocation HingeLocation
        {
            get
            {
                if (m_WorkingSlope != null && WorkingXSection != null)
                {
                    if (WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(m_WorkingSlope.HingePoint.xHingeLoc,
                        out var m_locHinge))
                    {
                        return m_locHinge;
                    }
                }
                return NLLocation.GetInvalidLoc();
            }
        }

        /// <summary>
        /// Get the azimuth from the tie node to the node
        /// </summary>
        /// <returns></returns>
        public virtual double HingeAzimuth
        {
            get
            {
                // Throws if there is no working slope. Left-going slopes point opposite the
                // station azimuth.
                return m_WorkingSlope.IsLeftDirection()
                    ? NLMath.Mod2PI(this.WorkingStationAzimuth + Math.PI)
                    : this.WorkingStationAzimuth;
            }
        }

        /// <summary>
        /// GEt the slope text
        /// </summary>
        /// <param name="cutValue"></param>
        /// <param name="fillValue"></param>
        public void GetSlopeText(out NLSmartString cutValue, out NLSmartString fillValue)
        {
            // Either output stays null when there is no slope or its value is missing.
            cutValue = null;
            fillValue = null;

            if (m_WorkingSlope != null)
            {
                var dCut = GetCutSlope(m_WorkingSlope, out var isMultiTieSegment);
                if (isMultiTieSegment)
                {
                    cutValue = SCS900Strings.Lbl_MutipleTieSegments;
                }
                else if (!NLConstants.IsMissingValue(dCut))
                {
                    var gradeFormatter = Formatters.Instance.GetDoubleFormatter(
                    DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dCut));

                    cutValue = gradeFormatter.ToString(dCut);
                }

                var dFill = GetFillSlope(m_WorkingSlope, out isMultiTieSegment);
                if (isMultiTieSegment)
                {
                    fillValue = SCS900Strings.Lbl_MutipleTieSegments;

                }
                else if (!NLConstants.IsMissingValue(dFill))
                {
                    var gradeFormatter = Formatters.Instance.GetDoubleFormatter(
                        DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dFill));

                    // Fill grades are shown with the sign flipped. The formatter is chosen from
                    // the unflipped value.
                    fillValue = gradeFormatter.ToString(dFill * -1.0);
                }
            }
        }
    }
}
