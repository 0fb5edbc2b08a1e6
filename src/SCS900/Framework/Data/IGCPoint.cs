using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A point the models work with: a job point, or a location picked without one.
    /// </summary>
    public interface IGCPoint : INLPointLocation, IGCShapeObject
    {
        /// <summary>
        /// The point's name; null or empty for a bare location.
        /// </summary>
        string Name { get; }

        /// <summary>Where the point stands; a design point can be moved.</summary>
        new NLLocation Location { get; set; }

        /// <summary>True when the point is drawn and can be picked.</summary>
        bool IsVisible();
    }
}
