/*
 * Models staking out against a design plane. The constructor reads the global plane settings to
 * build a level plane, a sloping plane anchored at a named point, or a plane through three named
 * points. It then applies the offset settings and keeps the point to be staked. Stakeability and
 * stake position come from that point, while design elevation comes from the plane at the queried
 * position. Reports combine a point-name group with a stake-data group holding coordinates,
 * elevations, cut/fill and surface-offset details taken from staked-point attributes.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Map;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.DataModel
{
    public class StakeoutPlaneDataModel : BaseStakeoutModel,
         IStakeoutPlaneModel
    {
		//--fields--
        // position of the stakeout point
		readonly IGCPoint m_stakeoutPoint = null;

        // Plane used to store 3d plane information 
        private IPlane m_workingPlane = null;

		#region Base Overrides

        //--Properties--
        public IPlane WorkingPlane
        {
            // Returns the plane built in the constructor; no other member of this class reassigns
            // it.
            get
            {
                return m_workingPlane;
            }
        }


		#endregion
		#region Constructors
        /// <summary>
        /// Plane type, elevation, slopes and point names are read only here, so later changes to
        /// those settings reach a new instance only. Offset settings can be re-applied through
        /// UpdateOffsetValue.
        /// </summary>
        public StakeoutPlaneDataModel(IGCPoint stakeoutPoint)
		{
			// Plane type is compared as an int, and any value other than Level or Sloping takes
			// the three-point branch.
			if (StakeoutPlaneSettingsArgs.PlaneType.IntValue == (int)CurrentPlaneType.Level)
			{
				m_workingPlane = new LevelPlane(StakeoutPlaneSettingsArgs.PlaneElevation.DoubleValue);
			}
			else if (StakeoutPlaneSettingsArgs.PlaneType.IntValue == (int)CurrentPlaneType.Sloping)
			{
				// The named origin point is looked up in the shape database, and its Location
				// anchors the slope, grade and left and right cross slopes.
				IGCPoint gcOriginalPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.OriginalPoint.StringValue);
				m_workingPlane = new SlopingPlane(gcOriginalPoint.Location, StakeoutPlaneSettingsArgs.SlopeDirection.DoubleValue, StakeoutPlaneSettingsArgs.SlopeGrade.DoubleValue, StakeoutPlaneSettingsArgs.CrossSlopeLeft.DoubleValue, StakeoutPlaneSettingsArgs.CrossSlopeRight.DoubleValue);
			}
			else
			{
                // Three points are resolved by name, and their locations define the plane.
                IGCPoint gcFirstPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.PlaneFirstPoint.StringValue);
                IGCPoint gcSecPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);
                IGCPoint gcThirdPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.PlaneThirdPoint.StringValue);
                m_workingPlane = new ThreePointPlane(gcFirstPoint.Location, gcSecPoint.Location, gcThirdPoint.Location);
			}
			m_stakeoutPoint = stakeoutPoint;
			// This call dereferences m_workingPlane, so it must come after the branch above
			// assigns the plane.
			UpdateOffsetValue();
		}
		#endregion
        /// <summary>
        /// Public, so callers can push changed offset settings into the existing plane. Init runs
        /// only after both the offset type and the offset value are set.
        /// </summary>
        public void UpdateOffsetValue()
        {
            // The stored int setting is cast directly to SurfaceOffsetType.
            m_workingPlane.SetOffsetType((SurfaceOffsetType)StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue);
            m_workingPlane.SetOffsetValue(StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue);

            m_workingPlane.Init();
        }
        #region BaseStakeoutModel Overrides

        /// <summary>
        /// Returns null rather than an empty sequence, so callers get no plan-view objects from
        /// this model; the cross-section method below does the same.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            return null;
        }

        public override IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            return null;
        }

        /// <summary>
        /// Without a stake point nothing is stakeable; otherwise the base overload decides, using
        /// the stake point's location.
        /// </summary>
        public override bool IsPointStakeable(NLLocation gpsLoc)
        {
            if (m_stakeoutPoint == null)
            {
                return false;
            }

            return IsPointStakeable(gpsLoc, m_stakeoutPoint.Location);
        }

        /// <summary>
        /// calculate based on gps location, stake position
        /// </summary>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            // gpsLoc is not used: the result is either the fixed stake point or an invalid
            // location.
            if (m_stakeoutPoint != null)
            {
                return m_stakeoutPoint.Location;
            }

            return NLLocation.GetInvalidLoc();
        }

        /// <summary>
        /// The plane computes the elevation at the given position; NL_MISSING_DOUBLE marks the case
        /// where no plane exists.
        /// </summary>
        public double GetDesignElevation(NLLocation gpsLoc)
        {
            if (m_workingPlane != null)
            {
                return m_workingPlane.GetDesignElevation(gpsLoc);
            }

            return NLConstants.NL_MISSING_DOUBLE;
        }
        
        /// <summary>
        /// Only two display options produce content; any other value yields an empty group with id
        /// 0.
        /// </summary>
        public virtual ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            if (nDisplayOp == (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA)
            {
                ReportGroupItem reportGroupItem = new ReportGroupItem(nDisplayOp, SCS900Strings.Lbl_StakeData);

                IDoubleFormatter formatter;
                // With yx order, northing (y) is listed first. For example, x=500 and y=1200 give
                // a Northing row of 1200 followed by an Easting row of 500; otherwise easting
                // comes first.
                if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == (int)CoordinateOrders.yx)
                {
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing);
                    reportGroupItem.AddItem(SCS900Strings.Lbl_Northing, formatter.ToString(measuredLoc.y));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting);
                    reportGroupItem.AddItem(SCS900Strings.Lbl_Easting, formatter.ToString(measuredLoc.x));
                }
                else
                {
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting);
                    reportGroupItem.AddItem(SCS900Strings.Lbl_Easting, formatter.ToString(measuredLoc.x));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing);
                    reportGroupItem.AddItem(SCS900Strings.Lbl_Northing, formatter.ToString(measuredLoc.y));
                }

                // The elevation formatter is reused for measured elevation, design elevation and
                // top of stake.
                formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
                reportGroupItem.AddItem(SCS900Strings.Lbl_Elevation, formatter.ToString(measuredLoc.z));
                // Design elevation is the working plane's at the measured position.
                reportGroupItem.AddItem(SCS900Strings.Lbl_DesignElev, formatter.ToString(GetDesignElevation(measuredLoc)));

                // Top of stake appears only when the base class has stored that attribute for the
                // staked point.
                if (GetStakedPtAttribute(Framework.Data.PointAttributes.TopOfStakeElv) != null)
                {
                    JOB_TOPOFSTAKE_ELV topOfStake = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(Framework.Data.PointAttributes.TopOfStakeElv);
                    reportGroupItem.AddItem(SCS900Strings.TopOfStake, formatter.ToString(topOfStake.dTopOfStkElv));
                }

                // Cut/fill is computed between the stake point's location and the measured
                // location.
                AddReportItemForCutFill(reportGroupItem, m_stakeoutPoint.Location, measuredLoc);

                if (GetStakedPtAttribute(Framework.Data.PointAttributes.DesignSurfaceInfo) != null)
                {
                    // Surface offset uses the offset formatter instead of the elevation formatter.
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Offset);
                    JOB_DESIGN_SURFACE_INFO stInfo = (JOB_DESIGN_SURFACE_INFO)GetStakedPtAttribute(Framework.Data.PointAttributes.DesignSurfaceInfo);
                    reportGroupItem.AddItem(SCS900Strings.Lbl_SurfaceOffset, formatter.ToString(stInfo.dDesignOffset));

                    // Offset type defaults to vertical; only the perpendicular enum value changes
                    // the label.
                    NLSmartString value = SCS900Strings.Value_Vertical;
                    if (stInfo.eDesignOffsetType == jobDesignOffsetType.JOB_OFFSET_TYPE_PERPENDICULAR)
                    {
                        value = SCS900Strings.Value_Perpendicular;
                    }
                    reportGroupItem.AddItem(SCS900Strings.Lbl_SurfaceOffsetType, value);
                }

                return reportGroupItem;
            }

            if (nDisplayOp == (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME)
            {
                // Name and code are each passed as null when their attribute is missing; the code
                // text comes from StakePtCode rather than from the attribute itself.
                NLSmartString pointName = GetStakedPtAttribute(Framework.Data.PointAttributes.Name) != null
                    ? NLSmartString.FromFixedText(GetStakedPtAttribute(Framework.Data.PointAttributes.Name).ToString())
                    : null;
                NLSmartString pointCode = GetStakedPtAttribute(Framework.Data.PointAttributes.Description) != null ? StakePtCode : null;
                return CreateStakedPointNameGroupItem(pointName, pointCode);
            }

            return new ReportGroupItem(0, NLSmartString.Empty, NLSmartString.Empty);
        }

        /// <summary>
        /// Both GenerateStakePtAttributes overrides only forward to the base implementation.
        /// </summary>
        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {

            base.GenerateStakePtAttributes(stkPoint);
        }

        protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLoc)
        {
           
            base.GenerateStakePtAttributes(measuredLoc,stakeLoc);
        }

        protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
        {
            List<ReportGroupItem> rgItemList = new List<ReportGroupItem>();
            // The name group is added before the stake-data group, which fixes their order in the
            // report.
            rgItemList.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME, measuredLoc));
            rgItemList.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA, measuredLoc));
            
            return  rgItemList;
        }
        #endregion
    }
}
