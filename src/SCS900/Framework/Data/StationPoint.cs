using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A location on an alignment with its station.
    /// </summary>
    public class StationPoint
    {
        public StationPoint(NLLocation point, double station)
        {
            Point = point;
            Station = station;
        }

        public NLLocation Point { get; private set; }

        public double Station { get; private set; }
    }
}
