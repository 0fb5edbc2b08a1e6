namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The open job.
    /// </summary>
    public interface IGCJobDocument
    {
        /// <summary>The job file.</summary>
        string FileName { get; }
    }
}
