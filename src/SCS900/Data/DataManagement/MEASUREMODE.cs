namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>How the receiver measures: its position north, east and down from the antenna to the pole tip.</summary>
    public enum MEASUREMODE
    {
        NED
    }
}
