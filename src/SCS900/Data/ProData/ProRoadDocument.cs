namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// The road document of the job: the surface jobs read only the road's surface context from
    /// it. (The roads join the job with the road data; until then no road document is open.)
    /// </summary>
    public class ProRoadDocument
    {
        /// <summary>The context of the road's surface model in the surface library.</summary>
        public int ContextId { get; private set; }
    }
}
