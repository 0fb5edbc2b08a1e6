using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>A catch point marked by more than one stake: a dual stake or batter rails.</summary>
    public interface IStakeoutMultiStakeCatchpointModel
    {
        /// <summary>The catch point as it was measured.</summary>
        NLLocation MeasuredCatchPointLocation { get; }
    }
}
