namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>A pipe of the utility network, from one node to another.</summary>
    public interface IGCUtilityLinePolyline : IGCUtilityObject, IGCPolyline
    {
        /// <summary>The design slope, rise over run from the start.</summary>
        double Slope { get; }

        double? SlopeTolerance { get; }

        double? MinimumSlope { get; }
    }
}
