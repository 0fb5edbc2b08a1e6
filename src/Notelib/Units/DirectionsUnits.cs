namespace Brimeto.Notelib.Units
{
    /// <summary>
    /// How directions are shown: as bearings, as 360° azimuths in decimal degrees, or as
    /// azimuths in mils.
    /// </summary>
    public enum DirectionsUnits
    {
        bearing,
        BASE360_AZIMUTH,
        MilsAz
    }
}
