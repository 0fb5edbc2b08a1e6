/*
 * Builds stakeout reports by first filling a map of staked-point attributes, then letting a
 * subclass add report group items, then drawing a stake-marking diagram from those same
 * attributes. GenerateReport(NLLocation) computes the attributes from a measured location and the
 * subclass's stakeout location. GenerateReport(IGCPoint) copies them from an existing point and
 * marks the model as report-only. Both base attribute builders clear the map before filling it, so
 * the attribute getters reflect the latest report call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;

namespace Brimeto.SCS900.DataModel
{
	public abstract class BaseStakeoutModel : BasePositionMapModel, IPositionMapModel, IStakeoutModel
	{
		/// <summary>
		/// Sentinel meaning "no value"; it is compared directly against elevations, tolerances and
		/// top-of-stake values throughout.
		/// </summary>
		private const double MissingValue = NLConstants.NL_MISSING_DOUBLE;

		/// <summary>
		/// Keys are ShapeAttribute instances and values are the matching string or JOB_* objects;
		/// it is written through SetStakedPtAttribute, replaced by CopyAttributeMap, and read back
		/// by GenerateReportDiagram.
		/// </summary>
		private Hashtable m_attributeMap;
		
		public BaseStakeoutModel()
		{
			m_attributeMap = new Hashtable();
			// Nothing in this class sets this back to false once GenerateReport(IGCPoint) has set
			// it.
			this.ReportOnlyModel = false;
		}


		public void CopyAttributeMap(BaseStakeoutModel model) {
			m_attributeMap = null;
			// Hashtable.Clone is shallow, so later adds or clears on either map are independent,
			// but both maps reference the same value objects.
			m_attributeMap = (Hashtable)model.m_attributeMap.Clone();
		}

		protected void SetStakedPtAttribute(ShapeAttribute attribute, Object attrObj)
		{
			// A value is stored only when null or when its runtime type exactly equals the
			// attribute's ClassType; a derived or mismatched type is dropped silently. A null
			// value still adds the key, so it shows up when enumerating keys.
			if ((attrObj == null) || (attribute.ClassType == attrObj.GetType()))
			{
				m_attributeMap[attribute] = attrObj;
            }
		}

        protected bool ReportOnlyModel { get; set; }

		public abstract bool IsPointStakeable(NLLocation gpsLoc);

		public abstract NLLocation GetStakeoutLoc(NLLocation gpsLoc);

		/// <summary>
		/// Subclass helper: both locations must be valid, and the GPS location must also be 3D; the
		/// stakeout location may be 2D.
		/// </summary>
		protected bool IsPointStakeable(NLLocation gpsLoc, NLLocation stakeoutLoc)
		{
			if ((stakeoutLoc.IsValid() == false) || (gpsLoc.IsValid() == false))
				return false;

			if (gpsLoc.Is3d()==false)
			{
				return(false);
			}

			return true;
		}


		public NLSmartString StakePtName { get; set; }

		public NLSmartString StakePtCode { get; set; }

		public FxlCodeAttribute FxlAttribute { get; set; }

		public double TopOfStake { get; set; }

		public override Report GenerateReport(NLLocation gpsLoc) 
		{
			// Attributes must be built before the diagram step, because GenerateReportDiagram
			// reads the design point, cut/fill and top of stake back from the map.
			GenerateStakePtAttributes(gpsLoc, GetStakeoutLoc(gpsLoc));

			Report report = new Report();

			foreach (ReportGroupItem groupItem in CreateReportGroupItems(gpsLoc))
				report.AddGroupItem(groupItem);

			GenerateReportDiagram(report, gpsLoc);

			return report;
		}

		protected abstract List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc);

        /// <summary>
        /// A null point, or one that is not an INLPointLocation, yields an empty report; the second
        /// case is also logged.
        /// </summary>
        public virtual Report GenerateReport(IGCPoint stkPoint) 
		{
			Report report = new Report();

			if (stkPoint != null)
			{
				if (stkPoint is INLPointLocation)
				{
					// if the calling app is using SCS900 coordinate, the model must not be used to calculate cutfill, etc.
					this.ReportOnlyModel = true;

					// Attributes come from the point's stored values rather than being computed,
					// and the diagram uses the point's own location as the measured location.
					GenerateStakePtAttributes(stkPoint);
					foreach (ReportGroupItem groupItem in CreateReportGroupItems(stkPoint.Location))
						report.AddGroupItem(groupItem);

					GenerateReportDiagram(report, stkPoint.Location);
				}
				else
					Log.Instance.LogMessage("Stkpoint not of INLPointLocation type",
						new object[] { new LoggingDataItem(stkPoint), 
						new LoggingDataItem("Stkpoint type - " + stkPoint.GetType().ToString())});
			}

			return report;
		}

		protected virtual void GenerateStakePtAttributes(IGCPoint stkPoint)
		{
			m_attributeMap.Clear();

			// Name is always set; each other attribute is copied only when the point carries it.
			SetStakedPtAttribute(PointAttributes.Name, stkPoint.Name);
			if (stkPoint[PointAttributes.Description] != null)
				SetStakedPtAttribute(PointAttributes.Description, stkPoint[PointAttributes.Description]);
			if (stkPoint[PointAttributes.DesignPoint] != null)
				SetStakedPtAttribute(PointAttributes.DesignPoint, stkPoint[PointAttributes.DesignPoint]);
			if (stkPoint[PointAttributes.CutFill] != null)
				SetStakedPtAttribute(PointAttributes.CutFill, stkPoint[PointAttributes.CutFill]);
			if (stkPoint[PointAttributes.CutFillTolerances] != null)
				SetStakedPtAttribute(PointAttributes.CutFillTolerances, stkPoint[PointAttributes.CutFillTolerances]);
			// A stored top of stake equal to the sentinel is skipped, so the diagram treats it the
			// same as having no top of stake.
			if (stkPoint[PointAttributes.TopOfStakeElv] != null &&
				((JOB_TOPOFSTAKE_ELV)stkPoint[PointAttributes.TopOfStakeElv]).dTopOfStkElv != MissingValue)
				SetStakedPtAttribute(PointAttributes.TopOfStakeElv, stkPoint[PointAttributes.TopOfStakeElv]);
		}

		protected virtual void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLocation) 
		{
			m_attributeMap.Clear();

			// StakePtName and StakePtCode are dereferenced without a check, so both must be set
			// before a location-based report.
			SetStakedPtAttribute(PointAttributes.Name, this.StakePtName.ToString());
			SetStakedPtAttribute(PointAttributes.Description, this.StakePtCode.ToString());

			// Create a design point.
			JOB_DESIGN_POINT designPoint = new JOB_DESIGN_POINT();
			designPoint.wzDesignPointName = this.StakePtName.ToString();
			// The design point takes easting, northing and elevation from the stakeout location's
			// x, y and z.
			designPoint.dDesignE = stakeLocation.x;
			designPoint.dDesignN = stakeLocation.y;
			designPoint.dDesignElv = stakeLocation.z;

			Double horizError;
            Double vertError = MissingValue;
			// Only the horizontal error is carried into the cut/fill record; the in/out status
			// depends on the horizontal check alone.
			Boolean stakeoutStatus = IsStakeoutPointInTolerance(stakeLocation, measuredLoc, out horizError, out vertError);

			//Create cutfill structure.
			JOB_CUTFILL cutFill = new JOB_CUTFILL();
			// Cut/fill compares the design elevation with the measured elevation.
			cutFill.dCutFill = NLMath.ComputeCutFill(stakeLocation.z, measuredLoc.z);
			cutFill.dHorzDeviation = horizError;

			//Set Design Point & Cut Fill Attributes.
			SetStakedPtAttribute(PointAttributes.DesignPoint, designPoint);
			SetStakedPtAttribute(PointAttributes.CutFill, cutFill);

			//Create the tolerance structure 
			JOB_CUTFILL_TOLERANCE tolerances = new JOB_CUTFILL_TOLERANCE();
			// The high tolerance is the horizontal tolerance setting, and the low tolerance is
			// left missing.
			tolerances.eTolerance = stakeoutStatus ? jobReportTolerance.STAKEOUT_IN : jobReportTolerance.STAKEOUT_OUT;
			tolerances.dHighTolerance = StakeoutSettingArgs.HorizontalTolerance.DoubleValue;
			tolerances.dLowTolerance = MissingValue;

			SetStakedPtAttribute(PointAttributes.CutFillTolerances, tolerances);

			//Create Top of Stake when stake placement is on and a top of stake is set.
			if (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.StakeLine && this.TopOfStake != MissingValue)
			{
				// Written only when stake placement is StakeLine and TopOfStake is not the
				// sentinel.
				JOB_TOPOFSTAKE_ELV topOfStk = new JOB_TOPOFSTAKE_ELV();
				topOfStk.dTopOfStkElv = this.TopOfStake;

				SetStakedPtAttribute(PointAttributes.TopOfStakeElv, topOfStk);
			}
        }

		/// <summary>
		/// Hashtable key order is not defined, and regenerating a report while this iterator is in
		/// use makes the enumerator throw.
		/// </summary>
		public virtual System.Collections.Generic.IEnumerator<ShapeAttribute> GetStakedPtAttributes()
		{
			foreach (ShapeAttribute attribute in m_attributeMap.Keys)
				yield return attribute;
		}

		public virtual Object GetStakedPtAttribute(ShapeAttribute attribute)
		{
			// An absent key returns null; callers test for null to detect a missing attribute.
			return m_attributeMap[attribute];
		}

		/// <summary>
		/// If either location is invalid, both errors become the sentinel and the result is false.
		/// The vertical error is computed only when both locations are 3D.
		/// </summary>
		public bool IsStakeoutPointInTolerance(NLLocation designLoc, NLLocation stakeoutPt, out Double horzError, out Double vertError)
		{
			//Compute Horizontal Error
			if (!designLoc.IsValid() || !stakeoutPt.IsValid())
            {
                horzError = MissingValue;
                vertError = MissingValue;
                return false;
            }
			
			horzError = designLoc.Inverse(stakeoutPt);
			if (designLoc.Is3d() == false || stakeoutPt.Is3d() == false)
                vertError = MissingValue;
			else
				designLoc.VerticalDistance(stakeoutPt, out vertError);

			Double horizTol = StakeoutSettingArgs.HorizontalTolerance.DoubleValue;
            // The comparison is strict: with a tolerance of 0.05 and an error of exactly 0.05, the
            // point is out of tolerance.
            return ((horzError < horizTol));
		}


		protected void AddReportItemForCutFill(ReportGroupItem groupItem, NLLocation designLoc, NLLocation measuredLoc) {
			AddReportItemForCutFill(groupItem, NLMath.ComputeCutFill(designLoc.z, measuredLoc.z));
		}

		protected void AddReportItemForCutFill(ReportGroupItem groupItem, Double cutFillValue) 
		{
			IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SevenDigitNoPaddingWithSign);
			// The label alone carries the direction, because the number is formatted as an
			// absolute value.
			groupItem.AddItem(NLMath.IsCut(cutFillValue) ? SCS900Strings.Lbl_Cut : SCS900Strings.Lbl_Fill, df.ToString(NLMath.Abs(cutFillValue)));
		}

		protected void AddReportItemStakedLoc(ReportGroupItem groupItem, NLLocation stakedLoc, Boolean includeElevation) {
			NLCompoundSmartString yPt = SCS900Strings.Lbl_StakedItemFormat(SCS900Strings.Lbl_Y);
			NLCompoundSmartString xPt = SCS900Strings.Lbl_StakedItemFormat(SCS900Strings.Lbl_X);
			// An xy order lists X before Y; any other order value lists Y first.
			CoordinateOrders order = (CoordinateOrders)OpenWOWorkflowArgs.CoordinateOrder.IntValue;

			//Get formatters.
			IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ThreeDigitWithPadding);

			//Get x,y,z , if set as order = 1 y x else x and y
			NLSmartString x, y;
			y = df.ToString(stakedLoc.y);
			x = df.ToString(stakedLoc.x);
            if (order == CoordinateOrders.xy)
			{
				groupItem.AddItem(xPt, x);
				groupItem.AddItem(yPt, y);

			}
			else
			{
				groupItem.AddItem(yPt, y);
				groupItem.AddItem(xPt, x);
			}
			// Elevation uses the seven-digit signed format, unlike the padded three-digit format
			// used for x and y.
			if (includeElevation == true) 
			{
				NLCompoundSmartString zPt = SCS900Strings.Lbl_StakedItemFormat(SCS900Strings.Lbl_Z);
				NLSmartString z = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SevenDigitNoPaddingWithSign).ToString(stakedLoc.z);
				groupItem.AddItem(zPt, z);
			}

		}


        protected virtual void GenerateReportDiagram(Report report, NLLocation measuredLoc)
        {
            // A point staked without a design point has no design elevation to mark.
            if (GetStakedPtAttribute(PointAttributes.DesignPoint) == null)
                return;
            JOB_DESIGN_POINT stkpt = (JOB_DESIGN_POINT)(GetStakedPtAttribute(PointAttributes.DesignPoint));
            JOB_CUTFILL stkptCutFill = (JOB_CUTFILL)(GetStakedPtAttribute(PointAttributes.CutFill));
            double topOfStakeElevation = MissingValue;

			// With no stored top of stake, the elevation stays at the sentinel for the calculation
			// below.
			if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
				topOfStakeElevation = ((JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv)).dTopOfStkElv;

            double cutFillToSubGrade = MissingValue, cutFillToStake = MissingValue, stakeMarkValue = MissingValue;
            bool isCut = false;
            // Fills the subgrade and stake-mark differences, the cut flag and the mark value from
            // the measured, design and top-of-stake elevations.
            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, stkpt.dDesignElv, topOfStakeElevation,
                ref cutFillToSubGrade, ref cutFillToStake, ref isCut, ref stakeMarkValue);

            // A stored top of stake forces StakeLine mode; otherwise the stake placement setting
            // decides.
            StakeoutSettingArgs.StakeMarkingTypes stakeMarkingLines = (StakeoutSettingArgs.StakeMarkingTypes)
				(topOfStakeElevation != MissingValue ?
					    (int)StakeoutSettingArgs.StakeMarkingTypes.StakeLine
                        : StakeoutSettingArgs.StakePlacement.IntValue);

            IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ThreeDigitWithPadding);

            // The measured-point diagram is used for tMeasuredPt mode, or for StakeLine with no
            // top of stake. It takes its sign from the stored cut/fill: negative gives a fill
            // label and anything else gives a cut label. No stake-marking group item is added in
            // this case.
            if (stakeMarkingLines == StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt ||
                (stakeMarkingLines == StakeoutSettingArgs.StakeMarkingTypes.StakeLine && NLConstants.IsMissingValue(topOfStakeElevation)))
            {
                // The lambda defers drawing the bitmap until the report asks for it.
                report.AddDiagram(new GetReportBitmapHandler(() => SCS900Bitmaps.stakemark_measuredpoint(
                    stkptCutFill.dCutFill < 0d ? SCS900Strings.Lbl_Fill_Abbr : SCS900Strings.Lbl_Cut_Abbr,
                    df.ToString(NLMath.Abs(stkptCutFill.dCutFill), false, false))));
                return;
            }

            NLSmartString lbl_Cut_Fill = isCut ? SCS900Strings.Lbl_Cut_Abbr : SCS900Strings.Lbl_Fill_Abbr;
            NLSmartString subGradeDiff = df.ToString(cutFillToSubGrade);
            NLSmartString stakeMarkingDiff = df.ToString(cutFillToStake);

            // The stake-marking text combines the difference at the stake with the cut or fill
            // label and the subgrade difference.
            NLSmartString stakeMarkInfo = SCS900Strings.Log_StakeMarkInfoFormat(stakeMarkingDiff,
                NLSmartString.FromFixedText("", lbl_Cut_Fill, subGradeDiff));
            ReportGroupItem groupItem = new ReportGroupItem((uint)ReportGroupItemTag.StakeMarking_RGItem,
                SCS900Strings.Lbl_StakeMarking, stakeMarkInfo);
            report.AddGroupItem(groupItem);

            // One of four diagrams is chosen from two things: whether a top of stake exists, and
            // whether the mark is a cut or a fill.
            if (topOfStakeElevation == MissingValue)
            {
                if (isCut)
                    report.AddDiagram(new GetReportBitmapHandler(() => SCS900Bitmaps.stakemark_cut(stakeMarkingDiff, lbl_Cut_Fill, subGradeDiff)));
                else
                    report.AddDiagram(new GetReportBitmapHandler(() => SCS900Bitmaps.stakemark_fill(stakeMarkingDiff, lbl_Cut_Fill, subGradeDiff)));
            }
            else
            {
                if (isCut)
                    report.AddDiagram(new GetReportBitmapHandler(() => SCS900Bitmaps.stakemark_top_cut(stakeMarkingDiff, lbl_Cut_Fill, subGradeDiff)));
                else
                    report.AddDiagram(new GetReportBitmapHandler(() => SCS900Bitmaps.stakemark_top_fill(stakeMarkingDiff, lbl_Cut_Fill, subGradeDiff)));
            }
        }

		/// <summary>
		/// The name row is always added, showing empty text for a null name; the code row is added
		/// only for a non-null, non-empty description.
		/// </summary>
		public static ReportGroupItem CreateStakedPointNameGroupItem(NLSmartString ptName, NLSmartString ptDesc){
			ReportGroupItem groupItem = new ReportGroupItem((uint)ReportGroupItemTag.FromName_RGItem, null, null);
			groupItem.AddItem(SCS900Strings.Lbl_PointName
				, (ptName == null ? NLSmartString.Empty : ptName));

			//Add Point Description Field based on model values.
			if (ptDesc != null && (!(ptDesc.IsEmpty())))
				groupItem.AddItem(SCS900Strings.Lbl_PointCode, ptDesc);

			return (groupItem);
		}
	}
}
