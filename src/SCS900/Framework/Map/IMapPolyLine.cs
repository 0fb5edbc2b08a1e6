using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// A chain of straight lines for the map, such as a contour.
    /// </summary>
    public interface IMapPolyLine : IMapObject
    {
        IList<NLLocation> Points { get; }

        /// <summary>The elevation the whole line stands at (a contour's), or the "no value" marker.</summary>
        double Elevation { get; set; }

        void AddPoint(NLLocation location);
    }
}
