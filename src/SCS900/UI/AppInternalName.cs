namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// The internal names of the platforms the program runs on, as IGCApplication.PlatformInternalName gives them.
    /// </summary>
    public static class AppInternalName
    {
        /// <summary>The platform whose screen picks take a wider radius.</summary>
        public const string Magnet = "Magnet";
    }
}
