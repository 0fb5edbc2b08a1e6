using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A circular arc segment from Point1 to Point2.
    /// </summary>
    public interface IGCArcSegment : IGCSegment
    {
        /// <summary>The centre of the arc.</summary>
        NLLocation RadiusPoint { get; }

        double Radius { get; }

        /// <summary>True when the arc turns left (anticlockwise) from Point1 to Point2.</summary>
        bool Left { get; }
    }
}
