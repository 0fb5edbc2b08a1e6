namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>The program's maps.</summary>
    public interface IGCMapManager
    {
        IGCMap GetPlanMap();
    }
}
