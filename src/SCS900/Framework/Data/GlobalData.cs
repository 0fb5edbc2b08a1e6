namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// What the jobs share: the reference line that stakeout and checks report stations against.
    /// </summary>
    public static class GlobalData
    {
        /// <summary>The reference line, or null.</summary>
        public static IGCAlignment ReferenceAlignment { get; set; }

        public static PolylineType ReferenceLineType { get; set; }

        public static bool HasReferenceAlignment
        {
            get { return ReferenceAlignment != null; }
        }
    }
}
