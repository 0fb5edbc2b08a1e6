using System;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>What a design value is.</summary>
    public enum DesignValueTypes
    {
        Elevation,
        NorthingEasting,
        Slope,
        North,
        Distance,
        Diameter,
        Length,
        Width,
        Color,
        LocationDescription
    }

    /// <summary>What a design value is checked by, or measured with.</summary>
    public enum DesignValueSubTypes
    {
        None,
        GNSSHighAccuracy,
        GNSSLowAccuracy,
        RodAndGun,
        RIM_StructureType,
        PIPE_SlopeTolerance,
        PIPE_MinimumSlope,
        PLOC_MinOrientationDiff,
        PLOC_OrientationTolerance,
        DIST_ToEntrance,
        STRUCT_Diameter,
        STRUCT_Length,
        STRUCT_Width,
        ELEVHD_NotSupported
    }

    /// <summary>Whether a checked value is within its tolerance.</summary>
    public enum CheckToleranceStates
    {
        InTolerance,
        OutOfTolerance
    }

    /// <summary>Which coordinates of a measured location changed.</summary>
    [Flags]
    public enum MeasureChangeFlags
    {
        X = 1,
        Y = 2,
        Z = 4
    }

    /// <summary>How an inspection point was measured.</summary>
    public enum jobInspectionMeasureType
    {
        jobInspectionMeasureGNSS
    }

    /// <summary>The kinds of report a job keeps.</summary>
    public enum jobReportType : uint
    {
        REPTYPE_JOBPT = 1u << 15
    }
}
