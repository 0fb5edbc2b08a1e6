namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The stakeout settings.
    /// </summary>
    public static class StakeoutSettingArgs
    {
        /// <summary>How far (metres) a staked position may lie from the design and be in tolerance.</summary>
        public static readonly SettingValue HorizontalTolerance = new SettingValue(0.05);

        /// <summary>Where the stake is set: a StakeMarkingTypes member (0 marks on a stake from the ground, 1 from the stake's top when known, 2 at the measured point).</summary>
        public static readonly SettingValue StakePlacement = new SettingValue(0);

        /// <summary>How the cut or fill is marked.</summary>
        public enum StakeMarkingTypes
        {
            /// <summary>Marked on a stake, from the ground.</summary>
            GroundMark,
            /// <summary>On a stake, from its top when known (a guide line).</summary>
            StakeLine,
            /// <summary>At the measured point: the cut or fill there, and no marking.</summary>
            tMeasuredPt
        }
    }

    /// <summary>Where a point is staked.</summary>
    public enum StakePointOptions
    {
        /// <summary>At the measured point (StakeMarkingTypes.tMeasuredPt): the report shows the measured elevation.</summary>
        StakeMeasured = 2
    }

    /// <summary>The order coordinates are shown in.</summary>
    public enum CoordinateOrders
    {
        /// <summary>Easting first.</summary>
        xy,
        /// <summary>Northing first.</summary>
        yx
    }
}
