/*
 * Holds one check of a single design point or of a line, and turns a measured shot into saved
 * point attributes and grouped report entries. The constructor fixes the design location and marks
 * the station and offset values as unset. The attribute overrides copy or build station/offset
 * records. The report methods read those records back, together with the reference alignment, to
 * fill the report sections. Line checks add design and measured station/offset data, and their
 * completion is decided by the inspection manager; point checks only report reference-line station
 * and offset.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    public class CheckPointOrLineDataModel : BaseCheckModel
    {
        /// <summary>
        /// Design point being checked; may be null, in which case IsPointCheckable always returns
        /// false.
        /// </summary>
        public readonly IGCPoint CheckPoint;
        /// <summary>
        /// Chooses between line-check and point-check behaviour in completion, sub type, attribute
        /// generation and report building.
        /// </summary>
        public readonly bool IsLineCheck;

        /// <summary>
        /// The four station/offset values start as GCGlobalConstants.NullDouble and are only
        /// written into attributes for line checks, where NullDouble entries are later skipped in
        /// the report.
        /// </summary>
        public double MeasuredStation { get; set; }
        public double MeasuredOffset { get; set; }
        public double DesignStation { get; set; }
        public double DesignOffset { get; set; }

        public List<IGCPoint> CheckLinePoints = new List<IGCPoint>();

        public NLLocation CheckLocation;

        public IGCPolyline CheckLine;

        /// <summary>
        /// The check location is the explicit location if one is given, else the check point's
        /// location, else an invalid location, so CheckLocation is never left null by this
        /// constructor.
        /// </summary>
        public CheckPointOrLineDataModel(IGCPoint checkPoint, NLLocation checkLocation, bool isLineCheck)
        {
            CheckPoint = checkPoint;
            IsLineCheck = isLineCheck;

            if (checkLocation != null)
            {
                CheckLocation = checkLocation;
            }
            else
            {
                if (CheckPoint != null)
                {
                    CheckLocation = checkPoint.Location;
                }
                else
                {
                    CheckLocation = NLLocation.GetInvalidLoc();
                }
            }

            // NullDouble marks each value as not yet computed, so a report built before they are
            // set omits the stations instead of showing a zero.
            MeasuredStation = GCGlobalConstants.NullDouble;
            MeasuredOffset = GCGlobalConstants.NullDouble;
            DesignStation = GCGlobalConstants.NullDouble;
            DesignOffset = GCGlobalConstants.NullDouble;
        }

        /// <summary>
        /// Derived classes can override this method if they wish to process the inspection information differently when this point gets checked.
        /// </summary>
        /// <param name="shotLocation"></param>
        /// <returns></returns>
        public override bool IsInspectionComplete(NLLocation shotLocation)
        {
           // A point check is complete as soon as it is shot. A line check asks the inspection
           // manager, passing the active object only if it is an IGCUtilityLinePolyline; the
           // as-cast yields null for any other type.
           return !IsLineCheck || 
                SCS900ShapeObjectDB.Instance.InspectionDataManager.IsPipeInspectionToBecomeComplete(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject as IGCUtilityLinePolyline, shotLocation);
        }
        /// <summary>
        /// Derived classes can override this method 
        /// </summary>
        /// <returns></returns>
        public override jobPointSubType GetSubType()
        {
            return IsLineCheck ? jobPointSubType.JOB_CHECK_LINE : jobPointSubType.JOB_CHECK_POINT;
        }

        /// <summary>
        /// Gets the IMap Objects to display in the Plan View
        /// </summary>
        /// <param name="gpsLoc"></param>
        /// <param name="UI"></param>
        /// <returns></returns>
        public override IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            // Produces an empty sequence, so plan-view callers get nothing to draw rather than
            // null.
            yield break;
        }
        public override IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            // Unlike the plan view, this returns null, so callers must test for null before
            // enumerating.
            return null;
        }

        protected override void GenerateCheckPtAttributes(IGCPoint chkPoint)
        {
            base.GenerateCheckPtAttributes(chkPoint);
            // Each station/offset record is copied from the source point only when it exists
            // there; an absent one leaves the checked point without that attribute.
            if (chkPoint[PointAttributes.DesignStationOffset] != null)
                SetCheckedPtAttribute(PointAttributes.DesignStationOffset,
            chkPoint[PointAttributes.DesignStationOffset]);
            if (chkPoint[PointAttributes.MeasuredStationOffset] != null)
                SetCheckedPtAttribute(PointAttributes.MeasuredStationOffset,
                    chkPoint[PointAttributes.MeasuredStationOffset]);
        }

        protected override void GenerateCheckPtAttributes(NLLocation measuredLoc, NLLocation checkLocation)
        {
            base.GenerateCheckPtAttributes(measuredLoc, checkLocation);
            // Only line checks store station/offset records, built from the current property
            // values; those may still be NullDouble if never assigned, which
            // AddStationInfoToReport then leaves out.
            if (IsLineCheck)
            {
                JOB_STATIONOFFSET dsPt = new JOB_STATIONOFFSET();
                dsPt.dStation = DesignStation;
                dsPt.dOffset = DesignOffset;
                JOB_STATIONOFFSET msPt = new JOB_STATIONOFFSET();
                msPt.dStation = MeasuredStation;
                msPt.dOffset = MeasuredOffset;
                SetCheckedPtAttribute(PointAttributes.DesignStationOffset, dsPt);
                SetCheckedPtAttribute(PointAttributes.MeasuredStationOffset, msPt);
            }
        }
        
        /// <summary>
        /// Call to find out if this check is active based on the current inspection state.  
        /// Will always be the case for stakeout / pointcheck / alignment 
        /// Will be decided by InspectionDataManager for Inspection.
        /// </summary>
        public override bool IsPointCheckable(NLLocation gpsLoc)
        {
            // A missing check point makes the check inactive, even for a line check whose
            // CheckLocation came from the explicit argument.
            if (CheckPoint == null)
            {
                return false;
            }
            return IsPointCheckable(gpsLoc, CheckLocation);
        }

        public override NLLocation GetCheckLoc(NLLocation gpsLoc)
        {
            // The GPS location is ignored; the target is always the location fixed in the
            // constructor.
            return CheckLocation;
        }

        /// <summary>
        /// Provides a ReportGroupItem for the item that represents the results of these checks.
        /// </summary>
        /// <param name="nDisplayOp"></param>
        /// <returns></returns>
        public virtual ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            bool bInTolerance = false;
            NLSmartString GroupName;
            // Is checked location in tolerance?
            double dHorzDistance;
            double dVertDistance;
            // Tolerance and both distances are computed once, before the switch, and reused by the
            // checked-data and cross-track sections; each call to this method repeats the
            // computation.
            bInTolerance = IsCheckPointInTolerance(CheckLocation, measuredLoc, HorizontalTolerance, out dHorzDistance, out dVertDistance);
            switch (nDisplayOp)
            {

                //This is a two stage report. The real data is in the Location section 
                //In this section we just confirm whether the measured point is in tolerance or not
                case ReportGroup.Section_Location:
                    // The location section carries only the in/out-of-tolerance flag and its
                    // message; the distances themselves appear in later sections.
                    if (bInTolerance)
                        GroupName = SCS900Strings.Msg_CheckLocInTolerance;
                    else
                        GroupName = SCS900Strings.Msg_CheckedLocOutOfTol;

                    return new ReportGroupDataItem<bool>(nDisplayOp, GroupName, null, bInTolerance);
                case ReportGroup.Section_Point:
                    // The name is taken from the attribute's ToString, and the code is shown only
                    // when a description attribute exists.
                    NLSmartString pointName = GetCheckedPtAttribute(PointAttributes.Name) != null
                        ? NLSmartString.FromFixedText(GetCheckedPtAttribute(PointAttributes.Name).ToString())
                        : null;
                    NLSmartString pointCode = GetCheckedPtAttribute(PointAttributes.Description) != null ? CheckPtCode : null;
                    return CreateCheckedPointNameGroupItem(pointName, pointCode);
                //Measured location.  Checked station and offset
                case ReportGroup.Section_CheckedData:
                    ReportGroupItem reportItem = new ReportGroupItem(nDisplayOp, SCS900Strings.Section_CheckedData, null);
                    IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
                    AddStationInfoToReport(reportItem, true, measuredLoc);
                    //Check if we have original data
                    if (IsLineCheck == false)
                        reportItem.AddItem(SCS900Strings.Lbl_OriginPt, NLSmartString.FromFixedText(CheckPoint.Name));
                    reportItem.AddItem(SCS900Strings.Lbl_DesignElev, df.ToString(CheckLocation.z));
                    reportItem.AddItem(SCS900Strings.Lbl_MeasuredElev, df.ToString(measuredLoc.z));

                    //Check top of stake elevation
                    if (GetCheckedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                    {
                        // The top-of-stake elevation is shown under the top-of-pipe label.
                        JOB_TOPOFSTAKE_ELV tos = (JOB_TOPOFSTAKE_ELV)(GetCheckedPtAttribute(PointAttributes.TopOfStakeElv));
                        reportItem.AddItem(SCS900Strings.Txt_TopOfPipe, df.ToString(tos.dTopOfStkElv));
                    }

                    AddReportItemCheckedLoc(reportItem, measuredLoc, true);

                    //Slope to measured point
                    double dSlope = GCGlobalConstants.NullDouble;
                    // Slope is vertical over horizontal distance with the sign flipped, e.g.
                    // vertical 0.5 and horizontal 10 give -0.05. A zero horizontal distance gives
                    // 0 to avoid dividing by zero, and a NullDouble vertical distance leaves the
                    // slope as NullDouble.
                    if (dVertDistance != GCGlobalConstants.NullDouble)
                        dSlope = NLMath.IsZeroDistance(dHorzDistance) ? 0.0 : -dVertDistance / dHorzDistance;
                    // The grade format type is chosen from the user's slope display setting for
                    // this value before formatting.
                    DoubleFormatTypes uDisplayFormat = DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dSlope);
                    IDoubleFormatter dfSlope = Formatters.Instance.GetDoubleFormatter(uDisplayFormat);
                    reportItem.AddItem(SCS900Strings.Lbl_SlopeToDesign, dfSlope.ToString(dSlope));
                    return reportItem;
                case ReportGroup.Section_XTrackData:
                    IDoubleFormatter dfDistance = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.RegularNumbers);
                    // Reports the horizontal deviation from design computed above, formatted as a
                    // plain number.
                    ReportGroupItem subReport = new ReportGroupItem(ReportGroup.Section_XTrackData, SCS900Strings.Lbl_DeviationFromDesign, null);
                    subReport.AddItem(SCS900Strings.Lbl_HorzDist, dfDistance.ToString(dHorzDistance));
                    return subReport;
                default:
                    // Unknown sections get an empty item with id 0 rather than null.
                    return new ReportGroupItem(0, NLSmartString.Empty, NLSmartString.Empty);
            }
        }

        /// <summary>
        /// Just for CheckPoints, not for Inspection
        /// </summary>
        /// <param name="measuredLoc"></param>
        /// <returns></returns>
        protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
        {
            // Sections are added in a fixed order: tolerance result, point name, checked data,
            // then cross-track deviation.
            List<ReportGroupItem> retList = new List<ReportGroupItem>();

            retList.Add(GetReportGroupItem(ReportGroup.Section_Location, measuredLoc));
            retList.Add(GetReportGroupItem(ReportGroup.Section_Point, measuredLoc));

            retList.Add(GetReportGroupItem(ReportGroup.Section_CheckedData, measuredLoc));
            retList.Add(GetReportGroupItem(ReportGroup.Section_XTrackData, measuredLoc));
            
            return retList;
        }
        protected virtual void AddStationInfoToReport(ReportGroupItem reportItem,
           bool showCheckedOffset, NLLocation measuredLoc)
        {
            IDoubleFormatter dfStation = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station);
            // Station text uses the station format units from the open work order settings.
            dfStation.FormatterUnits = OpenWOWorkflowArgs.StationFormat.IntValue;
            // Point checks show only the reference-line station and offset and then return,
            // because they carry no design or measured station records.
            if (!IsLineCheck)
            {
                if (GlobalData.HasReferenceAlignment)
                {
                    double refOffset = GCGlobalConstants.NullDouble;
                    StationPoint refStation = null;
                    // The last argument asks for arc handling when the reference line is an arc.
                    // Nothing is added when the projection fails or yields no station.
                    if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(
                        measuredLoc, out refStation, out refOffset,
                        (GlobalData.ReferenceLineType == PolylineType.Arc)))
                    {
                        if (refStation != null)
                        {
                            NLSmartString strStation = dfStation.ToString(refStation.Station);
                            NLSmartString strOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.RegularNumbers).ToString(refOffset);
                            reportItem.AddItem(SCS900Strings.Lbl_RefLineStation, strStation);
                            reportItem.AddItem(SCS900Strings.Lbl_RefLineOffset, strOffset);
                        }
                    }
                }
                return;
            }

            // Design Station
            if (GetCheckedPtAttribute(PointAttributes.DesignStationOffset) != null)
            {
                // The attribute is cast to JOB_STATIONOFFSET, the type GenerateCheckPtAttributes
                // stores.
                JOB_STATIONOFFSET so = (JOB_STATIONOFFSET)GetCheckedPtAttribute(PointAttributes.DesignStationOffset);
                if (so.dStation != GCGlobalConstants.NullDouble)
                    reportItem.AddItem(SCS900Strings.Lbl_DesignStation, dfStation.ToString(so.dStation) );
            }
            if(GlobalData.HasReferenceAlignment)
            {    
            //Now going to the Reference Line
                double refOffset = GCGlobalConstants.NullDouble;
                StationPoint refStation = null;
                if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(
                    measuredLoc, out refStation, out refOffset, 
                    (GlobalData.ReferenceLineType == PolylineType.Arc)))
                {
                    if (refStation != null)
                    {
                        NLSmartString strStation = dfStation.ToString(refStation.Station);
                        NLSmartString strOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.RegularNumbers).ToString(refOffset);
                        reportItem.AddItem(SCS900Strings.Lbl_RefLineStation, strStation);
                        reportItem.AddItem(SCS900Strings.Lbl_RefLineOffset, strOffset);
                    }
                }
            }//end if HasReferenceAlignment
            
            // ChecedStation
            if (GetCheckedPtAttribute(PointAttributes.MeasuredStationOffset) != null)
            {
                JOB_STATIONOFFSET so =
                    (JOB_STATIONOFFSET)GetCheckedPtAttribute(PointAttributes.MeasuredStationOffset);
                if (so.dStation != GCGlobalConstants.NullDouble)
                    reportItem.AddItem(SCS900Strings.Lbl_CheckedStation, dfStation.ToString(so.dStation));
                // The checked offset appears only when the caller asks for it and the offset was
                // actually computed.
                if ((showCheckedOffset == true) &&
                    !(so.dOffset == GCGlobalConstants.NullDouble))
                {
                    IDoubleFormatter dfOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.RegularNumbers);
                    reportItem.AddItem(SCS900Strings.Lbl_CheckedOffset, dfOffset.ToString(so.dOffset));
                }
            }
        }
    }
}
