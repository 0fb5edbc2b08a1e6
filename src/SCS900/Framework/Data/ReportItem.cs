using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// One labelled value of a report.
    /// </summary>
    public class ReportItem
    {
        public ReportItem(NLSmartString label, NLSmartString value)
        {
            Label = label;
            Value = value;
        }

        public NLSmartString Label { get; private set; }

        public NLSmartString Value { get; private set; }
    }
}
