namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// How the horizontal offset of a road stakeout is set.
    /// </summary>
    public enum StakeHorizontalOffset
    {
        /// <summary>A fixed distance, away from the centre line.</summary>
        Fixed,
        /// <summary>Wherever the receiver is, across the section.</summary>
        Random
    }
}
