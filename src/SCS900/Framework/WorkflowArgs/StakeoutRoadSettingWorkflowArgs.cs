namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The settings of road stakeout.
    /// </summary>
    public static class StakeoutRoadSettingWorkflowArgs
    {
        /// <summary>How the subgrade is measured from the surface: a ShapeOffsetType member.</summary>
        public static readonly SettingValue RoadOffsetType = new SettingValue(2);

        /// <summary>The depth of the subgrade below the surface, in metres.</summary>
        public static readonly SettingValue RoadSubgrade = new SettingValue(0.0);

        /// <summary>The station selected on the road, in metres.</summary>
        public static readonly SettingValue RoadSelectedStation = new SettingValue(0.0, Converter.DoubleFormatTypes.DOUBLE_FORMAT_STATION);
    }
}
