using Brimeto.Notelib.Units;

namespace Brimeto.Notelib
{
    /// <summary>
    /// Converts lengths between metres and the job's units.
    /// </summary>
    public static class NLConvert
    {
        /// <summary>The length of one unit in metres.</summary>
        private static double UnitLength(SurveyUnits units)
        {
            switch (units)
            {
                case SurveyUnits.InternationalFeet:
                    return 0.3048;
                case SurveyUnits.USSurveyFeet:
                    return 1200.0 / 3937.0;
                default:
                    return 1.0;
            }
        }

        public static double MetersToUserUnits(double meters, SurveyUnits units)
        {
            return meters / UnitLength(units);
        }

        public static double UserUnitsToMeters(double value, SurveyUnits units)
        {
            return value * UnitLength(units);
        }
    }
}
