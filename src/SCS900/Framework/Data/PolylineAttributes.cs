namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The attributes a job line can carry.
    /// </summary>
    public enum PolylineAttributes
    {
        Description,
        DataGroup,
        StartStation,
        FirstPointName,
        CreatedTime
    }
}
