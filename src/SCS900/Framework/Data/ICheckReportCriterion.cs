using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// One criterion of an inspection as the report shows it: the question, the design value and
    /// tolerance, the measured value and whether it is within tolerance.
    /// </summary>
    public interface ICheckReportCriterion
    {
        ICheckReportDataModel DataModel { get; }

        NLSmartString DisplayQuestion { get; }

        NLSmartString DisplayDesignValue { get; }

        NLSmartString DisplayDesignValueLabel { get; }

        bool DisplayDesignToleranceOnly { get; }

        NLSmartString DisplayTolerance { get; }

        NLSmartString DisplayMeasuredValue { get; }

        NLSmartString DisplayMeasuredValueLabel { get; }

        /// <summary>Whether the measured value is within tolerance; null when it cannot be told.</summary>
        CheckToleranceStates? ToleranceState { get; }
    }
}
