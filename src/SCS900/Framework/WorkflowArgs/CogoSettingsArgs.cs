namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The COGO settings.
    /// </summary>
    public static class CogoSettingsArgs
    {
        /// <summary>The station interval along alignments, in metres.</summary>
        public static readonly SettingValue StationInterval = new SettingValue(10.0);

        /// <summary>The kind of object another job has in use.</summary>
        public enum SelectedObjType
        {
            None,
            Point,
            Line,
            StakeLine
        }
    }
}
