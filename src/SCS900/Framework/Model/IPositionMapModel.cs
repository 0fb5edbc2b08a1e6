using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A model that reports on, and draws, the receiver's current position.
    /// </summary>
    public interface IPositionMapModel
    {
        ReportType ReportType { get; set; }

        IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI);

        IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI);

        Report GenerateReport(NLLocation gpsLoc);
    }
}
