namespace Brimeto.SCS900.Resources
{
    /// <summary>
    /// Short texts that join names into a display text, such as the templates either side of a
    /// station.
    /// </summary>
    public static class Strings
    {
        public const string I_BeforeStartStationCode = "before ";
        public const string I_AfterEndStationCode = " after";
        public const string I_BetweenStationsCode = " to ";
    }
}
