/*
 * Holds the shared keys for the attributes a job point carries, each pairing a name with the type
 * of the value stored under it. These keys index an IShapeAttributeMap and a job object's
 * attribute indexer, so code reading or setting an attribute must cast to the type given here. The
 * fields are static and read-only, so every caller gets the same key instances.
 */
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The attributes a job point can carry.
    /// </summary>
    public static class PointAttributes
    {
        /// <summary>
        /// LoggingDataItem reads this key to name a job object in the log; a LocationPoint returns
        /// null for it, as it does for every key.
        /// </summary>
        public static readonly ShapeAttribute Name = new ShapeAttribute("Name", typeof(string));
        public static readonly ShapeAttribute Description = new ShapeAttribute("Description", typeof(string));
        public static readonly ShapeAttribute DataGroup = new ShapeAttribute("DataGroup", typeof(jobDataGroup));
        /// <summary>
        /// The value is a JOB_POINT_RECORD_TYPE, whose ToString and Parse give and read its
        /// RECORD/SUBTYPE/PRECISION text form.
        /// </summary>
        public static readonly ShapeAttribute RecordType = new ShapeAttribute("RecordType", typeof(JOB_POINT_RECORD_TYPE));
        public static readonly ShapeAttribute DesignPoint = new ShapeAttribute("DesignPoint", typeof(JOB_DESIGN_POINT));
        public static readonly ShapeAttribute CutFill = new ShapeAttribute("CutFill", typeof(JOB_CUTFILL));
        public static readonly ShapeAttribute CutFillTolerances = new ShapeAttribute("CutFillTolerances", typeof(JOB_CUTFILL_TOLERANCE));
        public static readonly ShapeAttribute TopOfStakeElv = new ShapeAttribute("TopOfStakeElv", typeof(JOB_TOPOFSTAKE_ELV));
        /// <summary>
        /// Design and measured station-offset values share one struct type; a part that is not
        /// known holds JOB_STATION_OFFSET_INVALID_VALUE.
        /// </summary>
        public static readonly ShapeAttribute DesignStationOffset = new ShapeAttribute("DesignStationOffset", typeof(JOB_STATIONOFFSET));
        public static readonly ShapeAttribute MeasuredStationOffset = new ShapeAttribute("MeasuredStationOffset", typeof(JOB_STATIONOFFSET));
        public static readonly ShapeAttribute DesignSurfaceInfo = new ShapeAttribute("DesignSurfaceInfo", typeof(JOB_DESIGN_SURFACE_INFO));
        public static readonly ShapeAttribute InspectionResultGroup = new ShapeAttribute("InspectionResultGroup", typeof(JOB_INSPECTION_RESULT_GROUP));
        public static readonly ShapeAttribute InspectionResultIssue = new ShapeAttribute("InspectionResultIssue", typeof(JOB_INSPECTION_RESULT_ISSUE));
        /// <summary>
        /// Unlike the other keys, this one holds an array, with one JOB_INSPECTION_RESULT for each
        /// criterion.
        /// </summary>
        public static readonly ShapeAttribute InspectionCritieraResults = new ShapeAttribute("InspectionCritieraResults", typeof(JOB_INSPECTION_RESULT[]));
        public static readonly ShapeAttribute VclDesignRef = new ShapeAttribute("VclDesignRef", typeof(JOB_VCL_OBJ_REF));
        public static readonly ShapeAttribute VclDesignProps = new ShapeAttribute("VclDesignProps", typeof(JOB_VCL_OBJ_PROPS));
        public static readonly ShapeAttribute OperatorInfo = new ShapeAttribute("OperatorInfo", typeof(JOB_OPERATOR_INFO));
        public static readonly ShapeAttribute InspectionID = new ShapeAttribute("InspectionID", typeof(JOB_INSPECTION_ID));
        public static readonly ShapeAttribute LinkedResultID = new ShapeAttribute("LinkedResultID", typeof(JOB_LINKED_RESULT_ID));
        public static readonly ShapeAttribute InspectionInfo = new ShapeAttribute("InspectionInfo", typeof(JOB_INSPECTION_INFO));
        public static readonly ShapeAttribute RawData = new ShapeAttribute("RawData", typeof(JOB_RAW_DATA));
        public static readonly ShapeAttribute DeviceInfo = new ShapeAttribute("DeviceInfo", typeof(JOB_DEVICE_INFO));
        public static readonly ShapeAttribute DesignInfo = new ShapeAttribute("DesignInfo", typeof(JOB_DESIGN_INFO));
        /// <summary>
        /// This key holds a JOB_STAKEOUT_HINGEPT record, not the HingePoint value that side slopes
        /// carry.
        /// </summary>
        public static readonly ShapeAttribute HingePoint = new ShapeAttribute("HingePoint", typeof(JOB_STAKEOUT_HINGEPT));
        public static readonly ShapeAttribute RoadFeature = new ShapeAttribute("RoadFeature", typeof(JOB_ROADWAY_FEATURE));
        public static readonly ShapeAttribute ReferenceLineInfo = new ShapeAttribute("ReferenceLineInfo", typeof(JOB_REFERENCE_LINE_INFO));
        /// <summary>
        /// WorkOrder, like Name and Description, holds a plain string.
        /// </summary>
        public static readonly ShapeAttribute WorkOrder = new ShapeAttribute("WorkOrder", typeof(string));
    }
}
