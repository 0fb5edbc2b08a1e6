namespace Brimeto.Notelib
{
    /// <summary>
    /// A bare coordinate triple: x easting, y northing, z elevation.
    /// </summary>
    public struct VCOORD
    {
        public double x;
        public double y;
        public double z;
    }
}
