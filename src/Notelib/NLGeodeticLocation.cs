namespace Brimeto.Notelib
{
    /// <summary>
    /// A position as latitude and longitude (radians) and height above the ellipsoid (metres).
    /// </summary>
    public class NLGeodeticLocation
    {
        public NLGeodeticLocation(double latitude, double longitude, double height)
        {
            Latitude = latitude;
            Longitude = longitude;
            Height = height;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public double Height { get; private set; }
    }
}
