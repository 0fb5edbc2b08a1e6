namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The side of the centre line a section's slope runs out to.
    /// </summary>
    public enum SlopeDirectionType
    {
        Left,
        Right
    }
}
