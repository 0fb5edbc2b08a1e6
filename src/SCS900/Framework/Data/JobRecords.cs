using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The design point a point was staked or checked against.</summary>
    public struct JOB_DESIGN_POINT
    {
        public string wzDesignPointName;
        public double dDesignE;
        public double dDesignN;
        public double dDesignElv;
    }

    /// <summary>The cut (positive) or fill (negative) at a staked point, and its horizontal deviation.</summary>
    public struct JOB_CUTFILL
    {
        public double dCutFill;
        public double dHorzDeviation;
    }

    /// <summary>Whether a staked point was within its tolerances, and the tolerances.</summary>
    public struct JOB_CUTFILL_TOLERANCE
    {
        public jobReportTolerance eTolerance;
        public double dHighTolerance;
        public double dLowTolerance;
    }

    /// <summary>The elevation of the top of the stake set at a point.</summary>
    public struct JOB_TOPOFSTAKE_ELV
    {
        public double dTopOfStkElv;
    }

    /// <summary>A station and offset (right positive) along a line.</summary>
    public struct JOB_STATIONOFFSET
    {
        /// <summary>The value of a station or offset that is not known.</summary>
        public const double JOB_STATION_OFFSET_INVALID_VALUE = NLConstants.NL_MISSING_DOUBLE;

        public double dStation;
        public double dOffset;
    }

    /// <summary>The offset from the design surface a point was staked at.</summary>
    public struct JOB_DESIGN_SURFACE_INFO
    {
        public string wzDesignName;
        public double dDesignOffset;
        public jobDesignOffsetType eDesignOffsetType;
    }

    /// <summary>The road feature a point was staked from, and how it was offset.</summary>
    public struct JOB_ROADWAY_FEATURE
    {
        public string wzFeatureName;
        public double dFeatureE;
        public double dFeatureN;
        public double dFeatureElv;
        /// <summary>The horizontal offset from the feature (negative toward the centre line).</summary>
        public double dHorzOffset;
        /// <summary>The guide line's height above the feature.</summary>
        public double dVertOffset;
        /// <summary>The grade the offset follows from the feature.</summary>
        public double dFeatureProjSlope;
        public double dSlopeDistance;
        public bool bIsCenterNode;
        public bool bIsSelectedFeature;
    }

    /// <summary>The reference line (a road's centre line) a point was staked against.</summary>
    public struct JOB_REFERENCE_LINE_INFO
    {
        public string wzLineName;
    }

    /// <summary>Whether a result was within its tolerance.</summary>
    public enum jobReportTolerance
    {
        STAKEOUT_IN,
        STAKEOUT_OUT
    }

    /// <summary>How an offset from a design surface is measured.</summary>
    public enum jobDesignOffsetType
    {
        JOB_OFFSET_TYPE_VERTICAL,
        JOB_OFFSET_TYPE_PERPENDICULAR
    }

    /// <summary>The hinge a side slope was staked from: its location, the direction the slope runs out in, its side and grade.</summary>
    public struct JOB_STAKEOUT_HINGEPT
    {
        public double dHingePtE;
        public double dHingePtN;
        public double dHingePtElv;
        public double dAzimuth;
        public bool bLeft;
        public double dSlope;
    }
}
