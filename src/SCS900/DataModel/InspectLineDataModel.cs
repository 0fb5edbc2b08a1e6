/*
 * Line inspection model that adds nothing of its own and passes the VCL document, job document and
 * active run straight to the base inspection model.
 */
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Inspect line model
    /// </summary>
    public class InspectLineDataModel : InspectBaseDataModel
    {
        #region Constructor

        public InspectLineDataModel(IGCVclDocument vclDoc,
                                    IGCJobDocument jobDoc,
                                    IGCUtilityRunPolyline activeRun)
            : base(vclDoc, jobDoc, activeRun)
        {

        }

        #endregion
    }
}
