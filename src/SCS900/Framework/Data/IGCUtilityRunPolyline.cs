namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A run of pipes inspected one after the other.</summary>
    public interface IGCUtilityRunPolyline : IGCUtilityObject, IGCPolyline
    {
    }
}
