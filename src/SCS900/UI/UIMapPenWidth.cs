namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// The pen widths the map view is drawn with.
    /// </summary>
    public enum UIMapPenWidth
    {
        MapPointWidth,
        MapSelectedPointWidth,
        MapLargeSelectedPointWidth,
        MapXSectionPointWidth,
        MapXSectionSelectedPointWidth,
        LARGE,
        Light
    }
}
