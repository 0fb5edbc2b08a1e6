namespace Brimeto.Notelib.Units
{
    /// <summary>
    /// The units angles are entered in.
    /// </summary>
    public enum AngleUnits
    {
        Degrees,
        Radians
    }
}
