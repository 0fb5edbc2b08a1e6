namespace Brimeto.Notelib
{
    /// <summary>
    /// Constants shared by the geometry library.
    /// </summary>
    public static class NLConstants
    {
        /// <summary>
        /// The "no value" marker: a coordinate, distance or angle that is not known.
        /// </summary>
        public const double NL_MISSING_DOUBLE = -9.99e+27;

        /// <summary>The text shown for a value that is not known.</summary>
        public static readonly NLSmartString NL_MISSING_SMARTSTRING = NLSmartString.FromFixedText("?");

        /// <summary>
        /// True when the value is the "no value" marker.
        /// </summary>
        public static bool IsMissingValue(double value)
        {
            return value == NL_MISSING_DOUBLE;
        }
    }
}
