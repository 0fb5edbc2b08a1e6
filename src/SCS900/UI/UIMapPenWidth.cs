/*
 * Names the map pens whose width in pixels IGCUIFactory.GetMapPenWidth gives.
 */
namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// The pen widths the map view is drawn with.
    /// </summary>
    public enum UIMapPenWidth
    {
        /// <summary>
        /// Members take the implicit values 0 to 26 in declaration order, so inserting or
        /// reordering a member renumbers every member after it.
        /// </summary>
        MapPointWidth,
        MapSelectedPointWidth,
        MapLargeSelectedPointWidth,
        MapXSectionPointWidth,
        MapXSectionSelectedPointWidth,
        LARGE,
        Light,
        Thin,
        LineWidth1,
        SelectedDash,
        RoadNodeHLine,
        RoadNodeVLineNormal,
        LineWidth2,
        WEDGE_2,
        Medium,
        SelectedSolid,
        END_VW_1,
        LineWidth3,
        RoadNodePointNormal,
        StakePointMarkerNormal,
        END_VW_2,
        RoadNodePointSelected,
        WEDGE_8,
        WEDGE_9,
        normal,
        thick,
        Thickest
    }
}
