/*
 * Holds the vcl document, job document and active utility run polyline given at construction as
 * shared state for inspection models.
 */
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    public class InspectBaseDataModel
    {
        private readonly IGCVclDocument vcl;
        private readonly IGCJobDocument job;
        private readonly IGCUtilityRunPolyline run;

        public InspectBaseDataModel(IGCVclDocument vclDoc, IGCJobDocument jobDoc, IGCUtilityRunPolyline activeRun)
            : base()
        {
            vcl = vclDoc;
            job = jobDoc;
            run = activeRun;
        }
    }
}
