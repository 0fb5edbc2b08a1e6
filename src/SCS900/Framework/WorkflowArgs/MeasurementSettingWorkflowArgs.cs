namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The measurement settings.
    /// </summary>
    public static class MeasurementSettingWorkflowArgs
    {
        /// <summary>The offset (metres, up positive) of the surface staked from the design surface.</summary>
        public static readonly SettingValue SurfaceOffset = new SettingValue(0.0);

        /// <summary>How that offset is measured: 0 vertically, 1 square to the surface.</summary>
        public static readonly SettingValue SurfaceOffsetType = new SettingValue(0);
    }
}
