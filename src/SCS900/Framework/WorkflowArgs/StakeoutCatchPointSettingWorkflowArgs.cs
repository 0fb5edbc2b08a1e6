using Brimeto.SCS900.Framework.Converter;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The settings of catch point staking: how the stake is marked, the nail and lateral offsets
    /// of single and dual stakes, and the batter rails' offsets and widths, in metres.
    /// </summary>
    public static class StakeoutCatchPointSettingWorkflowArgs
    {
        /// <summary>How a catch point is staked.</summary>
        public enum StakeType
        {
            /// <summary>At the catch point, no nail.</summary>
            None,
            /// <summary>One stake with a nail at a vertical offset from the slope.</summary>
            VerticalSingle,
            /// <summary>A reference stake beyond the catch point, with a nail at a vertical offset.</summary>
            VerticalDual
        }

        /// <summary>How catch points are staked.</summary>
        public static StakeType StakeMethod { get; set; }

        /// <summary>The nail's height above the slope on a single stake.</summary>
        public static readonly SettingValue StakeCPSingleVOffsetToNail = new SettingValue(0.0);

        /// <summary>The nail's height above the slope on a dual stake.</summary>
        public static readonly SettingValue StakeCPDualVOffsetToNail = new SettingValue(0.0);

        /// <summary>How far beyond the catch point the reference stake of a dual stake stands.</summary>
        public static readonly SettingValue StakeCPDualLateralOffset = new SettingValue(1.0);

        /// <summary>How far beyond a cut's catch point the inner batter rail stands.</summary>
        public static readonly SettingValue StakeCPBatterRailCutInnerOffset = new SettingValue(1.0);

        /// <summary>The distance from the inner to the outer batter rail in a cut.</summary>
        public static readonly SettingValue StakeCPBatterRailCutRailWidth = new SettingValue(1.0);

        /// <summary>How far beyond a fill's catch point the inner batter rail stands.</summary>
        public static readonly SettingValue StakeCPBatterRailFillInnerOffset = new SettingValue(1.0);

        /// <summary>The distance from the inner to the outer batter rail in a fill.</summary>
        public static readonly SettingValue StakeCPBatterRailFillRailWidth = new SettingValue(1.0);

        /// <summary>The length of the traveller sighted over the rails.</summary>
        public static readonly SettingValue StakeCPBatterRailTravelerLen = new SettingValue(1.0);

        /// <summary>How the traveller stands: 0 upright, 1 square to the slope.</summary>
        public static readonly SettingValue StakeCPBatterRailTravelerType = new SettingValue(0);

        /// <summary>The formatter of horizontal distances on the map.</summary>
        public static IDoubleFormatter HFormatter
        {
            get { return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance); }
        }
    }
}
