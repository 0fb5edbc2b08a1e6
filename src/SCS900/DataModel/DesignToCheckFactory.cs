using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Makes the report criterion that checks an inspection's measurements against a design
    /// criterion.
    /// </summary>
    public static class DesignToCheckFactory
    {
        public static ICheckReportCriterion CreateCheckReportCriterionForDesignCriterion(CheckReportDataModel dataModel, IGCInspectionDesignCriterion designCriterion)
        {
            return GCCheckReportCriterion.Create(dataModel, designCriterion);
        }
    }
}
