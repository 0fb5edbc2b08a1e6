namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The design plane of plane stakeout.
    /// </summary>
    public static class StakeoutPlaneSettingsArgs
    {
        /// <summary>A CurrentPlaneType member.</summary>
        public static readonly SettingValue PlaneType = new SettingValue(0);

        /// <summary>The elevation of a level plane.</summary>
        public static readonly SettingValue PlaneElevation = new SettingValue(0.0);

        /// <summary>The job point a sloping plane's fold line runs through.</summary>
        public static readonly SettingValue OriginalPoint = new SettingValue(string.Empty);

        /// <summary>The direction (radians anticlockwise from +x) the fold line runs and rises along; north to start with.</summary>
        public static readonly SettingValue SlopeDirection = new SettingValue(System.Math.PI / 2.0);

        /// <summary>The grade along the fold line, rise over run.</summary>
        public static readonly SettingValue SlopeGrade = new SettingValue(0.0);

        /// <summary>The grade left of the fold line, rise over run away from it.</summary>
        public static readonly SettingValue CrossSlopeLeft = new SettingValue(0.0);

        /// <summary>The grade right of the fold line, rise over run away from it.</summary>
        public static readonly SettingValue CrossSlopeRight = new SettingValue(0.0);

        /// <summary>The job points a three-point plane runs through.</summary>
        public static readonly SettingValue PlaneFirstPoint = new SettingValue(string.Empty);
        public static readonly SettingValue PlaneSecondPoint = new SettingValue(string.Empty);
        public static readonly SettingValue PlaneThirdPoint = new SettingValue(string.Empty);

        /// <summary>How the offset from the plane is measured: a SurfaceOffsetType member.</summary>
        public static readonly SettingValue PlaneOffsetType = new SettingValue(0);

        /// <summary>The offset of the staked surface from the plane, up positive.</summary>
        public static readonly SettingValue PlaneOffsetValue = new SettingValue(0.0);
    }

    /// <summary>The kinds of design plane.</summary>
    public enum CurrentPlaneType
    {
        Level,
        Sloping,
        ThreePoint
    }
}
