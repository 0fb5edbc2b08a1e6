/*
 * Pairs a geodetic location with GPS device data, both set by the constructor and not changeable
 * from outside the class.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.DataModel
{
	public class CustomRawGpsData
	{
		public NLGeodeticLocation GeodeticLocation { get; private set; }
		public GpsDeviceData DeviceData { get; private set; }
		public CustomRawGpsData(NLGeodeticLocation geodeticLoc, GpsDeviceData deviceData)
		{
			GeodeticLocation = geodeticLoc;
			DeviceData = deviceData;
		}
	}
}
