namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>How the lines of a keyed-in HAL are entered: by points of intersection, or segment by segment.</summary>
    public enum HalSegmentEntryMethods
    {
        PI,
        Segments
    }

    /// <summary>The way an arc turns.</summary>
    public enum CurveDirection
    {
        Left,
        Right
    }
}
