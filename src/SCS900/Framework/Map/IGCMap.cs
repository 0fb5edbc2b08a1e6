namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>A map view of the job.</summary>
    public interface IGCMap
    {
        /// <summary>Starts a batch of job changes that the map shows once the batch finishes.</summary>
        IGCMapBatchedUpdateDrawing CreateJobUpdator();
    }
}
