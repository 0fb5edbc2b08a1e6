using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework
{
    /// <summary>
    /// Constants the whole program shares.
    /// </summary>
    public static class GCGlobalConstants
    {
        /// <summary>The "no value" marker.</summary>
        public const double NullDouble = NLConstants.NL_MISSING_DOUBLE;
    }
}
