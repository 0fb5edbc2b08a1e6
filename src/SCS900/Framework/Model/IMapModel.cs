using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A model that shows itself on the plan and cross-section maps and reports its results.
    /// </summary>
    public interface IMapModel
    {
        ReportType ReportType { get; set; }

        IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI);

        IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory UI);

        Report GenerateReport();
    }
}
