namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// Where across the section a road surface is staked.
    /// </summary>
    public enum StakeIntervalMode
    {
        /// <summary>At the defined offset.</summary>
        StakeoutInterval,
        /// <summary>At the receiver's offset, following it across the section.</summary>
        StakeoutGPSLoc
    }
}
