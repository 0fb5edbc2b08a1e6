namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>The kinds of design feature a point is measured for.</summary>
    public enum FEATURE_TYPE
    {
        FEATURE_POINT,
        FEATURE_LINE
    }
}
