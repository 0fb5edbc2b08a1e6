using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A catch point stakeout: where a side slope from its hinge meets the ground, as the
    /// dual stake and batter rail models ask it.
    /// </summary>
    public interface IStakeoutCatchPointModel
    {
        /// <summary>The slope being staked.</summary>
        IXSectionSlope WorkingSlope { get; }

        NLLocation HingeLocation { get; }

        /// <summary>The direction in plan that the slope runs out in from its hinge.</summary>
        double HingeAzimuth { get; }

        /// <summary>The point of the slope plumb with the location.</summary>
        NLLocation GetCutFillLoc(NLLocation gpsLoc);

        /// <summary>Sets the staked point's attributes from the catch point the multi-stake model measured.</summary>
        void GenerateStakePtAttributes(IStakeoutMultiStakeCatchpointModel model);

        ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc);

        ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation catchPtLoc, NLLocation measuredLoc);
    }
}
