using System;
using System.Globalization;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// One setting of the program: a number, a whole number, true/false or a text, read as the
    /// type its users need.
    /// </summary>
    public class SettingValue
    {
        private object value;

        public SettingValue(object defaultValue)
        {
            value = defaultValue;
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

        /// <summary>Sets the value from its text, of the same type as the default.</summary>
        /// <exception cref="FormatException">The text is not of that type.</exception>
        public void Set(string text)
        {
            value = Convert.ChangeType(text, value.GetType(), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return StringValue;
        }
    }
}
