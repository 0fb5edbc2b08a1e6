using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>
    /// Turns a text into display text; a missing text shows as empty.
    /// </summary>
    public interface IStringFormatter
    {
        NLSmartString ToString(NLSmartString text);
    }
}
