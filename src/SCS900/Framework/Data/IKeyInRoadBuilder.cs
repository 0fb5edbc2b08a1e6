using System.Collections.Generic;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A keyed-in road as lines: its centre line and its profile, each with its tangent points.
    /// </summary>
    public interface IKeyInRoadBuilder
    {
        /// <summary>The centre line, stationed from 0 at the POB; false when the road has none.</summary>
        bool ConvertHalToPolyline(ref SCS900Polyline polyline, ref Dictionary<StationPoint, AlignmentPointType> tangentPoints);

        /// <summary>The profile (x the station, y the elevation) and its grade breaks; false when the road has none.</summary>
        bool ConvertValToPolyline(ref SCS900Polyline polyline, ref Dictionary<StationPoint, AlignmentPointType> tangentPoints);
    }
}
