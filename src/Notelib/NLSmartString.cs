namespace Brimeto.Notelib
{
    /// <summary>
    /// A display text: fixed text or a resource string already made into text.
    /// </summary>
    public class NLSmartString
    {
        private readonly string text;

        private NLSmartString(string text)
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
        public static NLSmartString FromFixedText(string text)
        {
            return new NLSmartString(text);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
