/*
 * Point inspection model that only passes its three documents to InspectBaseDataModel.
 */
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    public class InspectPointDataModel : InspectBaseDataModel
    {
        public InspectPointDataModel(IGCVclDocument vclDoc, IGCJobDocument jobDoc, IGCUtilityRunPolyline activeRun)
            : base(vclDoc, jobDoc, activeRun)
        {

        }
    }
}
