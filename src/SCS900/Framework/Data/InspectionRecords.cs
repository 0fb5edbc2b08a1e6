using System;
using Brimeto.SCS900.FeatureSet;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The result of an inspection stored at its point.</summary>
    public struct JOB_INSPECTION_RESULT_GROUP
    {
        public Guid gSyncId;
        public jobInspectionResultType eInspectionResult;
        public string wzNote;
        public string wzPhotos;
    }

    /// <summary>An issue raised by an inspection.</summary>
    public struct JOB_INSPECTION_RESULT_ISSUE
    {
        public Guid gIssueId;
        public SYSTEMTIME issueDateTime;
        public bool bSentToServer;
    }

    /// <summary>The result of one criterion of an inspection.</summary>
    public struct JOB_INSPECTION_RESULT
    {
        public uint iCollectionId;
        public uint iCriterionId;
        public jobInspectionResultType eInspectionResult;
    }

    /// <summary>The utility design object a point belongs to.</summary>
    public struct JOB_VCL_OBJ_REF
    {
        public Guid gProject;
        public Guid gObject;
    }

    /// <summary>The names of the utility design object a point belongs to.</summary>
    public struct JOB_VCL_OBJ_PROPS
    {
        public string wzNetworkName;
        public string wzStructureName;
        public string wzStructureType;
        public string wzAdditionalData;
        public string wzRunName;
    }

    /// <summary>Who measured a point.</summary>
    public struct JOB_OPERATOR_INFO
    {
        public jobOperatorLevels eLevel;
        public string wzName;
    }

    /// <summary>The identity of an inspection.</summary>
    public struct JOB_INSPECTION_ID
    {
        public Guid gInspectionID;
    }

    /// <summary>The inspection result a design point is linked to.</summary>
    public struct JOB_LINKED_RESULT_ID
    {
        public Guid gInspectionID;
    }

    /// <summary>The design point an inspection point was measured for, and how.</summary>
    public struct JOB_INSPECTION_INFO
    {
        public Guid gInspectionDesignPointID;
        public jobInspectionMeasureType eInspectionMeasurementType;
    }

    /// <summary>The receiver's raw position of a measured point.</summary>
    public struct JOB_RAW_DATA
    {
        public double dE;
        public double dN;
        public double dElv;
        public double dPoleHeight;
        public double dHorzPrecision;
        public double dVertPrecision;
        public double dLatitude;
        public double dLongitude;
        public double dHeight;
    }

    /// <summary>The receiver a point was measured with.</summary>
    public struct JOB_DEVICE_INFO
    {
        public string wzDeviceName;
    }

    /// <summary>The design feature a point was measured for.</summary>
    public struct JOB_DESIGN_INFO
    {
        public FEATURE_TYPE eFeatureType;
    }

    /// <summary>A date and time in its parts.</summary>
    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;

        public SYSTEMTIME(DateTime time)
        {
            wYear = (ushort)time.Year;
            wMonth = (ushort)time.Month;
            wDay = (ushort)time.Day;
            wHour = (ushort)time.Hour;
            wMinute = (ushort)time.Minute;
            wSecond = (ushort)time.Second;
        }
    }

    /// <summary>Whether an inspection passed.</summary>
    public enum jobInspectionResultType
    {
        INSPECTION_NO_DATA,
        jobInspectionResultTypePass,
        jobInspectionResultTypeFail
    }

    /// <summary>The skill of the operator who measured.</summary>
    public enum jobOperatorLevels
    {
        jobOperatorExpert
    }
}
