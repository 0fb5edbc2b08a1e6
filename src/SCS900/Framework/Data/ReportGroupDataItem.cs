using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A report group that carries a value for the program besides its text, such as whether a
    /// position is in tolerance.
    /// </summary>
    public class ReportGroupDataItem<T> : ReportGroupItem
    {
        public ReportGroupDataItem(uint displayOption, NLSmartString title, NLSmartString value, T data)
            : base(displayOption, title, value)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }
}
