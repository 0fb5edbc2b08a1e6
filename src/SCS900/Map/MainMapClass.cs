using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Map
{
    /// <summary>The program's main map, whose display settings the models read.</summary>
    public static class MainMapClass
    {
        /// <summary>The display settings, as the program's UI factory gives them (IGCUIFactory.GetGUISettings).</summary>
        public static IGCGUISettings theGUISettings;
    }
}
