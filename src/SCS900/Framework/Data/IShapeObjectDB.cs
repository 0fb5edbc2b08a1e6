using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The job database as the models use it.
    /// </summary>
    public interface IShapeObjectDB
    {
        /// <summary>A point name that no job point has yet.</summary>
        string GetNextAvailablePointName();

        /// <summary>Adds a new point to the job and returns it.</summary>
        IGCPoint CreateJobPoint(NLLocation location, string name);
    }
}
