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
        Short
    }
}
