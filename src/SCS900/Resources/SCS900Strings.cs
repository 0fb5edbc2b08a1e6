/*
 * Supplies the program's display and report text as NLSmartString values, with no resource table
 * behind them. Most members are one-line properties that call Text, which takes the calling
 * member's name, splits it at underscores and capital letters, drops words that only mark a
 * string's kind, and joins the rest with spaces. Members ending in Format instead fill a fixed
 * English pattern through Format. A few properties give fixed text outright, where splitting the
 * name would give other wording. Every read computes the text again.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Resources
{
    /// <summary>
    /// The program's display strings, in plain English made from each member's name
    /// (Lbl_ComputeDistance is "Compute Distance"); the format members fill their arguments in.
    /// </summary>
    public static class SCS900Strings
    {
        /// <summary>
        /// No argument is passed here: the compiler fills in the property's own name through
        /// CallerMemberName, so this reads "Compute Distance" once Lbl is dropped. Renaming a
        /// property therefore changes what users see.
        /// </summary>
        public static NLSmartString Lbl_ComputeDistance { get { return Text(); } }
        public static NLSmartString Lbl_Start_Point { get { return Text(); } }
        public static NLSmartString Lbl_End_Point { get { return Text(); } }
        /// <summary>
        /// Runs of capitals stay whole, so Lbl_HD gives "HD" and Lbl_VD gives "VD". This is because
        /// the regex's first branch takes capitals that are not followed by a lowercase letter.
        /// </summary>
        public static NLSmartString Lbl_HD { get { return Text(); } }
        public static NLSmartString Lbl_VD { get { return Text(); } }
        /// <summary>
        /// A kind word is dropped at the end as well as at the start, so Slope_Prompt reads just
        /// "Slope".
        /// </summary>
        public static NLSmartString Slope_Prompt { get { return Text(); } }
        /// <summary>
        /// Lbl_Bearing_DMS reads "Bearing DMS" and the next reads "Bearing Deg". Item_Bearing and
        /// Lbl_Bearing_Abbr both reduce to the same "Bearing", because Item and Abbr are kind
        /// words.
        /// </summary>
        public static NLSmartString Lbl_Bearing_DMS { get { return Text(); } }
        public static NLSmartString Lbl_Bearing_Deg { get { return Text(); } }
        public static NLSmartString Item_Bearing { get { return Text(); } }
        public static NLSmartString Lbl_Bearing_Abbr { get { return Text(); } }
        /// <summary>
        /// Capitals start new words inside a part, so AreaLineCannotCrossItself becomes "Area Line
        /// Cannot Cross Itself".
        /// </summary>
        public static NLSmartString Err_AreaLineCannotCrossItself { get { return Text(); } }
        public static NLSmartString Err_LinesDoNotIntersect { get { return Text(); } }
        public static NLSmartString Lbl_Angle { get { return Text(); } }
        public static NLSmartString Lbl_Area { get { return Text(); } }
        public static NLSmartString Lbl_ComputeAngle { get { return Text(); } }
        public static NLSmartString Lbl_ComputeDownAndOut { get { return Text(); } }
        public static NLSmartString Lbl_ComputeTotalDistance { get { return Text(); } }
        public static NLSmartString Lbl_Down { get { return Text(); } }
        public static NLSmartString Lbl_First_Point { get { return Text(); } }
        /// <summary>
        /// Each underscore part is split on its own, so Lbl_Net_VD reads "Net VD".
        /// </summary>
        public static NLSmartString Lbl_Net_VD { get { return Text(); } }
        public static NLSmartString Lbl_Offset_Point { get { return Text(); } }
        public static NLSmartString Lbl_Out { get { return Text(); } }
        public static NLSmartString Lbl_Perimeter { get { return Text(); } }
        public static NLSmartString Lbl_Second_Point { get { return Text(); } }
        public static NLSmartString Lbl_Thickness { get { return Text(); } }
        public static NLSmartString Lbl_Third_Point { get { return Text(); } }
        public static NLSmartString Lbl_Total_HD { get { return Text(); } }
        public static NLSmartString Lbl_Total_SD { get { return Text(); } }
        public static NLSmartString Lbl_Volume { get { return Text(); } }
        public static NLSmartString Lbl_VolumeOfAreaAndThickness { get { return Text(); } }

        public static NLSmartString Err_FailedToSaveToFile { get { return Text(); } }
        public static NLSmartString Err_LineCrossItself { get { return Text(); } }
        public static NLSmartString Err_LineCrossAnotherLine { get { return Text(); } }
        public static NLSmartString Warning_DeleteCurrentStakedPoint { get { return Text(); } }
        public static NLSmartString Warning_DeletePointOnMeasuredLine { get { return Text(); } }
        public static NLSmartString Warning_DeletePntOnCurrentStakeLine { get { return Text(); } }
        public static NLSmartString Warning_DeleteCurrentlyMeasuredLine { get { return Text(); } }
        public static NLSmartString Warning_DeleteCurrentStakeLine { get { return Text(); } }
        public static NLSmartString Warning_DeleteAllPointsOnLine { get { return Text(); } }
        /// <summary>
        /// Msg_CloseAlignment reads "Close Alignment". Like every Text member, it carries no
        /// punctuation.
        /// </summary>
        public static NLSmartString Msg_CloseAlignment { get { return Text(); } }

        /// <summary>
        /// The point's text fills the one slot of the sentence. A null point leaves the gap empty,
        /// because string.Format prints a null argument as nothing.
        /// </summary>
        public static NLSmartString Warning_DeletePointOnLineFormat(NLSmartString point)
        {
            return Format("Point {0} is on a line. Delete it?", point);
        }

        /// <summary>
        /// These read "Start Station", "No Templates", "Select Road With VAL" and "End Station".
        /// The trailing VAL stays whole because nothing follows it.
        /// </summary>
        public static NLSmartString Lbl_StartStation { get { return Text(); } }
        public static NLSmartString Lbl_NoTemplates { get { return Text(); } }
        public static NLSmartString Err_SelectRoadWithVAL { get { return Text(); } }
        public static NLSmartString Lbl_EndStation { get { return Text(); } }
        /// <summary>
        /// Abbr is dropped in either case, so Lbl_Tangent_abbr reads just "Tangent", and
        /// Lbl_Cut_Abbr below gives the same "Cut" as Lbl_Cut.
        /// </summary>
        public static NLSmartString Lbl_Tangent_abbr { get { return Text(); } }

        public static NLSmartString Lbl_Cut { get { return Text(); } }
        public static NLSmartString Lbl_Cut_Abbr { get { return Text(); } }
        public static NLSmartString Lbl_DesignElev { get { return Text(); } }
        public static NLSmartString Lbl_DesignStation { get { return Text(); } }
        public static NLSmartString Lbl_DeviationFromDesign { get { return Text(); } }
        public static NLSmartString Lbl_Easting { get { return Text(); } }
        public static NLSmartString Lbl_Elevation { get { return Text(); } }
        public static NLSmartString Lbl_Fill { get { return Text(); } }
        public static NLSmartString Lbl_Fill_Abbr { get { return Text(); } }
        public static NLSmartString Lbl_GroundElev { get { return Text(); } }
        public static NLSmartString Lbl_HorzDist { get { return Text(); } }
        public static NLSmartString Lbl_MeasuredElev { get { return Text(); } }
        public static NLSmartString Lbl_Northing { get { return Text(); } }
        public static NLSmartString Lbl_OriginPt { get { return Text(); } }
        public static NLSmartString Lbl_PointCode { get { return Text(); } }
        public static NLSmartString Lbl_PointName { get { return Text(); } }
        public static NLSmartString Lbl_RefLineOffset { get { return Text(); } }
        public static NLSmartString Lbl_RefLineStation { get { return Text(); } }
        public static NLSmartString Lbl_SlopeToDesign { get { return Text(); } }
        public static NLSmartString Lbl_StakeData { get { return Text(); } }
        public static NLSmartString Lbl_StakeMarking { get { return Text(); } }
        public static NLSmartString Lbl_StakedOffset { get { return Text(); } }
        public static NLSmartString Lbl_StakedStation { get { return Text(); } }
        public static NLSmartString Lbl_SurfaceOffset { get { return Text(); } }
        public static NLSmartString Lbl_SurfaceOffsetType { get { return Text(); } }
        public static NLSmartString Lbl_X { get { return Text(); } }
        public static NLSmartString Lbl_Y { get { return Text(); } }
        public static NLSmartString Lbl_Z { get { return Text(); } }
        public static NLSmartString Msg_StakeLocationInTolerance { get { return Text(); } }
        public static NLSmartString Msg_StakeLocationOutOfTolerance { get { return Text(); } }
        /// <summary>
        /// A name with no kind word keeps every word, so TopOfStake reads "Top Of Stake".
        /// </summary>
        public static NLSmartString TopOfStake { get { return Text(); } }
        public static NLSmartString Value_Perpendicular { get { return Text(); } }
        public static NLSmartString Value_Vertical { get { return Text(); } }

        /// <summary>
        /// Unlike the other format members, this one skips Format. It hands the fixed word Staked
        /// and the item to an NLSmartString.FromFixedText overload and returns its
        /// NLCompoundSmartString, so that type decides how the two are joined.
        /// </summary>
        public static NLCompoundSmartString Lbl_StakedItemFormat(NLSmartString item)
        {
            return NLSmartString.FromFixedText("Staked", item);
        }

        /// <summary>
        /// Puts the mark first and the cut or fill in brackets after it. A mark printing as Ground
        /// and a value printing as 0.250 give "Ground (0.250)".
        /// </summary>
        public static NLSmartString Log_StakeMarkInfoFormat(NLSmartString stakeMark, NLSmartString cutFill)
        {
            return Format("{0} ({1})", stakeMark, cutFill);
        }

        /// <summary>
        /// The one-letter parts stay separate words, so Value_N_A reads "N A".
        /// </summary>
        public static NLSmartString Value_N_A { get { return Text(); } }
        public static NLSmartString Warning_UnableToCheckTolWithIntGps { get { return Text(); } }
        public static NLSmartString Value_OutOfTol { get { return Text(); } }
        public static NLSmartString Value_InTolerance { get { return Text(); } }
        public static NLSmartString Txt_TopOfPipe { get { return Text(); } }
        public static NLSmartString Section_CheckedData { get { return Text(); } }
        public static NLSmartString Msg_CheckedLocOutOfTol { get { return Text(); } }
        public static NLSmartString Msg_CheckLocInTolerance { get { return Text(); } }
        /// <summary>
        /// Kind words are dropped wherever they stand in a part, so Lbl_MeasuredValue reads only
        /// "Measured" and Lbl_DesignValue below reads only "Design".
        /// </summary>
        public static NLSmartString Lbl_MeasuredValue { get { return Text(); } }
        public static NLSmartString Lbl_MeasuredHD { get { return Text(); } }
        public static NLSmartString Lbl_HDTolerance { get { return Text(); } }
        public static NLSmartString Lbl_DesignValue { get { return Text(); } }
        public static NLSmartString Lbl_CheckedZ { get { return Text(); } }
        public static NLSmartString Lbl_CheckedStation { get { return Text(); } }
        public static NLSmartString Lbl_CheckedOffset { get { return Text(); } }
        public static NLSmartString Lbl_CheckedN { get { return Text(); } }
        /// <summary>
        /// Single capitals at the end stay as words, so these read "Checked N" and "Checked E".
        /// </summary>
        public static NLSmartString Lbl_CheckedE { get { return Text(); } }

        /// <summary>
        /// Puts a plus-minus sign straight before the tolerance, so a tolerance printing as 0.050 m
        /// gives "±0.050 m".
        /// </summary>
        public static NLSmartString Value_ToleranceInfoFormat(NLSmartString tolerance)
        {
            return Format("±{0}", tolerance);
        }

        /// <summary>
        /// Joins the design value and the tolerance text with one space. A design of 12.000 and a
        /// tolerance of ±0.050 give "12.000 ±0.050".
        /// </summary>
        public static NLSmartString Value_DesignWithToleranceFormat(NLSmartString design, NLSmartString tolerance)
        {
            return Format("{0} {1}", design, tolerance);
        }

        /// <summary>
        /// The order is fixed in the pattern, northing then easting, two spaces apart; the
        /// CoordinateOrder setting does not reach it.
        /// </summary>
        public static NLSmartString Lbl_NE_ValueFormat(NLSmartString north, NLSmartString east)
        {
            return Format("N: {0}  E: {1}", north, east);
        }

        /// <summary>
        /// This adds Z after N and E, with the same two-space gaps.
        /// </summary>
        public static NLSmartString Lbl_NEZ_ValueFormat(NLSmartString north, NLSmartString east, NLSmartString elevation)
        {
            return Format("N: {0}  E: {1}  Z: {2}", north, east, elevation);
        }

        /// <summary>
        /// The first compute-distance row holds horizontal, vertical and slope; the bearing goes
        /// alone on the second row below.
        /// </summary>
        public static NLSmartString Lbl_ComputeDistanceFirstRowFormat(NLSmartString horizontal, NLSmartString vertical, NLSmartString slope)
        {
            return Format("HD: {0}  VD: {1}  Slope: {2}", horizontal, vertical, slope);
        }

        public static NLSmartString Lbl_ComputeDistanceSecondRowFormat(NLSmartString bearing)
        {
            return Format("Bearing: {0}", bearing);
        }

        public static NLSmartString Lbl_DownOut_ValueFormat(NLSmartString down, NLSmartString offset)
        {
            return Format("Down: {0}  Out: {1}", down, offset);
        }

        public static NLSmartString Lbl_VDSDFormat(NLSmartString vertical, NLSmartString slope)
        {
            return Format("Net VD: {0}  Total SD: {1}", vertical, slope);
        }

        /// <summary>
        /// This is the general label-and-value line: a label "Cut" and a value "0.250" give "Cut:
        /// 0.250".
        /// </summary>
        public static NLSmartString ValueLabelWithValueFormat(NLSmartString label, NLSmartString value)
        {
            return Format("{0}: {1}", label, value);
        }

        /// <summary>
        /// The volume messages below follow Text's rules, so Err_VolFailedCreateTtmSurface reads
        /// "Vol Failed Create Ttm Surface" and Err_VolNolayer reads "Vol Nolayer".
        /// </summary>
        public static NLSmartString Err_FailedToCreateSurface { get { return Text(); } }
        public static NLSmartString Lbl_VolumeCloseBoundaryPrompt { get { return Text(); } }
        public static NLSmartString Err_CannotCloseLine_CrossingSurface { get { return Text(); } }
        public static NLSmartString Err_VolNolayer { get { return Text(); } }
        public static NLSmartString Err_VolFailedCreateBoundary { get { return Text(); } }
        public static NLSmartString Err_VolFailedCreateMeasuredSurface { get { return Text(); } }
        public static NLSmartString Err_VolumeBoundaryOutsideDesign { get { return Text(); } }
        public static NLSmartString Err_VolCantAddBreakline { get { return Text(); } }
        public static NLSmartString Err_VolCantAddPoint { get { return Text(); } }
        public static NLSmartString Err_VolumePartialSurface { get { return Text(); } }
        public static NLSmartString Err_VolFailedCreateCutfillSurface { get { return Text(); } }
        public static NLSmartString Err_VolFailedVolume { get { return Text(); } }
        public static NLSmartString Err_FailedAreaComputation { get { return Text(); } }
        public static NLSmartString Err_FailedTriangulation { get { return Text(); } }
        public static NLSmartString Err_VolFailedCreateTtmSurface { get { return Text(); } }
        public static NLSmartString Err_FailedCreateBoundarySurface { get { return Text(); } }
        public static NLSmartString Lbl_ComputeVolume { get { return Text(); } }
        public static NLSmartString Lbl_VolumeType { get { return Text(); } }
        public static NLSmartString Lbl_MeasuredSurfaceToElevation { get { return Text(); } }
        public static NLSmartString Lbl_StockpileVolume { get { return Text(); } }
        public static NLSmartString Lbl_ExpansionFactor { get { return Text(); } }
        public static NLSmartString Lbl_ShrinkageFactor { get { return Text(); } }
        public static NLSmartString Lbl_TotalCutVolume { get { return Text(); } }
        public static NLSmartString Lbl_TotalFillVolume { get { return Text(); } }
        public static NLSmartString Lbl_NetFillBalance { get { return Text(); } }
        public static NLSmartString Lbl_NetCutBalance { get { return Text(); } }
        public static NLSmartString Lbl_BaseArea { get { return Text(); } }
        public static NLSmartString Lbl_BasePerimeter { get { return Text(); } }
        public static NLSmartString Lbl_SurfaceArea { get { return Text(); } }
        public static NLSmartString Lbl_BoundaryName { get { return Text(); } }
        public static NLSmartString Lbl_EnteredElevation { get { return Text(); } }
        public static NLSmartString Lbl_BaseSurface { get { return Text(); } }
        public static NLSmartString Lbl_EnteredVerticalOffset { get { return Text(); } }
        public static NLSmartString Err_NeedMoreBoundaryPointsForVolume { get { return Text(); } }
        /// <summary>
        /// Fixed text keeps "2D" whole. Through Text, the second regex branch would take "2" alone
        /// and the first would take "D" before "Boundary", giving "2 D Boundary For Volume".
        /// </summary>
        public static NLSmartString Err_2DBoundaryForVolume { get { return NLSmartString.FromFixedText("2D Boundary For Volume"); } }
        public static NLSmartString Lbl_ComputingVolume { get { return Text(); } }
        /// <summary>
        /// This is spelled out because Text would read the name as "Cannot Close Line With Less
        /// Than3 Pts", since a digit joins the lowercase run before it.
        /// </summary>
        public static NLSmartString Err_CannotCloseLineWithLessThan3Pts { get { return NLSmartString.FromFixedText("Cannot close a line of fewer than 3 points"); } }
        /// <summary>
        /// Through Text, the lowercase "to" would stay joined to the word before it and give
        /// "Surfaceto Surface Volume".
        /// </summary>
        public static NLSmartString Lbl_SurfacetoSurfaceVolume { get { return NLSmartString.FromFixedText("Surface to Surface Volume"); } }

        /// <summary>The name of the file a plane surface is first written to.</summary>
        public static string DefSurfaceFileName { get { return "PlaneSurface.ttm"; } }

        /// <summary>
        /// Puts the reason after the fixed lead-in, so a reason printing as No surface gives
        /// "Unable to compute volume: No surface".
        /// </summary>
        public static NLSmartString Err_UnableToComputeVolumeFormat(NLSmartString reason)
        {
            return Format("Unable to compute volume: {0}", reason);
        }

        /// <summary>
        /// Column is a kind word, so this reads "Horiz Offset".
        /// </summary>
        public static NLSmartString Column_HorizOffset { get { return Text(); } }
        public static NLSmartString Item_CatchPoint { get { return Text(); } }
        public static NLSmartString Item_HingePoint { get { return Text(); } }
        public static NLSmartString Lbl_BatterRailSlopeDist { get { return Text(); } }
        public static NLSmartString Lbl_BatterRailWidth { get { return Text(); } }
        public static NLSmartString Lbl_CutSlope { get { return Text(); } }
        public static NLSmartString Lbl_DesignOffset { get { return Text(); } }
        public static NLSmartString Lbl_FillSlope { get { return Text(); } }
        public static NLSmartString Lbl_GuideNailElv { get { return Text(); } }
        public static NLSmartString Lbl_GuideNailHeight { get { return Text(); } }
        public static NLSmartString Lbl_InnerGuideNailHeight { get { return Text(); } }
        public static NLSmartString Lbl_InnerStakeOffset { get { return Text(); } }
        /// <summary>
        /// These two differ in text as in name: "Lat Offset To Ref Stake" against "Lateral Offset
        /// To Ref Stake".
        /// </summary>
        public static NLSmartString Lbl_LatOffset_To_RefStake { get { return Text(); } }
        public static NLSmartString Lbl_LateralOffsetToRefStake { get { return Text(); } }
        public static NLSmartString Lbl_MeasurementToCatchPt { get { return Text(); } }
        public static NLSmartString Lbl_NailElev { get { return Text(); } }
        public static NLSmartString Lbl_NailHeight { get { return Text(); } }
        public static NLSmartString Lbl_OriginAzimuth { get { return Text(); } }
        public static NLSmartString Lbl_OriginBearing { get { return Text(); } }
        public static NLSmartString Lbl_OuterGuideNailHeight { get { return Text(); } }
        public static NLSmartString Lbl_SlopeDistance { get { return Text(); } }
        public static NLSmartString Lbl_VOffset { get { return Text(); } }

        /// <summary>
        /// Top and toe of slope share one pattern shape, with the slope's text after the fixed
        /// words.
        /// </summary>
        public static NLSmartString Lbl_TopOfSlopeFormat(NLSmartString slope)
        {
            return Format("Top of slope {0}", slope);
        }

        public static NLSmartString Lbl_ToeOfSlopeFormat(NLSmartString slope)
        {
            return Format("Toe of slope {0}", slope);
        }

        /// <summary>
        /// The word "above" goes after the value, so 0.300 gives "0.300 above".
        /// </summary>
        public static NLSmartString Value_Above_NumFormat(NLSmartString value)
        {
            return Format("{0} above", value);
        }

        public static NLSmartString Err_GuideLineElvTallerThanStake { get { return Text(); } }
        public static NLSmartString Item_CenterLine { get { return Text(); } }
        public static NLSmartString Item_StakeRoadCustomFeature { get { return Text(); } }
        /// <summary>
        /// Section is a kind word too, so Lbl_CrossSectionStoryboard reads "Cross Storyboard".
        /// </summary>
        public static NLSmartString Lbl_CrossSectionStoryboard { get { return Text(); } }
        public static NLSmartString Lbl_FeatureMeasurement { get { return Text(); } }
        public static NLSmartString Lbl_FeatureStoryboard { get { return Text(); } }
        public static NLSmartString Lbl_GuideLineOffset { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_Feature { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_FeatureElev { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_GuideLineElv { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_IntersectSlope { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_IntrsctSlopeOffset { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_MarkedElev { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_OffsetSlope { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_ProjSlopeOffset { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_ProjectedElv { get { return Text(); } }
        public static NLSmartString Lbl_RoadStaking_ProjectedSlope { get { return Text(); } }
        /// <summary>
        /// Abbr is dropped, so this reads "Staked Point".
        /// </summary>
        public static NLSmartString Lbl_StakedPoint_Abbr { get { return Text(); } }
        public static NLSmartString Lbl_Station { get { return Text(); } }
        public static NLSmartString Lbl_SubgradeOffset { get { return Text(); } }
        /// <summary>
        /// Prompt is dropped, so this reads "Offset".
        /// </summary>
        public static NLSmartString Offset_Prompt { get { return Text(); } }

        /// <summary>
        /// Each dual format that follows puts one number after a fixed caption with a single space,
        /// so number 2 gives "Feature 2".
        /// </summary>
        public static NLSmartString Lbl_RoadStaking_Feature_DualFormat(NLSmartString number)
        {
            return Format("Feature {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_SlopeDist_DualFormat(NLSmartString number)
        {
            return Format("Slope Distance {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_OffsetSlope_DualFormat(NLSmartString number)
        {
            return Format("Offset Slope {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_ProjSlope_DualFormat(NLSmartString number)
        {
            return Format("Projected Slope {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_FeatureElev_DualFormat(NLSmartString number)
        {
            return Format("Feature Elev {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_ProjElev_DualFormat(NLSmartString number)
        {
            return Format("Projected Elev {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_MrkElv_DualFormat(NLSmartString number)
        {
            return Format("Marked Elev {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_GuideLineElv_dualFormat(NLSmartString number)
        {
            return Format("Guide Line Elev {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_Cut_DualFormat(NLSmartString number)
        {
            return Format("Cut {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_Fill_DualFormat(NLSmartString number)
        {
            return Format("Fill {0}", number);
        }

        public static NLSmartString Lbl_RoadStaking_CustSegNodeFormat(NLSmartString number)
        {
            return Format("Node {0}", number);
        }

        /// <summary>
        /// Joins two texts with "to", so P1 and P2 give "P1 to P2".
        /// </summary>
        public static NLSmartString Value_PtToPtFormat(NLSmartString from, NLSmartString to)
        {
            return Format("{0} to {1}", from, to);
        }

        /// <summary>
        /// Abbr is dropped, so this gives "Catch Point", the same text as Item_CatchPoint.
        /// </summary>
        public static NLSmartString Item_CatchPoint_Abbr { get { return Text(); } }
        public static NLSmartString Lbl_Hinge { get { return Text(); } }
        public static NLSmartString Lbl_MutipleTieSegments { get { return Text(); } }
        /// <summary>
        /// Left and Right contain no kind word and read as their names.
        /// </summary>
        public static NLSmartString Left { get { return Text(); } }
        public static NLSmartString Right { get { return Text(); } }
        public static NLSmartString Txt_UserDefinedTie { get { return Text(); } }

        /// <summary>
        /// The tie's number comes first and the side-and-kind text after it, so 1 and Left give
        /// "Tie 1 Left".
        /// </summary>
        public static NLSmartString Lbl_RoadwayTieFormat(NLSmartString number, NLSmartString sideAndKind)
        {
            return Format("Tie {0} {1}", number, sideAndKind);
        }

        /// <summary>Words that name a string's kind or use rather than its text.</summary>
        private static readonly HashSet<string> kindWords = new HashSet<string> { "Lbl", "Item", "Msg", "Err", "Txt", "Warning", "Value", "Section", "Prompt", "Abbr", "abbr", "Column" };

        /// <summary>
        /// Builds the text from a member name. The name is split on underscores, each part is
        /// broken into words by the regex, words found in kindWords are skipped, and the rest are
        /// joined. None of this is cached, so it runs on every read.
        /// </summary>
        private static NLSmartString Text([CallerMemberName] string name = "")
        {
            List<string> words = new List<string>();
            foreach (string part in name.Split('_'))
            {
                // The first branch takes a run of capitals not followed by a lowercase letter,
                // such as HD or VAL. Otherwise the second branch takes at most one capital, then
                // lowercase letters and digits, such as Compute or Than3. In "DBoundary" the first
                // branch backs off from "DB" to "D", because "DB" is followed by a lowercase o.
                foreach (Match word in Regex.Matches(part, "[A-Z]+(?![a-z])|[A-Z]?[a-z0-9]+"))
                {
                    // The check is exact and case-sensitive, since the HashSet uses the default
                    // string comparer; that is why both Abbr and abbr are listed. A kind word
                    // inside a part, such as Value in MeasuredValue, is dropped too.
                    if (!kindWords.Contains(word.Value))
                    {
                        words.Add(word.Value);
                    }
                }
            }
            // Words are joined with single spaces, so the result has no underscores and no leading
            // or trailing space.
            return NLSmartString.FromFixedText(string.Join(" ", words));
        }

        /// <summary>
        /// Fills each numbered slot of the pattern with the argument at that position and wraps the
        /// finished string with NLSmartString.FromFixedText, as Text does.
        /// </summary>
        private static NLSmartString Format(string format, params NLSmartString[] args)
        {
            // A slot with no matching argument would make string.Format throw FormatException. In
            // every pattern in this class, the slot count equals the argument count.
            return NLSmartString.FromFixedText(string.Format(format, args));
        }
    }
}
