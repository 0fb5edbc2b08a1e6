using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Position
{
    /// <summary>
    /// What a measuring device reports with a position.
    /// </summary>
    public interface IDeviceData
    {
        string DeviceName { get; }

        NLLocation Position { get; }

        /// <summary>The horizontal precision (metres, one sigma).</summary>
        double HorizontalPrecision { get; }

        /// <summary>The vertical precision (metres, one sigma).</summary>
        double VerticalPrecision { get; }
    }
}
