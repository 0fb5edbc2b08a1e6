using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// The centre line of a road, as the road selection picks it.
    /// </summary>
    public class ProRoadPolyline : SCS900Polyline
    {
        public ProRoadPolyline(ProRoad road)
        {
            Road = road;
        }

        public ProRoad Road { get; private set; }

        public override string Name
        {
            get { return Road.Name; }
        }

        public override PolylineType Type
        {
            get { return PolylineType.Alignment; }
        }
    }
}
