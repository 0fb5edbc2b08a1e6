namespace Brimeto.Notelib
{
    /// <summary>
    /// A display text shown as it is, such as a point name.
    /// </summary>
    public class NLFixedTextSmartString : NLSmartString
    {
        public NLFixedTextSmartString(string text)
            : base(text)
        {
        }
    }
}
