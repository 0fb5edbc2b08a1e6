// Stand-in for the GPS receiver (a device): its current position is the one the user types with
// "at E N [Z]", reported at the precision of a fixed RTK solution.
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Position
{
    public class GpsReceiver
    {
        private static readonly GpsReceiver instance = new GpsReceiver();

        public static GpsReceiver Instance
        {
            get { return instance; }
        }

        /// <summary>The current measured position, or null before the first.</summary>
        public NLLocation Position { get; private set; }

        /// <summary>The device data of the current position.</summary>
        public GpsDeviceData DeviceData { get; private set; }

        public void SetPosition(NLLocation position)
        {
            Position = position;
            DeviceData = new GpsDeviceData("GPS receiver stand-in", position, 0.01, 0.02);
        }
    }
}
