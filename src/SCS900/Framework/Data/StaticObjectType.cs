namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The kinds of job object a query asks for, as a mask. A mask with a bit besides the kinds
    /// named here takes every line.
    /// </summary>
    public static class StaticObjectType
    {
        /// <summary>The outer boundary lines.</summary>
        public const uint Alignment = 1u << 2;

        /// <summary>The breaklines.</summary>
        public const uint SurfaceBreaklines = 1u << 4;

        /// <summary>The lines a surface interpolates along: the breaklines.</summary>
        public const uint SurfaceInterpolationLines = 1u << 5;

        public const uint Anything = uint.MaxValue;
    }
}
