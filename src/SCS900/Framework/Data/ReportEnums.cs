namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>Tags of report groups that the program finds by their display option.</summary>
    public enum ReportGroupItemTag : uint
    {
        FromName_RGItem = 1u << 15,
        StakeMarking_RGItem = 1u << 16
    }

    /// <summary>The groups of a stakeout report, as display options.</summary>
    public enum StakeoutDisplayOptions : uint
    {
        DISPLAY_ITEM_IN_TOLERANCE = 1u << 0,
        DISPLAY_ITEM_HORZ_AND_VERT_DEVIATION = 1u << 6,
        DISPLAY_ITEM_STAKEOUT_DATA = 1u << 9,
        DISPLAY_ITEM_CATCH_POINT_TO_HINGE = 1u << 13,
        DISPLAY_ITEM_STAKED_POINT_NAME = 1u << 15
    }

    /// <summary>What the reference line of a stakeout or check is.</summary>
    public enum PolylineType
    {
        /// <summary>An alignment: stations run on past its ends.</summary>
        Alignment,
        /// <summary>A reference line: stations stop at its ends.</summary>
        RefIsReferenceLine,
        /// <summary>An arc.</summary>
        Arc
    }

    /// <summary>How an offset from a design surface is measured.</summary>
    public enum SurfaceOffsetType
    {
        Vertical,
        Perpendicular
    }

    /// <summary>The groups of a road stakeout report, as display options.</summary>
    public enum StakeReportType : uint
    {
        StakeLocationInTolerance = 1u << 3,
        StakeData = 1u << 9,
        StakeStationOffset = 1u << 10,
        /// <summary>The storyboard from the staked point across the section.</summary>
        StakedPointSBReport = 1u << 13,
        /// <summary>The storyboard from the feature across the section.</summary>
        StakeFeatureSBReport = 1u << 14,
        StakeGuideLineAttributes = 1u << 19
    }
}
