namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The kind of a point of an alignment.
    /// </summary>
    public enum AlignmentPointType
    {
        Regular
    }
}
