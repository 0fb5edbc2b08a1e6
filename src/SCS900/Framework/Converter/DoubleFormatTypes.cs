namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>
    /// The kinds of value a double formatter shows.
    /// </summary>
    public enum DoubleFormatTypes
    {
        Distance,
        Easting,
        Northing,
        Elevation,
        /// <summary>A height difference, as read off a level.</summary>
        PhotoLevel,
        /// <summary>A grade (rise over run), as a percent or a ratio.</summary>
        Slope,
        /// <summary>An azimuth in radians, shown in degrees, minutes and seconds.</summary>
        Bearings,
        /// <summary>An azimuth in radians, shown in decimal degrees.</summary>
        BearingsDegrees
    }
}
