namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The attributes a job point can carry.
    /// </summary>
    public static class PointAttributes
    {
        public static readonly ShapeAttribute Name = new ShapeAttribute("Name", typeof(string));
        public static readonly ShapeAttribute Description = new ShapeAttribute("Description", typeof(string));
        public static readonly ShapeAttribute DataGroup = new ShapeAttribute("DataGroup", typeof(jobDataGroup));
        public static readonly ShapeAttribute RecordType = new ShapeAttribute("RecordType", typeof(JOB_POINT_RECORD_TYPE));
        public static readonly ShapeAttribute DesignPoint = new ShapeAttribute("DesignPoint", typeof(JOB_DESIGN_POINT));
        public static readonly ShapeAttribute CutFill = new ShapeAttribute("CutFill", typeof(JOB_CUTFILL));
        public static readonly ShapeAttribute CutFillTolerances = new ShapeAttribute("CutFillTolerances", typeof(JOB_CUTFILL_TOLERANCE));
        public static readonly ShapeAttribute TopOfStakeElv = new ShapeAttribute("TopOfStakeElv", typeof(JOB_TOPOFSTAKE_ELV));
        public static readonly ShapeAttribute DesignStationOffset = new ShapeAttribute("DesignStationOffset", typeof(JOB_STATIONOFFSET));
        public static readonly ShapeAttribute MeasuredStationOffset = new ShapeAttribute("MeasuredStationOffset", typeof(JOB_STATIONOFFSET));
        public static readonly ShapeAttribute DesignSurfaceInfo = new ShapeAttribute("DesignSurfaceInfo", typeof(JOB_DESIGN_SURFACE_INFO));
    }
}
