using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A location on an alignment with its station.
    /// </summary>
    public class StationPoint
    {
        /// <summary>No station: an invalid location at the "no value" station.</summary>
        public static readonly StationPoint InvalidStationPoint = new StationPoint(NLLocation.GetInvalidLoc(), NLConstants.NL_MISSING_DOUBLE);

        public StationPoint(NLLocation point, double station)
        {
            Point = point;
            Station = station;
        }

        public NLLocation Point { get; private set; }

        public double Station { get; private set; }
    }
}
