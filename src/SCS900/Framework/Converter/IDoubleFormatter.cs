using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>
    /// Turns a value into display text; the "no value" marker shows as "?".
    /// </summary>
    public interface IDoubleFormatter
    {
        /// <summary>The form of the values where the kind has more than one (a station format).</summary>
        int FormatterUnits { get; set; }

        /// <summary>The value without its unit.</summary>
        NLSmartString ToString(double value);

        /// <summary>The value as shown, or for editing (no units either way).</summary>
        NLSmartString ToString(double value, bool forEdit);

        /// <param name="value">The value.</param>
        /// <param name="forEdit">True for the bare number as typed into an edit field.</param>
        /// <param name="withUnits">True to follow the number by its unit.</param>
        NLSmartString ToString(double value, bool forEdit, bool withUnits);
    }
}
