using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A stakeout on a road's cross section at one station.
    /// </summary>
    public interface IStakeoutRoadModel : IStakeoutModel
    {
        /// <summary>The same stakeout on another section of the road, or null when what it stakes is not there.</summary>
        IStakeoutRoadModel CreateNewStakeoutRoadModel(IGCXSection xsection);
    }
}
