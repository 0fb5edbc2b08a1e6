using System;
using System.Collections;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Resources;
using IGCPoint = Brimeto.SCS900.Framework.Data.IGCPoint;
using JOB_INSPECTION_RESULT_GROUP = Brimeto.SCS900.Framework.Data.JOB_INSPECTION_RESULT_GROUP;
using GCJobPoint = Brimeto.SCS900.Data.JobData.GCJobPoint;
using GCBaseJobShapeObject = Brimeto.SCS900.Data.JobData.GCBaseJobShapeObject;

namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// An abstract checkedModel of <ICheckModel> to incorporate common behavior required by
	/// checked base checkedModel types. 
	/// </summary>
	/// <remarks><strong>Do not</strong> directly implement the ICheckModel interface when only the
	/// common fuctionality defined here is needed. Instead, developers should inherit from
	/// BaseCheckModel and override those methods requiring checkedModel-specific behavior.</remarks>
	public abstract class BaseCheckModel : BasePositionMapModel, IPositionMapModel, ICheckModel
	{
		private const double INVALID_DOUBLE = NLConstants.NL_MISSING_DOUBLE;

		private Hashtable checkedPtAttMap = new Hashtable();
		private bool m_reportOnlyModel;

		//method to copy the attribute map
		public void CopyAttributeMap(BaseCheckModel model)
		{
			checkedPtAttMap = null;
			checkedPtAttMap = (Hashtable)model.checkedPtAttMap.Clone();
		}

		//method to set item to the attribute map
		protected void SetCheckedPtAttribute(ShapeAttribute attribute, object attrObj)
		{
			if (attrObj != null && attribute.ClassType != attrObj.GetType())
				return;
			checkedPtAttMap[attribute] = attrObj;
		}//eof mthod

		protected bool ReportOnlyModel
		{
			get { return m_reportOnlyModel; }
			set { m_reportOnlyModel = value; }
		}

		private NLSmartString checkedPtName;

		/// <summary>
		/// Name of the checked point.
		/// </summary>
		public NLSmartString CheckPtName
		{
			get { return checkedPtName; }
			set { checkedPtName = value; }
		}

		private NLSmartString checkedPtCode;

		/// <summary>
		/// Description of the checked point.
		/// </summary>
		public NLSmartString CheckPtCode
		{
			get { return checkedPtCode; }
			set { checkedPtCode = value; }
		}

		private double? horzToleranceOverride = null;

		public double? HorizontalTolerance
		{
			get { return horzToleranceOverride; }
		}


		public abstract bool IsPointCheckable(NLLocation gpsLoc);

		protected bool IsPointCheckable(NLLocation gpsLoc, NLLocation checkLoc)
		{
			if (!checkLoc.IsValid() || !gpsLoc.IsValid()) return false;
			if (!gpsLoc.Is3d()) return false;
			return true; //default
		}

		/// <summary>
		/// Gets the checked NLLocation.
		/// </summary>
		/// <param name="gpsLoc"></param>
		/// <returns></returns>
		public abstract NLLocation GetCheckLoc(NLLocation gpsLoc);

		/// <summary>
		/// Check if the checked point is inspected completely.
		/// </summary>
		/// <returns></returns>
		public abstract bool IsInspectionComplete(NLLocation shotLocation);

		/// <returns>The type of point being checked.</returns>
		public virtual jobPointRecType GetRecType()
		{
			return jobPointRecType.jobCheckedRec;
		}

		/// <summary>
		/// Generates the report groups to do the shot.
		/// </summary>
		/// <param name="gpsLoc">THe location where the rover was at.</param>
		/// <returns></returns>
		public override Report GenerateReport(NLLocation gpsLoc)
		{
			GenerateCheckPtAttributes(gpsLoc, GetCheckLoc(gpsLoc));
			Report report = new Report();
			foreach (ReportGroupItem groupItem in CreateReportGroupItems(gpsLoc))
			{
				report.AddGroupItem(groupItem);
			}
			return report;
		}

		public Report GenerateReport(NLLocation gpsLoc, double? xyTolerance)
		{
			horzToleranceOverride = xyTolerance;
			GenerateCheckPtAttributes(gpsLoc, GetCheckLoc(gpsLoc));
			Report report = new Report();
			foreach (ReportGroupItem groupItem in CreateReportGroupItems(gpsLoc))
			{
				report.AddGroupItem(groupItem);
			}
			return report;
		}

		/// <summary>
		/// Generates a report group item containing the specified check point name
		/// and description.
		/// </summary>
		/// <param name="ptName">Check point name.</param>
		/// <param name="ptDesc">Check point description.</param>
		/// <returns></returns>
		public static ReportGroupItem CreateCheckedPointNameGroupItem(NLSmartString ptName,
			NLSmartString ptDesc)
		{
			ReportGroupItem groupItem = new ReportGroupItem(
				(uint)jobReportType.REPTYPE_JOBPT, null, null);
			groupItem.AddItem(SCS900Strings.Lbl_PointName, ptName == null ? NLSmartString.Empty : ptName);
			if (ptDesc != null && !ptDesc.IsEmpty())
			{
				groupItem.AddItem(SCS900Strings.Lbl_PointCode, ptDesc);
			}
			return groupItem;
		}

		/// <summary>
		/// Generate the ReportGroupItems.
		/// </summary>
		/// <param name="measuredLoc"></param>
		/// <returns></returns>
		protected abstract List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc);

		/// <summary>
		/// Get the substype of the checked point type.
		/// </summary>
		/// <returns>the <see cref="jobPointSubType"/> value of the checked point type.</returns>
		public abstract jobPointSubType GetSubType();


		/// <summary>
		/// Get the checked point attribute value for the specific attribute.
		/// </summary>
		/// <param name="attribute"></param>
		/// <returns></returns>
		public virtual object GetCheckedPtAttribute(ShapeAttribute attribute)
		{
			return checkedPtAttMap[attribute];
		}

		/// <summary>
		/// Enumerates the attributes stored for the checked point.
		/// </summary>
		/// <returns></returns>
		public virtual IEnumerator<ShapeAttribute> GetCheckedPtAttributes()
		{
			foreach (ShapeAttribute attribute in checkedPtAttMap.Keys)
			{
				yield return attribute;
			}
		}

		/// <summary>
		/// Checks to see if the value of the specified vertical error is within the 
		/// minimum vertical error tolerance value. 
		/// </summary>
		/// <param name="vertErr">Vertical error</param>
		/// <returns>True if the vertical error is within the predefined tolernace value.</returns>
		public bool IsCheckPointVertInTolerence(double vertErr)
		{
			const double MIN_VERT_ERR_TOLERANCE = 5;
			return (Math.Abs(vertErr) < MIN_VERT_ERR_TOLERANCE);
		}

		/// <summary>
		/// Checks to see if the end checked point is within the required XY tolerance
		/// distance of the checked point.
		/// </summary>
		/// <param name="designLoc">Checked NLLocation from workflow args.</param>
		/// <param name="checkPt">On object survey NLLocation.</param>
		/// <returns></returns>
		public bool IsCheckPointInTolerance(NLLocation designLoc, NLLocation checkPt,
			double? xytolerance, out double horzError, out double vertError)
		{
			if (designLoc.IsValid() && checkPt.IsValid())
			{
				horzError = designLoc.Inverse(checkPt);
				vertError = INVALID_DOUBLE;
				if (designLoc.Is3d())
				{
					if (checkPt.Is3d())
					{
						designLoc.VerticalDistance(checkPt, out vertError);
					}
				}
			}
			else
			{
				horzError =
				vertError = INVALID_DOUBLE;
				return false;
			}
			return (!xytolerance.HasValue) || (horzError < xytolerance.Value);
		}

		/// <summary>
		/// Generates all the checked point attributes for reporting.
		/// </summary>
		/// <param name="chkPoint">Checked point model.</param>
		protected virtual void GenerateCheckPtAttributes(IGCPoint chkPoint)
		{
			checkedPtAttMap.Clear();
			SetCheckedPtAttribute(PointAttributes.Name, chkPoint.Name);
			if (chkPoint[PointAttributes.Description] != null)
			{
				SetCheckedPtAttribute(PointAttributes.Description, chkPoint[PointAttributes.Description]);
			}
			if (chkPoint[PointAttributes.DesignPoint] != null)
			{
				SetCheckedPtAttribute(PointAttributes.DesignPoint, chkPoint[PointAttributes.DesignPoint]);
			}
			if (chkPoint[PointAttributes.CutFill] != null)
			{
				SetCheckedPtAttribute(PointAttributes.CutFill, chkPoint[PointAttributes.CutFill]);
			}
			if (chkPoint[PointAttributes.CutFillTolerances] != null)
			{
				SetCheckedPtAttribute(PointAttributes.CutFillTolerances,
					chkPoint[PointAttributes.CutFillTolerances]);
			}
			if (chkPoint[PointAttributes.TopOfStakeElv] != null)
			{
				JOB_TOPOFSTAKE_ELV ecTopOfStakeElv =
					(JOB_TOPOFSTAKE_ELV)chkPoint[PointAttributes.TopOfStakeElv];
				if (ecTopOfStakeElv.dTopOfStkElv != INVALID_DOUBLE)
				{
					SetCheckedPtAttribute(PointAttributes.TopOfStakeElv,
						chkPoint[PointAttributes.TopOfStakeElv]);
				}
			}
		}

		/// <summary>
		/// Generates all the checked point attributes for reporting.
		/// </summary>
		/// <param name="measuredLoc">Display object NLLocation.</param>
		/// <param name="checkLocation">Checked NLLocation.</param>
		protected virtual void GenerateCheckPtAttributes(NLLocation measuredLoc, NLLocation checkLocation)
		{
			checkedPtAttMap.Clear();
			JOB_DESIGN_POINT pt = new JOB_DESIGN_POINT();
			pt.dDesignE = checkLocation.x;
			pt.dDesignN = checkLocation.y;
			pt.dDesignElv = checkLocation.z;
			pt.wzDesignPointName = CheckPtName.ToString();

			bool inTolerance = IsCheckPointInTolerance(checkLocation, measuredLoc, HorizontalTolerance,
				out var horzDev, out var vertDev);

			var cutFill = new JOB_CUTFILL();
			cutFill.dCutFill = NLMath.ComputeCutFill(checkLocation.z, measuredLoc.z);
			cutFill.dHorzDeviation = horzDev;

			var cutFillTolerance = new JOB_CUTFILL_TOLERANCE();
			cutFillTolerance.dHighTolerance = CheckSettingArgs.HorizontalTolerance.DoubleValue;
			cutFillTolerance.dLowTolerance = INVALID_DOUBLE;
			cutFillTolerance.eTolerance = inTolerance ? jobReportTolerance.STAKEOUT_IN : jobReportTolerance.STAKEOUT_OUT;

			SetCheckedPtAttribute(PointAttributes.Name, CheckPtName.ToString());
			SetCheckedPtAttribute(PointAttributes.Description, CheckPtCode.ToString());
			SetCheckedPtAttribute(PointAttributes.DesignPoint, pt);
			SetCheckedPtAttribute(PointAttributes.CutFill, cutFill);
			SetCheckedPtAttribute(PointAttributes.CutFillTolerances, cutFillTolerance);
		}

		/// <summary>
		/// Adds a report group item with the checked point's NLLocation.
		/// </summary>
		/// <param name="groupItem">ReportGroup item to add.</param>
		/// <param name="checkedLoc">Checked NLLocation.</param>
		protected void AddReportItemCheckedLoc(ReportGroupItem groupItem, NLLocation checkedLoc,
			bool includeElevation)
		{
			NLSmartString labelY = SCS900Strings.Lbl_CheckedN;
			NLSmartString labelX = SCS900Strings.Lbl_CheckedE;
			IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing);
			NLSmartString valueY = formatter.ToString(checkedLoc.y);
			NLSmartString valueX = formatter.ToString(checkedLoc.x);
			switch ((CoordinateOrders)OpenWOWorkflowArgs.CoordinateOrder.IntValue)
			{
				case CoordinateOrders.yx:
					groupItem.AddItem(labelY, valueY);
					groupItem.AddItem(labelX, valueX);
					break;
				default:
					groupItem.AddItem(labelX, valueX);
					groupItem.AddItem(labelY, valueY);
					break;
			}

			if (includeElevation)
			{
				NLSmartString labelZ = SCS900Strings.Lbl_CheckedZ;
				NLSmartString value = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(checkedLoc.z);
				groupItem.AddItem(labelZ, value);
			}
		}

		public bool WasLastInspectionPassed(IGCPoint measurePoint)
		{
			if (measurePoint == null)
				throw new ArgumentNullException(nameof(measurePoint));
			GCJobPoint jobPointRowEx = measurePoint as GCJobPoint;
			JOB_INSPECTION_RESULT_GROUP ecInspectionResult =
				(JOB_INSPECTION_RESULT_GROUP)jobPointRowEx[PointAttributes.InspectionResultGroup];
			if (ecInspectionResult.eInspectionResult == jobInspectionResultType.jobInspectionResultTypePass)
				return true;
			return false;
		}
	}//eof class
}//eof namespace
