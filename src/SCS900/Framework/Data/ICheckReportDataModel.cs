namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The measurements of an inspection that its criteria are checked against.
    /// </summary>
    public interface ICheckReportDataModel
    {
        /// <summary>True when the receiver is too coarse for tolerances to be checked.</summary>
        bool UsingLowAccuracyGNSS { get; }
    }
}
