/*
 * Models staking out a single design point, held from construction, whose location serves as the
 * target for stakeability checks, the stakeout location and the design elevation in reports. The
 * two GenerateStakePtAttributes overrides extend the base attributes with design surface
 * information. That information is either copied from a source point or built from the measurement
 * settings when a non-zero surface offset and a named design surface are present.
 * CreateReportGroupItems then builds the report through GetReportGroupItem, which reads those
 * stored attributes. The surface offset rows therefore appear only if an attribute override stored
 * the surface information before the report is built.
 */
using System.Collections.Generic;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Converter;

using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Stakeout surface data model.
    /// </summary>
    public class StakeoutSurfaceDataModel : BaseStakeoutModel
    {
        // The stakeout point
        readonly IGCPoint  m_stakeoutPoint;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stakeoutPoint">The stakeout point</param>
        public StakeoutSurfaceDataModel(IGCPoint stakeoutPoint)
        {
            m_stakeoutPoint = stakeoutPoint;
        }

        #endregion

        #region BaseStakeoutModel Overrides
        /// <summary>
        /// Create stakeout MapObjects for plan stakeout view.
        /// </summary>
        /// <param name="gpsLoc">The position center</param>
        /// <param name="UI">The UI factory</param>
        /// <returns>The stakeout MapObjects</returns>
        public override IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, Brimeto.SCS900.UI.IGCUIFactory UI)
        {
            return null;
        }
        /// <summary>
        /// Create stakeout MapObjects for cross section stakeout view.
        /// </summary>
        /// <param name="gpsLoc">The position center</param>
        /// <param name="UI">The UI factory</param>
        /// <returns>The stakeout MapObjects</returns>
        public override IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, Brimeto.SCS900.UI.IGCUIFactory UI)
        {
            return null;
        }

        /// <summary>
        /// Check whether this point is stakeable.
        /// </summary>
        /// <param name="gpsLoc">The surveyed point position</param>
        public override bool IsPointStakeable(NLLocation gpsLoc)
        {
            // Delegates to the base overload, comparing the surveyed position against the stored
            // point's location; the stored point is dereferenced here without a null check.
            return IsPointStakeable(gpsLoc, m_stakeoutPoint.Location);
        }

        /// <summary>
        /// Obtain stakeout location of current stakeout model.
        /// </summary>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            // Without a stored point, an invalid-location marker is returned instead of throwing.
            if (null != m_stakeoutPoint)
            {
                return m_stakeoutPoint.Location;
            }
            else
            {
                return NLLocation.GetInvalidLoc();
            }
        }
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Construct report item for given option.
        /// </summary>
        /// <param name="nDisplayOp">The display flags</param>
        /// <param name="measuredLoc">The measured location</param>
        public virtual ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            // Only the two handled option values produce content; any other value falls through to
            // the empty group at the end.
            switch (nDisplayOp)
            {
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA:

                    ReportGroupItem reportGroupItem = new ReportGroupItem(nDisplayOp, SCS900Strings.Lbl_StakeData, null);

            #region Easting Northing
                    IDoubleFormatter coordFmt;

                    // The coordinate order setting only changes row order: with yx, Northing comes
                    // first, otherwise Easting. Both orders format x as easting and y as northing
                    // of the measured location.
                    if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == (int)CoordinateOrders.yx)
                    {
                        coordFmt = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_ReportData_CoordN_Meters);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_Northing, coordFmt.ToString(measuredLoc.y));
                        coordFmt = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_ReportData_CoordE_Meters);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_Easting, coordFmt.ToString(measuredLoc.x));
                    }
                    else
                    {
                        coordFmt = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_ReportData_CoordE_Meters);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_Easting, coordFmt.ToString(measuredLoc.x));
                        coordFmt = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_ReportData_CoordN_Meters);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_Northing, coordFmt.ToString(measuredLoc.y));
                    }

            #endregion
                    IDoubleFormatter eleFmt;
                    // One elevation formatter is shared by the measured, design and top-of-stake
                    // rows, so all three display with the same format.
                    eleFmt = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_ReportData_CoordZ_Meters);

                    reportGroupItem.AddItem(SCS900Strings.Lbl_Elevation, eleFmt.ToString(measuredLoc.z));
                    // Design elevation comes from the stored point's z. For example, measured z
                    // 101.25 beside design z 100.00 lets the following cut/fill row, produced by
                    // the base helper, compare the two.
                    reportGroupItem.AddItem(SCS900Strings.Lbl_DesignElev, eleFmt.ToString(m_stakeoutPoint.Location.z));
                    // The top-of-stake row is added only when that attribute exists; the cast
                    // assumes the stored object is that attribute type.
                    if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                    {
                        JOB_TOPOFSTAKE_ELV elevation = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                        reportGroupItem.AddItem(SCS900Strings.TopOfStake, eleFmt.ToString(elevation.dTopOfStkElv));
                    }

                    AddReportItemForCutFill(reportGroupItem, m_stakeoutPoint.Location, measuredLoc);

                    // These rows appear only when a GenerateStakePtAttributes override stored
                    // design surface info for the staked point.
                    if (GetStakedPtAttribute(PointAttributes.DesignSurfaceInfo) != null)
                    {
                        JOB_DESIGN_SURFACE_INFO surfaceInfo = (JOB_DESIGN_SURFACE_INFO)GetStakedPtAttribute(PointAttributes.DesignSurfaceInfo);

                        // The offset value uses the general coordinate formatter, not the
                        // elevation one.
                        eleFmt = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_ReportData_Coord_Meters);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_SurfaceOffset, eleFmt.ToString(surfaceInfo.dDesignOffset));

                        NLSmartString offsetType;
                        // Any offset type other than vertical is reported as Perpendicular.
                        if (surfaceInfo.eDesignOffsetType == jobDesignOffsetType.JOB_OFFSET_TYPE_VERTICAL)
                        {
                            offsetType = SCS900Strings.Value_Vertical;
                        }
                        else
                        {
                            offsetType = SCS900Strings.Value_Perpendicular;
                        }

                        reportGroupItem.AddItem(SCS900Strings.Lbl_SurfaceOffsetType, offsetType);
                    }

                    return reportGroupItem;

                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME:

                    // Name and code stay null when their attributes are absent, and the nulls are
                    // passed on to the name group builder.
                    NLFixedTextSmartString sStakePtName = null;
                    if (GetStakedPtAttribute(PointAttributes.Name) != null)
                    {
                        sStakePtName = NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Name).ToString());
                    }

                    NLSmartString sStakePtCode = null;
                    if (GetStakedPtAttribute(PointAttributes.Description) != null)
                        sStakePtCode = StakePtCode;
                    return CreateStakedPointNameGroupItem(sStakePtName, sStakePtCode);

                default:
                    break;
            }

            // Fallback for unhandled options: id 0 with empty label strings.
            return new ReportGroupItem(0, NLSmartString.Empty, NLSmartString.Empty);
        }

        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {
            // Base attributes are generated first, then surface info is copied only when the
            // source point carries it.
            base.GenerateStakePtAttributes(stkPoint);

            if (stkPoint[PointAttributes.DesignSurfaceInfo] != null)
            {
                SetStakedPtAttribute(PointAttributes.DesignSurfaceInfo, stkPoint[PointAttributes.DesignSurfaceInfo]);
            }
        }

        protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLoc)
        {
            // The base attributes are set before the surface offset setting is examined.
            base.GenerateStakePtAttributes( measuredLoc, stakeLoc ) ;

            // A zero offset records no surface info. For example, an offset of 0.15 with a loaded,
            // named design records that name, 0.15 and the offset type.
            double surfaceOffset = MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue;
            if (surfaceOffset != 0)
            {
                Brimeto.SCS900.Framework.Data.IDesignSurface designSurface = Data.DataManagement.SCS900ShapeObjectDB.Instance.GetDesignSurface();
                // A missing design surface or an empty design name also skips recording.
                if (designSurface != null && !string.IsNullOrEmpty(designSurface.GetDesignName()))
                {
                    JOB_DESIGN_SURFACE_INFO surfaceInfo = new JOB_DESIGN_SURFACE_INFO();
                    surfaceInfo.wzDesignName  = designSurface.GetDesignName();
                    surfaceInfo.dDesignOffset = MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue;
                    // Only the Vertical setting maps to vertical; every other setting value maps
                    // to perpendicular.
                    surfaceInfo.eDesignOffsetType = (MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue == (int)SurfaceOffsetType.Vertical) ? jobDesignOffsetType.JOB_OFFSET_TYPE_VERTICAL : jobDesignOffsetType.JOB_OFFSET_TYPE_PERPENDICULAR;

                    SetStakedPtAttribute(PointAttributes.DesignSurfaceInfo, surfaceInfo);
                }
            }
        }

        protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
        {
            List<ReportGroupItem> reportGroup = new List<ReportGroupItem>();

            // The name group is added first and the stakeout data group second, so this order is
            // the report order.
            reportGroup.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME, measuredLoc));
            reportGroup.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA, measuredLoc));

            return reportGroup;
        }
            #endregion
    }
}
