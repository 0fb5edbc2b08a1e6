/*
 * Abstract base for map models that keeps the report type, set to Raw in the constructor, and
 * leaves plan map objects, cross-section map objects and report generation to each subclass.
 */
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;


namespace Brimeto.SCS900.DataModel
{
    // Summary: base class for mapmodels.
    public abstract class BaseMapModel : BaseModel, IMapModel
    {
        #region IMapModel Members

        // Summary:
        //    Returns the type of the report
        private ReportType pReportType;
        /// <summary>
        /// Plain get/set over pReportType with no checks, so any ReportType value can be assigned
        /// after construction.
        /// </summary>
        public ReportType ReportType
        {
            get { return pReportType; }
            set { pReportType = value; }
        }
        public abstract System.Collections.Generic.IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI);
        public abstract System.Collections.Generic.IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory UI);
        public abstract Report GenerateReport();
        #endregion

        public BaseMapModel()
            : base()
        {
            // Runs on every construction, so a model reports Raw until something sets another
            // type.
            ReportType = ReportType.Raw;
        }
    }

}
