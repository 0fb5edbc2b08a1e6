namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The utility design: the nodes and pipes to inspect.
    /// </summary>
    public interface IGCVclDocument
    {
        /// <summary>The node or pipe of that name, or null.</summary>
        IGCUtilityObject GetUtilityObject(string name);
    }
}
