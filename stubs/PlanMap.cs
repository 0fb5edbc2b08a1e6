// Stand-in for the map renderer's plan map: batches of job changes finish at once, as the
// command program redraws nothing; it counts the batches.
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.Map
{
    public class PlanMap : IGCMapManager, IGCMap, IGCMapBatchedUpdateDrawing
    {
        /// <summary>The batches of job changes finished.</summary>
        public int Updates { get; private set; }

        public IGCMap GetPlanMap()
        {
            return this;
        }

        public IGCMapBatchedUpdateDrawing CreateJobUpdator()
        {
            return this;
        }

        public void StartUpdateDrawing(object changed)
        {
        }

        public void FinishUpdateDrawing()
        {
            Updates++;
        }

        public void Dispose()
        {
        }
    }
}
