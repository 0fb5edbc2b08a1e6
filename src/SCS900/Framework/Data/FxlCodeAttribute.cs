namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The feature library attributes of a staked point's code; the program has no feature
    /// library, so a stakeout carries none.
    /// </summary>
    public class FxlCodeAttribute
    {
    }
}
