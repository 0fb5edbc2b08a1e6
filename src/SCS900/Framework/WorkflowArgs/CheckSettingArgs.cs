namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The check settings.
    /// </summary>
    public static class CheckSettingArgs
    {
        /// <summary>How far (metres) a checked position may lie from the design and be in tolerance.</summary>
        public static readonly SettingValue HorizontalTolerance = new SettingValue(0.05);
    }
}
