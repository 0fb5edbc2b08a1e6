using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A stakeout to a design plane.
    /// </summary>
    public interface IStakeoutPlaneModel : IStakeoutModel
    {
        /// <summary>The plane's elevation at the position, offset as set.</summary>
        double GetDesignElevation(NLLocation gpsLoc);
    }
}
