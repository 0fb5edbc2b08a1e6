namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The group of data a job object belongs to.</summary>
    public enum jobDataGroup
    {
        eProCogoNormal,
        eProCogoFEaturePoint,
        eProCogoBreakline,
        eProCogoVolumeLine,
        eProCogoOuterBoundaryLine,
        eProCogoFEatureLine
    }

    /// <summary>The kind of record a job point was stored by.</summary>
    public enum jobPointRecType
    {
        eLRT_ProstakeLayout
    }

    /// <summary>What a job point was stored as, within its record kind.</summary>
    public enum jobPointSubType
    {
        eSTProParentage,
        eSTProBreaklineOrStringline,
        eSTProVolumeBoundary,
        eSTProOuterBoundary,
        eSTProThroughPoint,
        eSTProFeatureLinePoint
    }

    /// <summary>The precision a job point was measured or computed to.</summary>
    public enum jobPrecisionType
    {
        eLPT_ProstakeLayout_Normal
    }
}
