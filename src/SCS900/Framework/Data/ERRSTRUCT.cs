using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// An error code of the surface library with its message.
    /// </summary>
    public struct ERRSTRUCT
    {
        public uint eError;
        public NLSmartString strError;
    }
}
