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
        UnStable,
        /// <summary>A level run from the hinge.</summary>
        HORIZONTAL,
        /// <summary>A section location inward of the hinge, off the slope.</summary>
        OUT,
        /// <summary>Cut or fill as the ground lies: a tie with both.</summary>
        Unknown,
        /// <summary>As a source of a section's slopes (a bit): the design's tie slopes.</summary>
        DESIGN_AND_TIE = 1,
        /// <summary>As a source of a section's slopes (a bit): ties the user made.</summary>
        USER_DEFINED_TIE = 2,
        /// <summary>As a source of a section's slopes (a bit): slopes the user surveyed.</summary>
        USER_DEFINED_SURVEY = 4
    }
}
