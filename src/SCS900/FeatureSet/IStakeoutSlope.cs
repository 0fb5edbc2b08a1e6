using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// A side slope to stake: its slope and hinge, and the section through the hinge square to
    /// the design (x the offset from the hinge, left negative; y the elevation).
    /// </summary>
    public interface IStakeoutSlope
    {
        /// <summary>The slope from the hinge.</summary>
        IXSectionSlope Slope { get; }

        NLLocation HingeLocation { get; }

        /// <summary>The direction in plan that the slope runs out in from the hinge, across the design.</summary>
        double HingeAzimuth { get; }

        /// <summary>The point of the design the hinge is measured from.</summary>
        NLLocation DesignStationLocation { get; }

        /// <summary>The plan location in the section.</summary>
        NLLocation PlanLocToXS(NLLocation planLoc);

        /// <summary>
        /// Where the slope meets the line through the location at the angle in the section (0
        /// level, π/2 plumb); an invalid location when they never meet.
        /// </summary>
        NLLocation CalcCatchPoint(NLLocation gpsLoc, double angle);
    }
}
