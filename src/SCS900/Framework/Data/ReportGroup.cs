namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The groups of a check report, as display options.
    /// </summary>
    public static class ReportGroup
    {
        public const uint Section_Location = 1u << 0;
        public const uint Section_Point = 1u << 15;
        public const uint Section_CheckedData = 1u << 9;
        public const uint Section_XTrackData = 1u << 6;
    }
}
