namespace Brimeto.Notelib
{
    /// <summary>
    /// A display text: fixed text or a resource string already made into text.
    /// </summary>
    public class NLSmartString
    {
        private readonly string text;

        protected NLSmartString(string text)
        {
            this.text = text ?? string.Empty;
        }

        /// <summary>
        /// The empty text.
        /// </summary>
        public static readonly NLSmartString Empty = new NLSmartString(string.Empty);

        /// <summary>
        /// A text shown as it is, such as a point name.
        /// </summary>
        public static NLFixedTextSmartString FromFixedText(string text)
        {
            return new NLFixedTextSmartString(text);
        }

        /// <summary>A fixed text followed by other texts, separated by spaces.</summary>
        public static NLCompoundSmartString FromFixedText(string text, params NLSmartString[] parts)
        {
            return new NLCompoundSmartString(text, parts);
        }

        /// <summary>A value's text, such as a number.</summary>
        public static NLSmartString From(object value)
        {
            return FromFixedText(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        public static bool IsNullOrEmpty(NLSmartString text)
        {
            return text == null || text.IsEmpty();
        }

        /// <summary>The text in US English, as the job database keeps texts; the program's texts are English.</summary>
        public string ToUSEnglish()
        {
            return text;
        }

        public bool IsEmpty()
        {
            return text.Length == 0;
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>True for a smart string of the same text.</summary>
        public override bool Equals(object obj)
        {
            NLSmartString other = obj as NLSmartString;
            return other != null && other.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
