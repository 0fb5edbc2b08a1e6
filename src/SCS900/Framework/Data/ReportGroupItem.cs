using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A group of report items, with an optional title row and value; a group can stand as an
    /// item of another, its title the item's label.
    /// </summary>
    public class ReportGroupItem : ReportItem
    {
        private readonly List<ReportItem> items = new List<ReportItem>();

        public ReportGroupItem()
            : this(0, null, null)
        {
        }

        /// <summary>A group with a title row.</summary>
        public ReportGroupItem(uint displayOption, NLSmartString title)
            : this(displayOption, title, null)
        {
        }

        /// <param name="displayOption">Display flags of the group.</param>
        /// <param name="title">The group's title row, or null.</param>
        /// <param name="value">A value shown beside the title, or null.</param>
        public ReportGroupItem(uint displayOption, NLSmartString title, NLSmartString value)
            : base(title, value)
        {
            DisplayOption = displayOption;
        }

        public uint DisplayOption { get; private set; }

        public NLSmartString Title
        {
            get { return Label; }
        }

        public IList<ReportItem> Items
        {
            get { return items; }
        }

        public void AddItem(ReportItem item)
        {
            items.Add(item);
        }

        public void AddItem(NLSmartString label, NLSmartString value)
        {
            items.Add(new ReportItem(label, value));
        }
    }
}
