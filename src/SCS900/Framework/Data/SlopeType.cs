namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The kind of a section's side slope.
    /// </summary>
    public enum SlopeType
    {
        /// <summary>The slope cut up from the hinge to the ground.</summary>
        CutSlope,
        /// <summary>The slope filled down from the hinge to the ground.</summary>
        FillSlope,
        /// <summary>No slope: the side has none.</summary>
        None,
        /// <summary>A slope the ground cannot be caught on.</summary>
        UnStable
    }
}
