namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>
    /// The kinds of text a string formatter shows.
    /// </summary>
    public enum StringFormatTypes
    {
        /// <summary>A name in a stakeout report.</summary>
        STAKEOUT_REPORT_GB_FORMAT,
        /// <summary>A name as listed, such as a node's.</summary>
        FileListName,
        /// <summary>A text that may be missing: empty then.</summary>
        NullTolerantString
    }
}
