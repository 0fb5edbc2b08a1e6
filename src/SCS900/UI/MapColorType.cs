namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// The colours the map draws lines in.
    /// </summary>
    public enum MapColorType
    {
        /// <summary>Grey, for guide lines.</summary>
        kGrayLine
    }
}
