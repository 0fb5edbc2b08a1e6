using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>
    /// How the user sees grades.
    /// </summary>
    public static class DisplaySlopeValueSettingsArgs
    {
        /// <summary>
        /// The formatter for a grade in the user's grade display; a grade that is not known is
        /// shown as a distance would be, as "?".
        /// </summary>
        public static DoubleFormatTypes GetUserDisplayGradeFormatterType(double slope)
        {
            return NLConstants.IsMissingValue(slope) ? DoubleFormatTypes.Distance : DoubleFormatTypes.Slope;
        }
    }
}
