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
        eProCogoFEatureLine,
        jobDataInspectionPointGroup,
        jobDataDesignInspectionPointGroup,
        jobDataGeneralInspectionPointGroup,
        JOB_DATA_GRP_1
    }

    /// <summary>The kind of record a job point was stored by.</summary>
    public enum jobPointRecType
    {
        eLRT_ProstakeLayout,
        jobCheckedRec,
        vclArcInspectionPointRecType,
        JOB_REC_TYPE_SLIGHT_RIGHT_OF_GRADE
    }

    /// <summary>What a job point was stored as, within its record kind.</summary>
    public enum jobPointSubType
    {
        eSTProParentage,
        eSTProBreaklineOrStringline,
        eSTProVolumeBoundary,
        eSTProOuterBoundary,
        eSTProThroughPoint,
        eSTProFeatureLinePoint,
        JOB_CHECK_POINT,
        JOB_CHECK_LINE
    }

    /// <summary>The precision a job point was measured or computed to.</summary>
    public enum jobPrecisionType
    {
        eLPT_ProstakeLayout_Normal,
        /// <summary>A design point placed from the design, not measured.</summary>
        vclprecOrded,
        /// <summary>Measured with a receiver to 5 cm or better.</summary>
        jobPrecisionFixed,
        /// <summary>Measured with a coarser receiver.</summary>
        jobPrecisionFloat
    }
}
