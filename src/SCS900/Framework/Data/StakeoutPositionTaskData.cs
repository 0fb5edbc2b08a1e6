namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The report items of a point's stakeout position.</summary>
    public enum StakeoutABPointPositionTaskData : uint
    {
        DisplayDataOption_StakedPtName = 1u << 15
    }

    /// <summary>The report items of a road section's stakeout position.</summary>
    public enum StakeoutCrossSectionPositionTaskData : uint
    {
        DisplayDataOption_StakedPtToleranceCheck = 1u << 3,
        DisplayDataOption_StakeData = 1u << 9,
        DisplayDataOption_CatchPointInverse = 1u << 10,
        /// <summary>The cross-section storyboard: the segments chained from the hinge in.</summary>
        DisplayDataOption_OffsetSlope = 1u << 13,
        /// <summary>The feature storyboard: each segment from the catch point.</summary>
        DisplayDataOption_ToeOffsetSlope = 1u << 14,
        DisplayDataOption_StakedStationOffset = 1u << 19
    }
}
