using System.Linq;

namespace Brimeto.Notelib
{
    /// <summary>
    /// A display text made of a fixed text and other texts after it, separated by spaces.
    /// </summary>
    public class NLCompoundSmartString : NLSmartString
    {
        public NLCompoundSmartString(string text, params NLSmartString[] parts)
            : base(string.Join(" ", new[] { text }.Concat(parts.Select(part => part == null ? null : part.ToString())).Where(word => !string.IsNullOrEmpty(word))))
        {
        }
    }
}
