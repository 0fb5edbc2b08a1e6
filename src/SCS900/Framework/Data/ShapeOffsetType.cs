namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// How an offset from a surface or shape is measured.
    /// </summary>
    public enum ShapeOffsetType
    {
        Undefined,
        /// <summary>Square to the shape.</summary>
        HORIZONTAL,
        /// <summary>Straight down.</summary>
        VERTICAL
    }
}
