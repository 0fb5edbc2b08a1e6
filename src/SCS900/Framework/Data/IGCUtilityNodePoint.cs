namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A utility node, such as a manhole: a design point of the utility network.</summary>
    public interface IGCUtilityNodePoint : IGCUtilityObject, IGCPoint
    {
    }
}
