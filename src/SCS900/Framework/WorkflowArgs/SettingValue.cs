using System;
using System.Globalization;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// One setting of the program: a number, a whole number, true/false or a text, read as the
    /// type its users need.
    /// </summary>
    public class SettingValue
    {
        private object value;

        private readonly DoubleFormatTypes formatType;

        public SettingValue(object defaultValue)
            : this(defaultValue, DoubleFormatTypes.Distance)
        {
        }

        /// <summary>A setting whose number is shown as the format type shows it.</summary>
        public SettingValue(object defaultValue, DoubleFormatTypes formatType)
        {
            value = defaultValue;
            this.formatType = formatType;
        }

        /// <summary>The formatter of the setting's number.</summary>
        public IDoubleFormatter Formatter
        {
            get { return Formatters.Instance.GetDoubleFormatter(formatType); }
        }

        public double DoubleValue
        {
            get { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }

        public int IntValue
        {
            get { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
        }

        public bool BoolValue
        {
            get { return Convert.ToBoolean(value, CultureInfo.InvariantCulture); }
        }

        public string StringValue
        {
            get { return Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>The value as shown, a number with its unit.</summary>
        public NLSmartString ValueWithUnit
        {
            get { return value is double ? Formatter.ToString(DoubleValue, false, true) : NLSmartString.FromFixedText(StringValue); }
        }

        /// <summary>Sets the value from its text, of the same type as the default (a switch also takes 1 or 0).</summary>
        /// <exception cref="FormatException">The text is not of that type.</exception>
        public void Set(string text)
        {
            value = value is bool && (text == "1" || text == "0") ? text == "1"
                : Convert.ChangeType(text, value.GetType(), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return StringValue;
        }
    }
}
