using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The COGO computation commands.
    /// </summary>
    public partial class CommandShell
    {
        private void AddCogoCommands()
        {
            AddCommand("distance", "distance P1 P2 | distance LINE N", "distance between two points or along segment N of a line", Distance);
        }

        private void Distance(string[] args)
        {
            if (args.Length != 2)
            {
                throw new CommandException("distance takes two points, or a line and a segment number");
            }
            ComputeDistanceModel model = new ComputeDistanceModel(AngleUnits);
            model.ReportType = ReportType;
            NLSmartString errorMsg;
            bool added = db.GetPolyline(args[0]) != null && db.GetPoint(args[1]) == null
                ? model.AddNewSegment(Segment(args[0], args[1]), out errorMsg)
                : model.AddNewPoint(Point(args[0]), out errorMsg) && model.AddNewPoint(Point(args[1]), out errorMsg);
            if (!added)
            {
                throw new CommandException(errorMsg.ToString());
            }
            if (!model.IsReadyToSave)
            {
                throw new CommandException("distance needs a second point");
            }
            ShowReport(model);
        }
    }
}
