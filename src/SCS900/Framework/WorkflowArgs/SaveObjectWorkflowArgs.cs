namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The settings of saving a job object.
    /// </summary>
    public static class SaveObjectWorkflowArgs
    {
        /// <summary>True when the line saved is a closed line rather than an area.</summary>
        public static readonly SettingValue IsClosedLine = new SettingValue(false);
    }
}
