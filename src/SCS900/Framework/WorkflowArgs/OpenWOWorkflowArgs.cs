namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The settings of the open job.
    /// </summary>
    public static class OpenWOWorkflowArgs
    {
        /// <summary>The job's linear unit: 0 metres, 1 international feet, 2 US survey feet.</summary>
        public static readonly SettingValue SurveyUnit = new SettingValue(0);

        /// <summary>The order coordinates are shown in: a CoordinateOrders member.</summary>
        public static readonly SettingValue CoordinateOrder = new SettingValue(0);

        /// <summary>How stations are shown: 0 as a distance, 1 as 1+234.567, 2 as 12+34.567.</summary>
        public static readonly SettingValue StationFormat = new SettingValue(0);

        /// <summary>The height (metres) of the receiver's pole.</summary>
        public static readonly SettingValue PoleHeight = new SettingValue(2.0);

        /// <summary>True when the job's grid turns its angles anticlockwise.</summary>
        public static readonly SettingValue AnticlockwiseAngles = new SettingValue(false);
    }
}
