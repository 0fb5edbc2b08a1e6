using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The values marked on a stake: cut (positive) or fill to the design from the ground, and
    /// from the top of the stake when it is known.
    /// </summary>
    public static class StakeReportCalculation
    {
        /// <param name="cutFillToSubGrade">The cut or fill from the measured ground to the design.</param>
        /// <param name="cutFillToStake">The cut or fill marked on the stake: from its top when known, else from the ground.</param>
        /// <param name="isCut">True when the marked value is a cut.</param>
        /// <param name="stakeMarkValue">The elevation the marked value is measured from.</param>
        public static void ComputeStakeMarkingValues(double measuredElevation, double designElevation, double topOfStakeElevation,
            ref double cutFillToSubGrade, ref double cutFillToStake, ref bool isCut, ref double stakeMarkValue)
        {
            cutFillToSubGrade = NLMath.ComputeCutFill(designElevation, measuredElevation);
            stakeMarkValue = NLConstants.IsMissingValue(topOfStakeElevation) ? measuredElevation : topOfStakeElevation;
            cutFillToStake = NLMath.ComputeCutFill(designElevation, stakeMarkValue);
            isCut = NLMath.IsCut(cutFillToStake);
        }

        /// <summary>
        /// True when the cut or fill marked on the stake (as ComputeStakeMarkingValues gives it) can be
        /// marked: it is known, and with a known top of stake the design lies no higher than the top.
        /// </summary>
        public static bool IsStakeMarkOffsetValid(double cutFillToStake, bool hasTopOfStake)
        {
            return !NLConstants.IsMissingValue(cutFillToStake) && (!hasTopOfStake || cutFillToStake >= 0.0);
        }
    }
}
