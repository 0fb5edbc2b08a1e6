namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>A side slope from a design point or line, staked to its catch point.</summary>
    public interface IStakeoutPointLine : IStakeoutSlope
    {
    }
}
