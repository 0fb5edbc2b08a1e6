/*
 * Holds one reading from a GPS receiver: its name, position and horizontal and vertical
 * precisions, all fixed when the reading is made.
 */
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Position
{
    /// <summary>
    /// A GPS receiver's position with its precisions.
    /// </summary>
    public class GpsDeviceData : IDeviceData
    {
        /// <summary>
        /// Stores each value exactly as given.
        /// </summary>
        public GpsDeviceData(string deviceName, NLLocation position, double horizontalPrecision, double verticalPrecision)
        {
            DeviceName = deviceName;
            Position = position;
            HorizontalPrecision = horizontalPrecision;
            VerticalPrecision = verticalPrecision;
        }

        public string DeviceName { get; private set; }

        public NLLocation Position { get; private set; }

        public double HorizontalPrecision { get; private set; }

        public double VerticalPrecision { get; private set; }
    }
}
