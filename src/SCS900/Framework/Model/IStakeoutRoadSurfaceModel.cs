using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A road stakeout of the design surface of the cross section, at an offset or at the receiver's.
    /// </summary>
    public interface IStakeoutRoadSurfaceModel : IStakeoutRoadModel
    {
        NLLocation GetStakeoutLoc(NLLocation gpsLoc, StakeIntervalMode eMode);

        IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, StakeIntervalMode eMode);

        IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI, StakeIntervalMode eMode);

        Report GenerateReport(NLLocation measuredLoc, StakeIntervalMode eMode);

        /// <summary>The same surface stakeout (offset and elevation) on another section, or null without one.</summary>
        IStakeoutRoadModel CreateNewStakeoutSurfaceRoadModel(IGCXSection xsection);
    }
}
