namespace Brimeto.SCS900.UI
{
    /// <summary>How a checked location was measured.</summary>
    public enum CheckMeasurementType
    {
        GNSSRecorded,
        GNSS3715,
        RodAndGunRecorded
    }
}
