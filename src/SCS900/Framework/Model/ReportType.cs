namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// The form a model's report takes.
    /// </summary>
    public enum ReportType
    {
        /// <summary>The compact form: a row or two of values.</summary>
        Raw,

        /// <summary>Labelled values in groups.</summary>
        Short,

        /// <summary>Labelled values with the points used.</summary>
        Detailed,

        /// <summary>Labelled values, the inputs among them.</summary>
        Simple,

        /// <summary>Labelled results, then the points used.</summary>
        Long,

        /// <summary>Labelled values, one a line.</summary>
        Instruct
    }
}
