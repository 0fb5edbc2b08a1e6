/*
 * Turns doubles and colours into display text through the single Formatters instance, whose
 * SlopeAsPercent switch every formatter reads each time it formats. Callers such as the stakeout
 * data model ask GetDoubleFormatter for a type, may set FormatterUnits to choose the station form,
 * then call ToString. Each call builds a fresh DoubleFormatter, so FormatterUnits set on one
 * formatter never affects another. All numbers use the invariant culture, and a missing value
 * shows as "?" whatever the type.
 */
using System;
using System.Drawing;
using System.Globalization;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>
    /// The program's value formatters: distances, areas and volumes in metres to 3 decimals, bearings and angles in degrees,
    /// slopes as a percent or a ratio.
    /// </summary>
    public sealed class Formatters
    {
        private static readonly Formatters instance = new Formatters();

        /// <summary>
        /// Slopes show as a percent until a caller clears SlopeAsPercent.
        /// </summary>
        private Formatters()
        {
            SlopeAsPercent = true;
        }

        public static Formatters Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The job's slope display: a percent when true, else a ratio 1:run.
        /// </summary>
        public bool SlopeAsPercent { get; set; }

        /// <summary>
        /// A turning angle as the user sees and types it, the way the job's grid turns (clockwise,
        /// the usual, or anticlockwise), as the angle turned anticlockwise that the geometry takes.
        /// </summary>
        public double AdjustForGridDirection(double angle)
        {
            // For a clockwise grid the angle is negated and reduced with NLMath.Mod2PI, so the
            // geometry always receives an anticlockwise turn.
            return OpenWOWorkflowArgs.AnticlockwiseAngles.BoolValue ? angle : NLMath.Mod2PI(-angle);
        }

        /// <summary>A colour as its name.</summary>
        public static NLSmartString ColorToDisplayString(Color color)
        {
            // An unnamed colour shows as # and six hex digits of red, green and blue; the mask
            // drops alpha, so ARGB 0x80102030 gives "#102030".
            return NLSmartString.FromFixedText(color.IsNamedColor ? color.Name : "#" + (color.ToArgb() & 0xFFFFFF).ToString("X6"));
        }

        public IDoubleFormatter GetDoubleFormatter(DoubleFormatTypes type)
        {
            return new DoubleFormatter(type, this);
        }

        /// <summary>Names and texts are shown as they are, a missing one as empty.</summary>
        public IStringFormatter GetStringFormatter(StringFormatTypes type)
        {
            return new StringFormatter();
        }

        private sealed class StringFormatter : IStringFormatter
        {
            public NLSmartString ToString(NLSmartString text)
            {
                return text ?? NLSmartString.Empty;
            }
        }

        private sealed class DoubleFormatter : IDoubleFormatter
        {
            private readonly DoubleFormatTypes type;
            private readonly Formatters owner;

            public DoubleFormatter(DoubleFormatTypes type, Formatters owner)
            {
                this.type = type;
                this.owner = owner;
            }

            public int FormatterUnits { get; set; }

            public NLSmartString ToString(double value)
            {
                return ToString(value, false, false);
            }

            public NLSmartString ToString(double value, bool forEdit)
            {
                return ToString(value, forEdit, false);
            }

            public NLSmartString ToString(double value, bool forEdit, bool withUnits)
            {
                // Units are added only when asked for and not for editing, so text meant for an
                // edit box stays a bare number.
                return NLSmartString.FromFixedText(Format(value, withUnits && !forEdit));
            }

            private string Format(double value, bool withUnits)
            {
                if (NLConstants.IsMissingValue(value))
                {
                    return "?";
                }

                CultureInfo inv = CultureInfo.InvariantCulture;
                switch (type)
                {
                    case DoubleFormatTypes.Slope:
                        // A percent is the grade times 100: 0.025 gives "2.50%".
                        return owner.SlopeAsPercent ? (value * 100.0).ToString("0.00", inv) + "%" : Ratio(value);
                    case DoubleFormatTypes.SlopeAs1ToN:
                        return Ratio(value);
                    case DoubleFormatTypes.RegularNumbers:
                        return value.ToString("0.000", inv);
                    case DoubleFormatTypes.Bearings:
                    case DoubleFormatTypes.DegMinSecOrientationCorrected:
                        return DegreesMinutesSeconds(NLMath.GridAzimuth(value));
                    case DoubleFormatTypes.Angle:
                    case DoubleFormatTypes.OrientationTolerance:
                        return DegreesMinutesSeconds(value);
                    case DoubleFormatTypes.BearingsDegrees:
                        return NormalDegrees(NLMath.GridAzimuth(value)).ToString("0.0000", inv) + "°";
                    case DoubleFormatTypes.DOUBLE_FORMAT_STATION:
                        return Station(value, FormatterUnits);
                    case DoubleFormatTypes.Area:
                        return value.ToString("0.000", inv) + (withUnits ? " m²" : string.Empty);
                    case DoubleFormatTypes.Volume:
                        return value.ToString("0.000", inv) + (withUnits ? " m³" : string.Empty);
                    case DoubleFormatTypes.Mils:
                        // The full turn is 6400 mils, so an azimuth of 90° gives "1600.0 mil".
                        return (NormalDegrees(NLMath.GridAzimuth(value)) * 6400.0 / 360.0).ToString("0.0", inv) + " mil";
                    default:
                        return value.ToString("0.000", inv) + (withUnits ? " m" : string.Empty);
                }
            }

            /// <summary>A grade as 1:run, the run for a rise of one.</summary>
            private static string Ratio(double value)
            {
                // A zero grade has no finite run, so it shows as "0" instead of dividing by zero.
                if (value == 0.0)
                {
                    return "0";
                }
                // The run is one over the grade's size, with the grade's sign in front: -0.25
                // gives "-1:4.000".
                return (value < 0.0 ? "-" : string.Empty) + "1:" + (1.0 / Math.Abs(value)).ToString("0.000", CultureInfo.InvariantCulture);
            }

            /// <summary>A station as a distance (form 0), or split at the thousands (1: 1+234.567) or hundreds (2: 12+34.567).</summary>
            private static string Station(double value, int form)
            {
                CultureInfo inv = CultureInfo.InvariantCulture;
                // Any form but 1 or 2, including the default 0, shows a plain distance.
                if (form != 1 && form != 2)
                {
                    return value.ToString("0.000", inv);
                }
                double unit = form == 1 ? 1000.0 : 100.0;
                // Rounding to millimetres before the split keeps a carry whole: with form 1,
                // 999.9996 becomes 1000.000 and shows as "1+000.000", not "0+1000.000".
                double size = Math.Round(Math.Abs(value), 3);
                double whole = Math.Floor(size / unit);
                // The sign goes before the whole part: -1234.5 with form 1 gives "-1+234.500", and
                // 1234.568 with form 2 gives "12+34.568".
                return (value < 0.0 ? "-" : string.Empty) + whole.ToString("0", inv) + "+" + (size - whole * unit).ToString(form == 1 ? "000.000" : "00.000", inv);
            }

            private static double NormalDegrees(double radians)
            {
                // The % operator keeps the dividend's sign, so a negative angle is lifted by 360:
                // -π/2 gives 270.
                double degrees = radians * 180.0 / Math.PI % 360.0;
                return degrees < 0.0 ? degrees + 360.0 : degrees;
            }

            private static string DegreesMinutesSeconds(double radians)
            {
                // Rounding to whole seconds, then wrapping at 1296000 seconds, turns a value a
                // hair below 360° into 0°00'00" rather than 360°00'00"; 45.5° gives 45°30'00".
                long seconds = (long)Math.Round(NormalDegrees(radians) * 3600.0) % (360 * 3600);
                return string.Format(CultureInfo.InvariantCulture, "{0}°{1:00}'{2:00}\"", seconds / 3600, seconds / 60 % 60, seconds % 60);
            }
        }
    }
}
