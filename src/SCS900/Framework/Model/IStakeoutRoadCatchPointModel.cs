using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A road catch point stakeout: one of the tie slopes of the road's section at the station,
    /// chosen by the user, staked where it meets the ground.
    /// </summary>
    public interface IStakeoutRoadCatchPointModel : IStakeoutRoadModel, IStakeoutCatchPointModel
    {
        /// <summary>The slopes to choose from, in the order the list shows them.</summary>
        IEnumerable<IXSectionSlope> GetSlopes();

        /// <summary>Chooses the slope at the index of the list (from 0).</summary>
        void SelectObjectFromList(int nSelectedIndex);

        /// <summary>The grades of the working slope: its cut and fill, as shown.</summary>
        void GetSlopeText(out NLSmartString cutValue, out NLSmartString fillValue);

        /// <summary>Makes the section's outer segments the ties to choose from (true), or the design's ties again.</summary>
        void CreateUserDefinedTieSlopes(bool bCreate);

        /// <summary>The working slope's grade where the position meets it, negative outside it; the "no value" marker when it never does.</summary>
        double SlopeUsed(NLLocation gpsLoc);

        /// <summary>The plan map objects, with the catch point of the position when bShowCatch.</summary>
        IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, bool bShowCatch);
    }
}
