using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A stakeout: the design location to set out, and the attributes of the point staked.
    /// </summary>
    public interface IStakeoutModel : IPositionMapModel
    {
        bool IsPointStakeable(NLLocation gpsLoc);

        NLLocation GetStakeoutLoc(NLLocation gpsLoc);

        /// <summary>The report of a stored staked point.</summary>
        Report GenerateReport(IGCPoint stkPoint);

        /// <summary>The attributes of the point staked at the last position reported.</summary>
        IEnumerator<ShapeAttribute> GetStakedPtAttributes();

        object GetStakedPtAttribute(ShapeAttribute attribute);
    }
}
