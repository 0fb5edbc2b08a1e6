using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// What the models ask of the user interface while they build map objects.
    /// </summary>
    public interface IGCUIFactory
    {
        /// <summary>The running program.</summary>
        IGCApplication Application { get; }

        /// <summary>The width in pixels of the given map pen.</summary>
        int GetMapPenWidth(UIMapPenWidth penWidth);

        /// <summary>The user's display settings.</summary>
        IGCGUISettings GetGUISettings();

        /// <summary>The icon of a road feature's stake offset point in a section.</summary>
        System.Drawing.Icon GetRoadFeatureStakeOffsetIcon();

        /// <summary>A map line through the points, in the colour; selected when bSelected.</summary>
        IMapObject GetPolyLine(IList<NLPointF> points, MapColorType color, bool bSelected);
    }
}
