using System.Collections.Generic;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;


namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Position Map Model
    /// </summary>
    public abstract class BasePositionMapModel : BaseModel, IPositionMapModel
    {
        #region Model Parameters
        /// <summary>
        /// Report type
        /// </summary>
        public ReportType ReportType
        {
            // Derived models read this when building reports, so changing it after construction
            // changes the layout of the next report generated.
            get { return reportType; }
            set { reportType = value; }
        }
        /// <summary>
        /// Report type
        /// </summary>
        private ReportType reportType;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// 
        public BasePositionMapModel()
        {
            // New models start in the Instruct layout until a caller sets another report type.
            ReportType = ReportType.Instruct;
        }
        #endregion

        #region Model Methods

        /// <summary>
        /// Updates the map with new GPS location
        /// </summary>
        /// <param name="gpsLoc">Current GPS location</param>
        /// <param name="UI">UI factory</param>
        /// <returns>map objects</returns>
        public abstract IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI);

        /// <summary>
        /// Updates the map for cross section view with new GPS location
        /// </summary>
        /// <param name="gpsLoc">Current GPS location</param>
        /// <param name="UI">UI factory</param>
        /// <returns>map objects</returns>
        public abstract IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI);


        /// <summary>
        /// Generate the report
        /// </summary>
        /// <param name="gpsLoc">Current GPS location</param>
        /// <returns>Report</returns>
        public abstract Report GenerateReport(NLLocation gpsLoc);


        #endregion
    }
}
