namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The attributes a job point can carry.
    /// </summary>
    public enum PointAttributes
    {
        Name,
        Description,
        DataGroup,
        RecordType
    }
}
