using System;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Side slope data model
    /// </summary>
    public class StakeoutSideSlopeDataModel : StakeoutPointOrLineDataModel
    {        
        #region Properties and methods

        /// <summary>
        /// The side slope
        /// </summary>
        protected IStakeoutSlope Feature { get; private set; }

        /// <summary>
        /// Works the side slope
        /// </summary>
        public IXSectionSlope WorkingSlope
        {
            get { return Feature.Slope;}
        }

        /// <summary>
        /// Hinge location if any
        /// </summary>
        public NLLocation HingeLocation
        {
            get { return Feature.HingeLocation; }
        }

        /// <summary>
        /// Hinge azimuth of the slope
        /// </summary>
        public double HingeAzimuth
        {
            get { return Feature.HingeAzimuth; }
        }

        /// <summary>
        /// Given the measured point, retrieves the cut fill point for the data model
        /// The azimuth to search will be perpendicular to the staking azimuth
        /// </summary>
        /// <param name="gpsLoc">The measured point location</param>
        /// <returns>Catch location</returns>
        public NLLocation GetCutFillLoc(NLLocation gpsLoc)
        {
            // Apparently the slope in SCS is side slope, not road slope 
            return Feature.CalcCatchPoint(gpsLoc, Math.PI / 2);
        }

        /// <summary>
        /// For side slope, the stakeout location is the location of the stakeout point.
        /// </summary>
        /// <param name="gpsLoc"></param>
        /// <returns></returns>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            return this.StakeoutPoint.Location;
        }

        /// <summary>
        /// Bool whether the point is staking in 3D, that is whether a hinge azimuth is available
        /// </summary>
        /// <returns>The flag for staking 3D point </returns>
        public bool Staking3dPoint
        {
            // HingeAzimuth equal to the -9.99e+27 sentinel means no hinge azimuth is available, so
            // staking is 2D; any other value, including zero, counts as 3D.
            get { return HingeAzimuth != NLConstants.NL_MISSING_DOUBLE; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stakeCatchFeature">The feature that will be staked/caught</param>
        /// <param name="stakeoutPoint">point to be staked</param>
        /// <param name="isLineStakeout">Whether the stakeout point belongs to a lineset</param>
        public StakeoutSideSlopeDataModel(IStakeoutSlope stakeCatchFeature, IGCPoint stakeoutPoint, bool isLineStakeout)
            : base(stakeoutPoint, null, isLineStakeout)
        {       
            Feature = stakeCatchFeature;
        }

        #endregion

        #region Helpers for creating staked point attributes
        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {
            base.GenerateStakePtAttributes(stkPoint);

            if (stkPoint[PointAttributes.HingePoint] != null)
            {
                SetStakedPtAttribute(PointAttributes.HingePoint, stkPoint[PointAttributes.HingePoint]);
            }
        }

        protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLocation)
        {
            base.GenerateStakePtAttributes(measuredLoc, stakeLocation);

            // Line stakeouts keep the station and offset computed by the base class; only point
            // stakeouts are overridden here.
            if (!this.IsLineStakeout)
            {
                //overide the design station as null for all staked/caught point type.
                JOB_STATIONOFFSET stationOffset = new JOB_STATIONOFFSET();
                // -9.99e+27 is the sentinel for "no value"; the report code compares against it
                // and omits the station line, so a caught point shows no design station.
                stationOffset.dStation = NLConstants.NL_MISSING_DOUBLE;
            
                //The design offset is measured from the center of the hinge point of the
                //side slopes being staked
                stationOffset.dOffset = this.HingeLocation.Inverse(measuredLoc);
                // The same structure is stored as both measured and design station/offset, so both
                // report sections show identical values for a point stakeout.
                SetStakedPtAttribute(PointAttributes.MeasuredStationOffset, stationOffset);                
                SetStakedPtAttribute(PointAttributes.DesignStationOffset, stationOffset);
            }
           
        }

        #endregion

        /// <summary>
        /// Puts all pertinant information into a report group item.
        /// </summary>
        /// <returns>Report group item filled with necessary data for displaying </returns>
        /// <param name="nDisplayOp">Display operator</param>
        /// <param name="measuredLoc">Measured location</param>
        public override ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            // Only display operator 512 builds the stake data section here; every other operator
            // is left to the base class unchanged.
            if (nDisplayOp != (uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKEOUT_DATA)
            {
                //Let the base class deal with this
                return base.GetReportGroupItem(nDisplayOp, measuredLoc);
            }

            ReportGroupItem sectionData = new ReportGroupItem(nDisplayOp, SCS900Strings.Lbl_StakeData, null);

            if (!IsLineStakeout)
            {
                sectionData.AddItem(SCS900Strings.Lbl_OriginPt, NLSmartString.FromFixedText(StakeoutPoint.Name));

                // The origin direction is shown as a 360 degree decimal azimuth only for that unit
                // setting; every other setting falls back to a 400 grad bearing.
                if (MainMapClass.theGUISettings.AngleDirectionUnit == DirectionsUnits.BASE360_AZIMUTH)
                {
                    //360deg decimal
                    IDoubleFormatter azimuthFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DEGREE_DECIMAL_8211);
                    sectionData.AddItem(SCS900Strings.Lbl_OriginAzimuth,
                        azimuthFormatter.ToString(this.HingeAzimuth));
                }
                else
                {
                    //400grad bearing
                    IDoubleFormatter bearingFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.GRAD400_BEARING_8212);
                    sectionData.AddItem(SCS900Strings.Lbl_OriginBearing,
                        bearingFormatter.ToString(this.HingeAzimuth));
                }

                //Add the design offset
                if (this.GetStakedPtAttribute(PointAttributes.DesignStationOffset) != null)
                {
                    JOB_STATIONOFFSET stationOffset = (JOB_STATIONOFFSET)this.GetStakedPtAttribute(PointAttributes.DesignStationOffset);

                    IDoubleFormatter offsetFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ONE_DECIMAL_8193);
                    // The offset is written in the report only when it differs from the -9.99e+27
                    // sentinel.
                    if (stationOffset.dOffset != NLConstants.NL_MISSING_DOUBLE)
                    {
                        sectionData.AddItem(SCS900Strings.Column_HorizOffset, offsetFormatter.ToString(stationOffset.dOffset));
                    }
                }
            }

            // Station rows follow the origin rows and come before the slope and elevation rows,
            // which sets their order in the report.
            AddStationInfoToReport(sectionData, true, measuredLoc);

            // A working slope with a valid hinge takes priority; the recorded hinge point
            // attribute is used only when no such slope is available.
            if ((null != this.WorkingSlope) && (this.WorkingSlope.HingePoint.xHingeLoc.IsValid()))
            {
                //This is the actual single node slope that should be staked.
                SingleNodeXSectionSlope singleNodeSlope = this.WorkingSlope as SingleNodeXSectionSlope;                        
                // The formatter is chosen from the signed slope, while the value shown is its
                // absolute value; cut or fill is reported by the label instead of the sign.
                IDoubleFormatter outputSlopeFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(singleNodeSlope.Slope));
                NLSmartString slopeMsg = singleNodeSlope.IsCut() ? SCS900Strings.Lbl_CutSlope: SCS900Strings.Lbl_FillSlope;

                sectionData.AddItem(slopeMsg, outputSlopeFormatter.ToString(NLMath.Abs(singleNodeSlope.Slope)));
            }
            else if (GetStakedPtAttribute(PointAttributes.HingePoint) != null)
            {
                JOB_STAKEOUT_HINGEPT pt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);

                double slope = pt.dSlope;
                // A non-negative slope on the left side, or a negative slope on the right side, is
                // reported as fill; the other two combinations are cut. The sign is dropped for
                // display, so -0.5 on the right shows as a fill slope of 0.5.
                if (((slope >= 0.0f) && pt.bLeft) ||
                    ((slope < 0.0f) && !pt.bLeft))
                {
                    NLSmartString slopeMsg = SCS900Strings.Lbl_FillSlope;

                    IDoubleFormatter outputSlopeFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                    sectionData.AddItem(slopeMsg, outputSlopeFormatter.ToString(NLMath.Abs(slope)));
                }
                else
                {
                    NLSmartString slopeMsg = SCS900Strings.Lbl_CutSlope;

                    IDoubleFormatter outputSlopeFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                    sectionData.AddItem(slopeMsg, outputSlopeFormatter.ToString(NLMath.Abs(slope)));
                }
            }

            IDoubleFormatter elevFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.THREE_DECIMAL_8195);
            // For 2D stake placement the elevation is labelled as measured, otherwise as ground;
            // the value is the measured z in both cases.
            NLSmartString elevMsg = StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt ? SCS900Strings.Lbl_MeasuredElev : SCS900Strings.Lbl_GroundElev;
            sectionData.AddItem(elevMsg, elevFormatter.ToString(measuredLoc.z));


            if (this.GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
            {
                JOB_TOPOFSTAKE_ELV topOfStake = (JOB_TOPOFSTAKE_ELV)this.GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                sectionData.AddItem(SCS900Strings.TopOfStake, elevFormatter.ToString(topOfStake.dTopOfStkElv));
            }

            IDoubleFormatter designElevFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.THREE_DECIMAL_8195);
            //Add design elevation
            sectionData.AddItem(SCS900Strings.Lbl_DesignElev,
                designElevFormatter.ToString(this.StakeoutPoint.Location.z));

            return sectionData;
        }

        /// <summary>
        /// This method overrides the virtual method defined in base class StakeoutPointOrLineDataModel
        /// </summary>
        /// <param name="reportItem">Report group item</param>
        /// <param name="showStakedOffset">Whether the offsets are added</param>
        /// <param name="measuredLoc">Measured location</param>
        protected override void AddStationInfoToReport(ReportGroupItem reportItem, bool showStakedOffset, NLLocation measuredLoc)
        {
            // The station formatter is shared by the reference, design and staked station rows, so
            // each of them uses the station format from the work order settings.
            IDoubleFormatter  doubleFormatterStation = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LINEAR_STATION_8205);
            doubleFormatterStation.FormatterUnits = OpenWOWorkflowArgs.StationFormat.IntValue;
            //Add the reference Station if there is a reference alignment
            if (!IsLineStakeout)
            {
                if (GlobalData.HasReferenceAlignment)
                {
                    // The offset starts at the sentinel; it is displayed only when the lookup
                    // succeeds and returns a station point.
                    double dOffset = NLConstants.NL_MISSING_DOUBLE;
                    StationPoint stationPoint = null;

                    // The last argument tells the lookup whether the reference polyline is a
                    // reference line rather than an alignment.
                    if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(measuredLoc, out stationPoint, out dOffset, GlobalData.ReferenceLineType == PolylineType.RefIsReferenceLine))
                    {
                        if (stationPoint != null)
                        {
                            NLSmartString refStrStaion = doubleFormatterStation.ToString(stationPoint.Station);

                            reportItem.AddItem(SCS900Strings.Lbl_RefLineStation, refStrStaion);

                            NLSmartString refHorzOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.THREE_DECIMAL_8193).ToString(dOffset);
                            reportItem.AddItem(SCS900Strings.Lbl_RefLineOffset, refHorzOffset);
                        }
                    }
                }
                return;
            }

            //Add the design location information to the report data
            if (this.GetStakedPtAttribute(PointAttributes.DesignStationOffset) != null)
            {          
                //Add the station and offset

                JOB_STATIONOFFSET stationOffset = (JOB_STATIONOFFSET)this.GetStakedPtAttribute(PointAttributes.DesignStationOffset);              
                // A station equal to the sentinel is left out, while the offset below can still be
                // shown.
                if (stationOffset.dStation != NLConstants.NL_MISSING_DOUBLE)
                {
                    reportItem.AddItem(SCS900Strings.Lbl_DesignStation, doubleFormatterStation.ToString(stationOffset.dStation));                    
                }

                //Add the offset, if there is one.
                if ((showStakedOffset) && (stationOffset.dOffset != NLConstants.NL_MISSING_DOUBLE))
                {
                    IDoubleFormatter doubleFormatterForOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ONE_DECIMAL_8193);
                    reportItem.AddItem(SCS900Strings.Lbl_DesignOffset, doubleFormatterForOffset.ToString(stationOffset.dOffset));                   
                }
            }

            //Add the reference station if there is a reference alignment
            if (GlobalData.HasReferenceAlignment)
            {
                double dOffset = NLConstants.NL_MISSING_DOUBLE;
                StationPoint stationPoint = null;
                if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(measuredLoc, out stationPoint, out dOffset, 
                    GlobalData.ReferenceLineType == PolylineType.RefIsReferenceLine))
                {
                    if (stationPoint != null)
                    {
                        reportItem.AddItem(SCS900Strings.Lbl_RefLineStation, doubleFormatterStation.ToString(stationPoint.Station));                        
                        
                        reportItem.AddItem(SCS900Strings.Lbl_RefLineOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.THREE_DECIMAL_8193).ToString(dOffset));                        
                    }
                }
            }

            //Add the measured location information to the report data
            if (this.GetStakedPtAttribute(PointAttributes.MeasuredStationOffset) != null)
            {               
                JOB_STATIONOFFSET stationOffset = (JOB_STATIONOFFSET)this.GetStakedPtAttribute(PointAttributes.MeasuredStationOffset);
                // The measured station and offset follow the same sentinel rules as the design
                // values above.
                if (stationOffset.dStation != NLConstants.NL_MISSING_DOUBLE)
                {
                    reportItem.AddItem(SCS900Strings.Lbl_StakedStation, doubleFormatterStation.ToString(stationOffset.dStation));                    
                }

                //Add the offset, if there is one.
                if (showStakedOffset)
                {
                    if (stationOffset.dOffset != NLConstants.NL_MISSING_DOUBLE)
                    {                        
                        reportItem.AddItem(SCS900Strings.Lbl_StakedOffset,
                            Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ONE_DECIMAL_8193).ToString(stationOffset.dOffset));
                    }
                }                
            }

            
        }
    }
}
