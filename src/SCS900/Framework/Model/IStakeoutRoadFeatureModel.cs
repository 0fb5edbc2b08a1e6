using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A road stakeout of a feature of the cross section.
    /// </summary>
    public interface IStakeoutRoadFeatureModel : IStakeoutRoadModel
    {
        StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod StakeRoadFeatureMethod { get; }

        /// <summary>The feature staked, or null.</summary>
        IGCPoint FeaturePoint { get; }
    }
}
