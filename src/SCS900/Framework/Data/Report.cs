using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A model's report: a title and groups of labelled values.
    /// </summary>
    public class Report
    {
        private readonly List<ReportGroupItem> groups = new List<ReportGroupItem>();
        private readonly List<GetReportBitmapHandler> diagrams = new List<GetReportBitmapHandler>();

        /// <summary>A report without a title.</summary>
        public Report()
            : this(null)
        {
        }

        public Report(NLSmartString title)
        {
            Title = title;
        }

        public NLSmartString Title { get; private set; }

        public IList<ReportGroupItem> Groups
        {
            get { return groups; }
        }

        public void AddGroupItem(ReportGroupItem group)
        {
            groups.Add(group);
        }

        /// <summary>The diagrams, each drawn when it is shown.</summary>
        public IList<GetReportBitmapHandler> Diagrams
        {
            get { return diagrams; }
        }

        public void AddDiagram(GetReportBitmapHandler diagram)
        {
            diagrams.Add(diagram);
        }
    }
}
