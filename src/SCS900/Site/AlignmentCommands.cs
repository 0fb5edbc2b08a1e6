/*
 * Registers the commands that make a job line the working alignment and set out points from it by
 * station and offset. SelectAlignment builds an AlignmentSelectionModel from the line and stores
 * it in three places: alignmentSelection, lastModel and the GlobalData reference alignment. Every
 * other command here reaches it through Selection(), which refuses to run until an alignment is
 * chosen. MoveStation shifts the selection's station point and then calls the road stake, catch
 * and surface updates. OffsetPoint, OffsetPoints and Deflection each build a model on the
 * selection, read an optional height through SetHeight, add the result with AddJobPoint, and save
 * the database.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The alignment commands: a job line selected as the working alignment, and the points set
    /// out from it by station and offset.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>The working alignment that the station and offset jobs start from.</summary>
        private AlignmentSelectionModel alignmentSelection;

        /// <summary>
        /// Each entry gives the command word, its usage text, its help text and its handler, in
        /// that order.
        /// </summary>
        private void AddAlignmentCommands()
        {
            AddCommand("alignment", "alignment LINE [reverse]", "selects the line as the working alignment", SelectAlignment);
            AddCommand("station", "station S | station next | station prev | station P", "moves along the alignment, or to the station abreast of point P", MoveStation);
            AddCommand("offsetpoint", "offsetpoint STATION HOFFSET [VOFFSET | elev Z]", "adds the point at the station and offset (right positive)", OffsetPoint);
            AddCommand("offsetpoints", "offsetpoints HOFFSET [VOFFSET | elev Z] interval D | nodes", "adds the points at the offset at the line's points, and every D", OffsetPoints);
            AddCommand("deflection", "deflection STATION ANGLE DISTANCE [VOFFSET | elev Z]", "adds the point at the distance from the station, deflected by the angle", Deflection);
        }

        /// <summary>
        /// Every alignment command calls this first, so without an alignment it fails with this
        /// message before its own arguments are checked.
        /// </summary>
        private AlignmentSelectionModel Selection()
        {
            if (alignmentSelection == null)
            {
                throw new CommandException("select an alignment first (alignment LINE)");
            }
            return alignmentSelection;
        }

        /// <summary>
        /// Stations are printed with the alignment-station formatter rather than as plain numbers.
        /// </summary>
        private static NLSmartString StationText(double station)
        {
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ALIGNMENT_STATION).ToString(station);
        }

        /// <summary>
        /// When the selection is a RoadSelectionModel, the road section at the current station is
        /// printed as well.
        /// </summary>
        private void PrintStation()
        {
            StationPoint station = Selection().StationPoint;
            output.WriteLine("station {0}  {1}", StationText(station.Station), PointText(new LocationPoint(station.Point)));
            RoadSelectionModel road = alignmentSelection as RoadSelectionModel;
            if (road != null)
            {
                PrintRoadSection(road);
            }
        }

        private void SelectAlignment(string[] args)
        {
            // The command accepts one or two words, and a second word must be "reverse".
            // "alignment CL reverse" passes this check; "alignment CL back" does not.
            if (args.Length < 1 || args.Length > 2 || (args.Length == 2 && args[1] != "reverse"))
            {
                throw new CommandException("alignment takes a line, and reverse to run it the other way");
            }
            AlignmentSelectionModel model = new AlignmentSelectionModel();
            NLSmartString errorMsg;
            // Require throws with the model's own error message if it gives one, and with the
            // fallback text otherwise.
            Require(model.AddNewLine(Polyline(args[0]), out errorMsg), errorMsg, "line " + args[0] + " is refused");
            if (args.Length == 2)
            {
                // The reversal happens before the model is published, so the reference alignment
                // below is taken from the reversed model.
                model.ReverseAlignment();
            }
            // A new selection replaces the old one, and the previous station is dropped with it.
            alignmentSelection = model;
            lastModel = model;
            // The working alignment is the reference line that stakeout reports stations against.
            GlobalData.ReferenceAlignment = model.Alignment;
            GlobalData.ReferenceLineType = PolylineType.Alignment;
            output.WriteLine("start station {0}  end station {1}", StationText(model.Alignment.StartStationPoint.Station), StationText(model.Alignment.EndStationPoint.Station));
            PrintStation();
        }

        private void MoveStation(string[] args)
        {
            // The alignment check comes before the argument count, so a missing alignment is
            // reported first.
            AlignmentSelectionModel model = Selection();
            if (args.Length != 1)
            {
                throw new CommandException("station takes a station, next, prev or a point");
            }
            lastModel = model;
            NLSmartString errorMsg;
            if (args[0] == "next" || args[0] == "prev")
            {
                // A false result from the model means there is no further station in that
                // direction; this is reported as the line's end or start.
                if (!(args[0] == "next" ? model.GoToNextStation() : model.GoToPreviousStation()))
                {
                    throw new CommandException("the alignment " + (args[0] == "next" ? "ends" : "starts") + " here");
                }
            }
            else if (db.GetPointByName(args[0]) != null)
            {
                // A word that names a job point is tried as a point before it is tried as a
                // number. A point named "100" therefore wins over station 100.
                Require(model.AddNewPoint(Point(args[0]), out errorMsg), errorMsg, "point " + args[0] + " is not abreast of the alignment");
            }
            else
            {
                double station = NumberArgument(args[0]);
                // With an offset of 0.0 the station point lies on the alignment itself at the
                // typed station.
                model.StationPoint = new StationPoint(model.Alignment.GetOffsetLocToOriginal(station, 0.0), station);
            }
            PrintStation();
            // These calls run after every successful move, in this order, after the new station
            // has been printed.
            MoveRoadStake();
            MoveRoadCatch();
            MoveRoadSurface();
        }

        /// <summary>
        /// Sets the vertical offset, or with "elev Z" the elevation, from the words at the index;
        /// returns the number of words taken.
        /// </summary>
        private static int SetHeight(BaseLineStationOffsetModel model, List<string> words, int index)
        {
            // "elev Z" is checked first. Otherwise one word is consumed if it parses as an
            // invariant-culture number, and none if it does not. For [10, 2.5, elev, 101.3] at
            // index 2 this sets Elevation to 101.3 and returns 2. For [10, 2.5, -0.2] it sets
            // VOffset and returns 1.
            if (index < words.Count && words[index] == "elev")
            {
                if (index + 1 >= words.Count)
                {
                    throw new CommandException("elev takes an elevation");
                }
                model.Elevation = NumberArgument(words[index + 1]);
                return 2;
            }
            double vOffset;
            if (index < words.Count && double.TryParse(words[index], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out vOffset))
            {
                model.VOffset = vOffset;
                return 1;
            }
            return 0;
        }

        private void OffsetPoint(string[] args)
        {
            AlignmentSelectionModel selection = Selection();
            List<string> words = args.ToList();
            if (words.Count < 2)
            {
                throw new CommandException("offsetpoint takes a station and an offset");
            }
            OffsetPointAtStationModel model = new OffsetPointAtStationModel(selection);
            model.Station = NumberArgument(words[0]);
            model.HOffset = NumberArgument(words[1]);
            // Any word left over after the station, the offset and the height makes the total
            // differ from the word count. For example, [10, 2.5, foo] gives 2 + 0 ≠ 3, so the
            // command is refused.
            if (2 + SetHeight(model, words, 2) != words.Count)
            {
                throw new CommandException("offsetpoint takes a station, an offset, and a vertical offset or elev Z");
            }
            // A false result means the model produced no point at this station.
            if (!model.CreateStationOffsetPoint())
            {
                throw new CommandException("no point at station " + words[0]);
            }
            lastModel = model;
            AddJobPoint(model.Point.Location);
            db.Save();
        }

        private void OffsetPoints(string[] args)
        {
            AlignmentSelectionModel selection = Selection();
            List<string> words = args.ToList();
            if (words.Count < 2)
            {
                throw new CommandException("offsetpoints takes an offset, then interval D or nodes");
            }
            OffsetPointsFromLineModel model = new OffsetPointsFromLineModel(selection);
            model.HOffset = NumberArgument(words[0]);
            // "next" is the index after the offset and its optional height. For "offsetpoints 5
            // -0.3 interval 20", SetHeight takes -0.3 and returns 1, so next is 2; words[2] is
            // "interval" and words[3] is the interval of 20.
            int next = 1 + SetHeight(model, words, 1);
            // "nodes" is accepted only as the last word. "interval" must be followed by exactly
            // one more word.
            if (next < words.Count && words[next] == "nodes" && next + 1 == words.Count)
            {
                model.PointCreationMethod = OffsetPointsFromLineModel.PointCreationType.LineNodesOnly;
            }
            else if (next + 2 == words.Count && words[next] == "interval")
            {
                model.PointCreationMethod = OffsetPointsFromLineModel.PointCreationType.LineNodesAndInterval;
                model.PointInterval = DistanceArgument(words[next + 1]);
            }
            else
            {
                throw new CommandException("offsetpoints ends with interval D or nodes");
            }
            lastModel = model;
            int reports = 0;
            bool finished = false;
            // The first callback counts progress reports and the second sets finished. Points are
            // used only when CreateOffsetPoints returns true and the completion callback has also
            // run.
            if (!model.CreateOffsetPoints(new WorkflowCommand("offsetpoints"), () => reports++, () => finished = true) || !finished)
            {
                throw new CommandException("no offset points: the interval is 0, or the offset reaches the centre of an arc");
            }
            foreach (IGCPoint point in model.Points)
            {
                // Every point the model created is added to the job, and then the database is
                // saved once.
                AddJobPoint(point.Location);
            }
            db.Save();
        }

        private void Deflection(string[] args)
        {
            AlignmentSelectionModel selection = Selection();
            List<string> words = args.ToList();
            if (words.Count < 3)
            {
                throw new CommandException("deflection takes a station, an angle and a distance");
            }
            double station = NumberArgument(words[0]);
            // This moves the shared selection to the typed station, so after the command the
            // working station stays there. The model is built afterwards, so it starts from that
            // station.
            selection.StationPoint = new StationPoint(selection.Alignment.GetOffsetLocToOriginal(station, 0.0), station);
            DeflectionFromLineModel model = new DeflectionFromLineModel(selection);
            // The typed angle is passed through the grid-direction adjustment before it becomes
            // the deflection.
            model.DeflectionAngle = Formatters.Instance.AdjustForGridDirection(AngleArgument(words[1]));
            // The distance along the deflected direction is carried in HOffset.
            model.HOffset = NumberArgument(words[2]);
            if (3 + SetHeight(model, words, 3) != words.Count)
            {
                throw new CommandException("deflection takes a station, an angle, a distance, and a vertical offset or elev Z");
            }
            // The result of CreateDeflectionPoint is not checked; the model's Point is added
            // straight away.
            model.CreateDeflectionPoint();
            lastModel = model;
            AddJobPoint(model.Point.Location);
            db.Save();
        }
    }
}
