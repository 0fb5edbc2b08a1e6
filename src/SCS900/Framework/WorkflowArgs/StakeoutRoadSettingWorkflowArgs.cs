namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The settings of road stakeout.
    /// </summary>
    public static class StakeoutRoadSettingWorkflowArgs
    {
        /// <summary>How the subgrade is measured from the surface: a ShapeOffsetType member.</summary>
        public static readonly SettingValue RoadOffsetType = new SettingValue(2);

        /// <summary>The subgrade's offset from the surface, in metres: up positive, so a subgrade below it is negative.</summary>
        public static readonly SettingValue RoadSubgrade = new SettingValue(0.0);

        /// <summary>True to stake the outer segments of the road's section as its ties, instead of the design's ties.</summary>
        public static readonly SettingValue RoadOuterSegmentAsTie = new SettingValue(false);

        /// <summary>The station selected on the road, in metres.</summary>
        public static readonly SettingValue RoadSelectedStation = new SettingValue(0.0, Converter.DoubleFormatTypes.DOUBLE_FORMAT_STATION);

        /// <summary>The height (metres) of the guide line above the road feature marked on the stake.</summary>
        public static readonly SettingValue RoadFeatureGuideLineOffset = new SettingValue(0.0);

        /// <summary>How the road feature to stake is chosen.</summary>
        public enum StakeRoadFeatureMethod
        {
            /// <summary>A node of the road's cross section.</summary>
            Design,
            /// <summary>Where a line between two nodes crosses a segment of the section.</summary>
            Custom,
            /// <summary>A segment between two nodes of the section.</summary>
            CustomSegment
        }
    }
}
