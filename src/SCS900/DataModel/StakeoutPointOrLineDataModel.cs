/*
 * Holds the state for staking out one point or a line and turns it into stakeout report content.
 * The constructor fixes the target location and marks all four station/offset values invalid until
 * callers set them. When the staked point's attributes are generated, line stakeout writes the
 * design and measured station/offset under two attribute keys. The report code later reads those
 * same keys, so station lines show up only after that generation step has stored values.
 * CreateReportGroupItems builds four groups in a fixed order through GetReportGroupItem, which
 * reruns the tolerance check against StakeoutLocation on every call.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public class StakeoutPointOrLineDataModel : BaseStakeoutModel
    {
        // Point stakeout specific data
        public readonly IGCPoint StakeoutPoint;

        /// <summary>
        /// Switches line-specific behaviour: station/offset attributes are written, the origin
        /// point name is left out of the stakeout data group, and design and staked stations are
        /// reported.
        /// </summary>
        public readonly bool IsLineStakeout;

        // The point or centerline location of the stakeout point/line.
        public NLLocation StakeoutLocation;

        // Measured station and offset are only valid for line stakeout.
        public double MeasuredStation { get; set; }
        /// <summary>
        /// Starts at the invalid sentinel and stays there unless a caller assigns a value before
        /// attributes are generated.
        /// </summary>
        public double MeasuredOffset { get; set; }

        /// <summary>
        /// Design station and offset are copied into the DesignStationOffset attribute only for
        /// line stakeout; like the measured pair they start at the invalid sentinel.
        /// </summary>
        public double DesignStation { get; set; }
        public double DesignOffset { get; set; }

        /// <summary>
        /// stakeoutPoint may be null; stakeoutLocation takes precedence over the point's own
        /// location when both are given.
        /// </summary>
        public StakeoutPointOrLineDataModel(IGCPoint stakeoutPoint, NLLocation stakeoutLocation, bool isLineStakeout)
        {
            StakeoutPoint = stakeoutPoint;
            IsLineStakeout = isLineStakeout;
            // Fallback order is: explicit location, then the point's location, then an invalid
            // location. With both arguments null, StakeoutLocation is never null but is invalid.
            if (null == stakeoutLocation)
            {
                if (null != stakeoutPoint)
                    StakeoutLocation = stakeoutPoint.Location;
                else
                    StakeoutLocation = NLLocation.GetInvalidLoc();
            }
            else
            {
                StakeoutLocation = stakeoutLocation;
            }

            // The sentinel lets AddStationInfoToReport tell unset values apart. If a line stakeout
            // generates attributes without assigning stations, the stored attributes hold the
            // sentinel and the design and staked station lines are skipped.
            MeasuredStation = JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE;
            MeasuredOffset = JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE;
            DesignStation = JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE;
            DesignOffset = JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE;
        }

        #region BaseStakeoutModel implemented methods

        /// <summary>
        /// Yields an empty sequence, so callers can enumerate the result without a null check.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            yield break;
        }
        /// <summary>
        /// Returns null rather than an empty sequence, so callers must check for null before
        /// enumerating.
        /// </summary>
        public override IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            return null;
        }

        /// <summary>
        /// Used when attributes come from an existing point. Station/offset attributes are carried
        /// over only when the point already has them; otherwise they are left as the base method
        /// set them.
        /// </summary>
        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {
            // Generate attributes in JOB_POINT structure for point/line parameters. They can be used for
            // stored in job files, generating stakeout report and eliminating interim saving.
            base.GenerateStakePtAttributes(stkPoint);

            // If designed station offset data is already set previous, use it.
            if (null != stkPoint[PointAttributes.DesignStationOffset])
                SetStakedPtAttribute(PointAttributes.DesignStationOffset, stkPoint[PointAttributes.DesignStationOffset]);

            // If measured station offset data is already set previous, use it.
            if (null != stkPoint[PointAttributes.MeasuredStationOffset])
                SetStakedPtAttribute(PointAttributes.MeasuredStationOffset, stkPoint[PointAttributes.MeasuredStationOffset]);
        }

        /// <summary>
        /// Used when attributes come from a measured and a stake location. The base call runs
        /// first, so the station/offset values written below are not replaced by it.
        /// </summary>
        protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLocation)
        {
            base.GenerateStakePtAttributes(measuredLoc, stakeLocation);

            // Both attributes are written even when the properties still hold the sentinel. Point
            // stakeout writes neither.
            if (IsLineStakeout)
            {
                // Set data for design station/offset
                JOB_STATIONOFFSET design_offset = new JOB_STATIONOFFSET();
                design_offset.dStation = DesignStation;
                design_offset.dOffset = DesignOffset;
                SetStakedPtAttribute(PointAttributes.DesignStationOffset, design_offset);

                // Set data for measured station/offset
                JOB_STATIONOFFSET measured_offset = new JOB_STATIONOFFSET();
                measured_offset.dStation = MeasuredStation;
                measured_offset.dOffset = MeasuredOffset;
                SetStakedPtAttribute(PointAttributes.MeasuredStationOffset, measured_offset);
            }
        }

        /// <summary>
        /// A model built with a null point is never stakeable, even when an explicit stakeout
        /// location was passed to the constructor.
        /// </summary>
        public override bool IsPointStakeable(NLLocation gpsLoc)
        {
            if (null == StakeoutPoint)
                return false;
            return IsPointStakeable(gpsLoc, StakeoutLocation);
        }

        /// <summary>
        /// gpsLoc is ignored; the target is fixed at construction, or whenever StakeoutLocation is
        /// reassigned.
        /// </summary>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            return StakeoutLocation;
        }

        #endregion

        #region Map and reporting methods

        /// <summary>
        /// Builds one report group chosen by nDisplayOp. Every case, including those that ignore
        /// the deviations, pays for the tolerance check first. Unknown options return an empty
        /// group with id 0.
        /// </summary>
        public virtual ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            IDoubleFormatter metricFormatter;

            // Build data needed for stakeout display/report from current measured location.
            double horzDeviation;
            double vertDeviation;
            // The tolerance check also yields the horizontal (horzDeviation) and vertical (vertDeviation)
            // deviations that the data and deviation groups use below.
            bool bInTolerance = IsStakeoutPointInTolerance(StakeoutLocation, measuredLoc, out horzDeviation, out vertDeviation);

            IDoubleFormatter formatter;

            // Create output group item based on the display option
            switch (nDisplayOp)
            {
                // The name is shown only when a Name attribute exists. The code is shown only when
                // a Description attribute exists, but the text shown is StakePtCode, not that
                // attribute.
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME:
                    {
                        var ptName = (this.GetStakedPtAttribute(PointAttributes.Name) != null) ? NLSmartString.FromFixedText(this.GetStakedPtAttribute(PointAttributes.Name).ToString()) : null;
                        var ptCode = (this.GetStakedPtAttribute(PointAttributes.Description) != null) ? this.StakePtCode : null;
                        return CreateStakedPointNameGroupItem(ptName, ptCode);
                    }

                // Order of rows: station info including the staked offset, the origin point for
                // point stakeout, design elevation, measured or ground elevation, top of stake if
                // stored, staked location, then slope to design.
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA:
                    {
                        var item = new ReportGroupItem(nDisplayOp, SCS900Strings.Lbl_StakeData, null);

                        metricFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_FORMAT_METRIC_L);
                        formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_FORMAT_ELEVATION);

                        AddStationInfoToReport(item, true, measuredLoc);

                        if (!IsLineStakeout)
                            item.AddItem(SCS900Strings.Lbl_OriginPt, NLSmartString.FromFixedText(this.StakeoutPoint.Name));
                        item.AddItem(SCS900Strings.Lbl_DesignElev, formatter.ToString(this.StakeoutLocation.z));
                        // The elevation label follows the stake placement setting: "measured" when
                        // placement is StakeMeasured, "ground" otherwise. The measured z is shown
                        // either way.
                        NLSmartString label = StakeoutSettingArgs.StakePlacement.IntValue == (int)StakePointOptions.StakeMeasured ? SCS900Strings.Lbl_MeasuredElev : SCS900Strings.Lbl_GroundElev;
                        item.AddItem(label, formatter.ToString(measuredLoc.z));
                        
                        // Added only when a top-of-stake elevation attribute was stored for the
                        // staked point.
                        if (this.GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                        {
                            JOB_TOPOFSTAKE_ELV topStakeElv = (JOB_TOPOFSTAKE_ELV)this.GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                            item.AddItem(SCS900Strings.TopOfStake, formatter.ToString(topStakeElv.dTopOfStkElv));
                        }

                        AddReportItemStakedLoc(item, measuredLoc, false);

                        // If the vertical deviation is the invalid sentinel, the slope stays at
                        // the sentinel and is formatted as it is.
                        double slope = JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE;
                        if (vertDeviation != JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE)
                        {
                            // Slope is rise over run with the sign flipped. For example, horzDeviation
                            // 2.0 and vertDeviation 0.1 give -0.05. A zero horizontal distance gives 0 so
                            // there is no division by zero.
                            slope = NLMath.IsZeroDistance(horzDeviation) ? 0.0 : (-vertDeviation / horzDeviation);
                        }

                        // The grade formatter type is picked from the slope value itself through
                        // the user's display settings.
                        IDoubleFormatter format = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));

                        item.AddItem(SCS900Strings.Lbl_SlopeToDesign, format.ToString(slope));

                        return item;
                    }

                // Carries the boolean along with the label so consumers can read the tolerance
                // result without parsing text.
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_IN_TOLERANCE:
                    {
                        NLSmartString label = bInTolerance ? SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance;
                        return new ReportGroupDataItem<bool>(nDisplayOp, label, null, bInTolerance);
                    }

                // The horizontal distance goes through the metric formatter; the vertical
                // deviation is added by AddReportItemForCutFill.
                case (uint)StakeoutDisplayOptions.DISPLAY_ITEM_HORZ_AND_VERT_DEVIATION:
                    {
                        metricFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_FORMAT_METRIC_L);
                        var item = new ReportGroupItem(nDisplayOp, SCS900Strings.Lbl_DeviationFromDesign, null);
                        item.AddItem(SCS900Strings.Lbl_HorzDist, metricFormatter.ToString(horzDeviation));
                        AddReportItemForCutFill(item, vertDeviation);

                        return item;
                    }
                default:
                    {
                        return new ReportGroupItem(0, NLSmartString.Empty, NLSmartString.Empty);
                    }
            }
        }

        /// <summary>
        /// Tolerance comes first, then name, stakeout data and deviation. Each call recomputes the
        /// tolerance check against the same measured location.
        /// </summary>
        protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
        {
            var reportItems = new List<ReportGroupItem>();
            reportItems.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_IN_TOLERANCE, measuredLoc));
            reportItems.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME, measuredLoc));
            reportItems.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA, measuredLoc));
            reportItems.Add(GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_HORZ_AND_VERT_DEVIATION, measuredLoc));
            return reportItems;
        }

        /// <param name="showStakedOffset"> true if staked offset should be added to the report item </param>
        protected virtual void AddStationInfoToReport(ReportGroupItem reportItem, bool showStakedOffset, NLLocation measuredLoc)
        {
            // One station formatter serves reference, design and staked stations. Its units come
            // from the open work order's station format setting.
            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_FORMAT_STATION);

            // Use OpenWorkOrderSettings option for stationing format
            formatter.FormatterUnits = OpenWOWorkflowArgs.StationFormat.IntValue;

            // Point stakeout reports only the measured location's station and offset against the
            // reference line, and only when one exists.
            if (!this.IsLineStakeout)
            {
                if (GlobalData.HasReferenceAlignment)
                {
                    double offset = JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE;
                    StationPoint pt = null;
                    // Rows are added only when the lookup succeeds and returns a station point.
                    // The last argument is true when the reference line type is Alignment.
                    if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(measuredLoc, out pt, out offset, GlobalData.ReferenceLineType == PolylineType.Alignment))
                    {
                        // Get ref alignment station and offset of the measured location
                        if (null != pt)
                        {
                            var station = formatter.ToString(pt.Station);
                            NLSmartString refOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_FORMAT_METRIC_L).ToString(offset);

                            reportItem.AddItem(SCS900Strings.Lbl_RefLineStation, station);
                            reportItem.AddItem(SCS900Strings.Lbl_RefLineOffset, refOffset);
                        }
                    }
                }
            }
            else
            {
                // Line stakeout rows come in this order: design station, reference-line station
                // and offset, staked station, staked offset. Each is skipped when missing or at
                // the sentinel.
                if (null != GetStakedPtAttribute(PointAttributes.DesignStationOffset))
                {
                    var designStationOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.DesignStationOffset);
                    if (designStationOffset.dStation != JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE)
                    {
                        reportItem.AddItem(SCS900Strings.Lbl_DesignStation, formatter.ToString(designStationOffset.dStation));
                    }
                }

                if (GlobalData.HasReferenceAlignment)
                {
                    double offset = JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE;
                    StationPoint pt = null;

                    if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(measuredLoc, out pt, out offset, GlobalData.ReferenceLineType == PolylineType.Alignment))
                    {
                        // Get ref alignment station and offset of the measured location
                        if (null != pt)
                        {
                            NLSmartString refStation = formatter.ToString(pt.Station);
                            NLSmartString refOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_FORMAT_METRIC_L).ToString(offset);
                            
                            reportItem.AddItem(SCS900Strings.Lbl_RefLineStation, refStation);
                            reportItem.AddItem(SCS900Strings.Lbl_RefLineOffset, refOffset);
                        }
                    }
                }

                // The staked station and offset are checked separately, so a valid station with an
                // invalid offset still gets a station row.
                if (null != GetStakedPtAttribute(PointAttributes.MeasuredStationOffset))
                {
                    var measuredStationOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.MeasuredStationOffset);
                    if (measuredStationOffset.dStation != JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE)
                    {
                        reportItem.AddItem(SCS900Strings.Lbl_StakedStation, formatter.ToString(measuredStationOffset.dStation));
                    }

                    // GetReportGroupItem passes true, so the stakeout data group includes the
                    // staked offset.
                    if (showStakedOffset)
                    {
                        if (measuredStationOffset.dOffset != JOB_STATIONOFFSET.JOB_STATION_OFFSET_INVALID_VALUE)
                        {
                            IDoubleFormatter metricFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOUBLE_FORMAT_METRIC_L);
                            reportItem.AddItem(SCS900Strings.Lbl_StakedOffset, metricFormatter.ToString(measuredStationOffset.dOffset));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
