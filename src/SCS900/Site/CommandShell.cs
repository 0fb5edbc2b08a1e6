/*
 * Keeps a table of named commands and a table of named settings, both filled in the constructor.
 * It reads input lines, splits each into words and hands the first word's command the rest as its
 * arguments. Commands that run a model store it in lastModel before printing its report or points,
 * so a later "map" works on whichever model ran last. A CommandException, or a format, I/O,
 * overflow or argument exception, ends only the current command and is printed as one "error:"
 * line. Argument helpers turn words into numbers, distances, angles, points, lines and segments,
 * and throw CommandException with a readable message on bad input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The typed commands: each one runs a job's model on the open job and prints its report.
    /// </summary>
    public partial class CommandShell : ISearchRadius
    {
        /// <summary>
        /// One command: its usage line and help text, as Help prints them, and the action that
        /// receives the words after the command name.
        /// </summary>
        private sealed class Command
        {
            public string Usage;
            public string Help;
            public Action<string[]> Run;
        }

        /// <summary>
        /// One setting for "set". Values describes the accepted values, and for the program's own
        /// settings it is the declaring class's name. Get returns the current value as text, and
        /// Set parses and stores a new one.
        /// </summary>
        private sealed class Setting
        {
            public string Values;
            public Func<string> Get;
            public Action<string> Set;
        }

        /// <summary>
        /// The open job: points and lines are looked up in it by name, new points are created in
        /// it, and the commands that change it save it.
        /// </summary>
        private readonly SCS900ShapeObjectDB db;
        private readonly TextWriter output;
        /// <summary>
        /// Passed to the models when they build plan map objects for "map".
        /// </summary>
        private readonly IGCUIFactory ui = new SiteUIFactory();
        /// <summary>
        /// Sorted by name, so help and the settings list come out alphabetically. Add throws
        /// ArgumentException if a name is registered twice.
        /// </summary>
        private readonly SortedDictionary<string, Command> commands = new SortedDictionary<string, Command>();
        private readonly SortedDictionary<string, Setting> settings = new SortedDictionary<string, Setting>();

        /// <summary>The model of the last job run (a map model or a position model), whose plan objects "map" prints.</summary>
        private object lastModel;

        /// <summary>
        /// Starts with full reports, degrees and a 0.05 pick radius. It then registers the built-in
        /// settings, every public static SettingValue field in SettingValue's namespace, and each
        /// command group's commands.
        /// </summary>
        public CommandShell(SCS900ShapeObjectDB db, TextWriter output)
        {
            this.db = db;
            this.output = output;
            FullReport = true;
            AngleUnits = AngleUnits.Degrees;
            SearchRadius = 0.05;

            AddCommand("help", "help", "lists the commands", args => Help());
            AddCommand("points", "points", "lists the job's points", args => ListPoints());
            AddCommand("lines", "lines", "lists the job's lines", args => ListLines());
            AddCommand("map", "map [section]", "prints the last job's plan map objects, or its section map objects", Map);
            AddCommand("set", "set [SETTING VALUE]", "changes a setting; alone, lists them", ChangeSetting);
            AddCommand("exit", "exit", "ends the program", args => { });

            AddSetting("report", "full|compact", () => FullReport ? "full" : "compact",
                v => FullReport = Choose(v, "full", true, "compact", false));
            AddSetting("radius", "metres", () => SearchRadius.ToString(CultureInfo.InvariantCulture),
                v => SearchRadius = DistanceArgument(v));
            AddSetting("angles", "degrees|radians", () => AngleUnits == AngleUnits.Degrees ? "degrees" : "radians",
                v => AngleUnits = Choose(v, "degrees", AngleUnits.Degrees, "radians", AngleUnits.Radians));
            // This setting changes the shared Formatters instance, so it affects every value that
            // instance formats, not only this shell's output.
            AddSetting("slope", "percent|ratio", () => Formatters.Instance.SlopeAsPercent ? "percent" : "ratio",
                v => Formatters.Instance.SlopeAsPercent = Choose(v, "percent", true, "ratio", false));

            // The program's settings, by name; a name that two settings classes share takes its class's name before it.
            FieldInfo[] programSettings = typeof(SettingValue).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(SettingValue).Namespace)
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Where(f => f.FieldType == typeof(SettingValue)).ToArray();
            // A field named Limit in two settings classes is listed under each class's name, then
            // a dot, then Limit. A name found only once stays bare.
            foreach (FieldInfo field in programSettings)
            {
                // value is declared inside the loop, so each getter and setter closure keeps its
                // own SettingValue.
                SettingValue value = (SettingValue)field.GetValue(null);
                bool shared = programSettings.Count(f => f.Name == field.Name) > 1;
                AddSetting(shared ? field.DeclaringType.Name + "." + field.Name : field.Name, field.DeclaringType.Name, () => value.StringValue, value.Set);
            }

            AddCogoCommands();
            AddLineCommands();
            AddAlignmentCommands();
            AddRoadCommands();
            AddTemplateCommands();
            AddStakeCommands();
            AddSurfaceCommands();
            AddSlopeCommands();
            AddRoadStakeCommands();
            AddRoadCatchCommands();
            AddCheckCommands();
            AddScanCommands();
        }

        /// <summary>True to print each command before its output, as a script's log.</summary>
        public bool Echo { get; set; }

        /// <summary>True for reports of labelled values, false for their compact rows.</summary>
        public bool FullReport { get; set; }

        /// <summary>The pick radius: how near a picked location must come to a point to pick it.</summary>
        public double SearchRadius { get; set; }

        /// <summary>The angle units the user works in.</summary>
        public AngleUnits AngleUnits { get; set; }

        /// <summary>
        /// Reads and runs commands, one a line, until the end of input or "exit".
        /// </summary>
        public void Run(TextReader input)
        {
            string line;
            // Input ends when ReadLine returns null. A blank or comment-only line gives no words
            // and is skipped without an echo.
            while ((line = input.ReadLine()) != null)
            {
                // Commands take the job file's form: words separated by white space, '#' starting a comment.
                string[] words = SCS900ShapeObjectDB.Fields(line);
                if (words.Length == 0)
                {
                    continue;
                }
                if (Echo)
                {
                    // The echo rejoins the words with single spaces, so the original spacing and
                    // any comment are not shown.
                    output.WriteLine("> " + string.Join(" ", words));
                }
                // Only the first word is checked, so "exit" followed by other words also stops.
                // The exit entry's empty action is therefore never run from this loop.
                if (words[0] == "exit")
                {
                    break;
                }
                Execute(words[0], words.Skip(1).ToArray());
            }
        }

        private void Execute(string name, string[] args)
        {
            Command command;
            // An unknown name prints an error and leaves the loop running.
            if (!commands.TryGetValue(name, out command))
            {
                output.WriteLine("error: unknown command " + name + " (help lists the commands)");
                return;
            }
            try
            {
                command.Run(args);
            }
            catch (CommandException e)
            {
                output.WriteLine("error: " + e.Message);
            }
            catch (Exception e) when (e is FormatException || e is IOException || e is OverflowException || e is ArgumentException)
            {
                output.WriteLine("error: " + e.Message);
            }
        }

        private void AddCommand(string name, string usage, string help, Action<string[]> run)
        {
            commands.Add(name, new Command { Usage = usage, Help = help, Run = run });
        }

        private void AddSetting(string name, string values, Func<string> get, Action<string> set)
        {
            settings.Add(name, new Setting { Values = values, Get = get, Set = set });
        }

        private void Help()
        {
            foreach (Command command in commands.Values)
            {
                // Usage is left-aligned in 36 characters so that the help texts line up in a
                // column.
                output.WriteLine("{0,-36} {1}", command.Usage, command.Help);
            }
        }

        private void ChangeSetting(string[] args)
        {
            // With no arguments, every setting is listed as name = current value, with its
            // accepted values in parentheses.
            if (args.Length == 0)
            {
                foreach (KeyValuePair<string, Setting> setting in settings)
                {
                    output.WriteLine("{0} = {1}  ({2})", setting.Key, setting.Value.Get(), setting.Value.Values);
                }
                return;
            }
            Setting chosen;
            // Anything other than a known name plus exactly one value is refused, and the message
            // lists the setting names.
            if (args.Length != 2 || !settings.TryGetValue(args[0], out chosen))
            {
                throw new CommandException("set takes a setting and a value: " + string.Join(", ", settings.Keys));
            }
            chosen.Set(args[1]);
            // The value is read back through Get, so the reply shows the stored form: "set radius
            // 1e-1" prints "radius = 0.1".
            output.WriteLine("{0} = {1}", args[0], chosen.Get());
        }

        private static T Choose<T>(string value, string name1, T value1, string name2, T value2)
        {
            // The match is exact and case-sensitive, so "Full" is refused for the report setting.
            if (value == name1)
            {
                return value1;
            }
            if (value == name2)
            {
                return value2;
            }
            throw new CommandException("the value is " + name1 + " or " + name2 + ", not " + value);
        }

        /// <summary>The model's report type: its labelled form when reports are full, else the compact one.</summary>
        private ReportType Form(ReportType full)
        {
            return FullReport ? full : ReportType.Raw;
        }

        private static double NumberArgument(string text)
        {
            double value;
            // This uses invariant culture with NumberStyles.Float, which accepts a sign, a decimal
            // point and an exponent but not a thousands separator. So "1.5" and "-2e3" pass, and
            // "1,5" is refused.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new CommandException("not a number: " + text);
            }
            return value;
        }

        private static double DistanceArgument(string text)
        {
            double value = NumberArgument(text);
            // Zero passes; only values below zero are refused.
            if (value < 0.0)
            {
                throw new CommandException("a distance is not negative: " + text);
            }
            return value;
        }

        /// <summary>An angle typed in the angle units, in radians.</summary>
        private double AngleArgument(string text)
        {
            double value = NumberArgument(text);
            // Degrees are converted: 90 becomes 90 × π / 180 ≈ 1.5708 radians.
            return AngleUnits == AngleUnits.Radians ? value : value * Math.PI / 180.0;
        }

        /// <summary>A grid azimuth typed in the angle units, as the direction (radians anticlockwise from +x).</summary>
        private double AzimuthArgument(string text)
        {
            return NLMath.GridAzimuth(AngleArgument(text));
        }

        private void ListPoints()
        {
            foreach (GCJobPoint point in db.Points)
            {
                // When the point has a code, it follows the coordinates after two spaces.
                output.WriteLine(PointText(point) + (string.IsNullOrEmpty(point.Code) ? string.Empty : "  " + point.Code));
            }
        }

        /// <summary>A point's name (if it has one) and coordinates: "A  E 1.000  N 2.000  Z ?".</summary>
        private static string PointText(IGCPoint point)
        {
            // Each coordinate goes through the shared formatter chosen for its type, so the text
            // follows that formatter's current configuration.
            return string.Format("{0}E {1}  N {2}  Z {3}", string.IsNullOrEmpty(point.Name) ? string.Empty : point.Name + "  ",
                ValueText(DoubleFormatTypes.Easting, point.Location.x), ValueText(DoubleFormatTypes.Northing, point.Location.y),
                ValueText(DoubleFormatTypes.Elevation, point.Location.z));
        }

        /// <summary>Adds a computed point to the job under the next free name, and prints it.</summary>
        private void AddJobPoint(NLLocation location)
        {
            // The point is only created here. ShowLinePoints saves the job once, after adding all
            // its points.
            output.WriteLine("new point " + PointText(db.CreateJobPoint(location, db.GetNextAvailablePointName())));
        }

        private static NLSmartString ValueText(DoubleFormatTypes type, double value)
        {
            return Formatters.Instance.GetDoubleFormatter(type).ToString(value);
        }

        private void ListLines()
        {
            foreach (GCJobPolyline polyline in db.Polylines)
            {
                output.WriteLine("{0}: {1} ({2} segments)", polyline.Name, polyline.Path, polyline.SegmentCount);
            }
        }

        private void PrintMap()
        {
            // lastModel is set by the commands that run a model, so it is null until the first of
            // them.
            if (lastModel == null)
            {
                throw new CommandException("no job has run yet");
            }
            IMapModel mapModel = lastModel as IMapModel;
            IStakeoutRoadCatchPointModel catchModel = lastModel as IStakeoutRoadCatchPointModel;
            // The call depends on the model's kind. A map model builds its objects from the UI
            // factory alone. A road catch point model, a road surface model or any other model,
            // taken as a position map model, builds them from the receiver's current position. The
            // road surface model also uses roadSurfaceMode.
            IEnumerable<IMapObject> mapObjects = mapModel != null
                ? mapModel.GetPlanMapObjects(ui)
                : catchModel != null ? catchModel.GetPlanMapObjects(GpsReceiver.Instance.Position, ui, false, true)
                : lastModel is IStakeoutRoadSurfaceModel ? ((IStakeoutRoadSurfaceModel)lastModel).GetPlanMapObjects(GpsReceiver.Instance.Position, ui, roadSurfaceMode)
                : ((IPositionMapModel)lastModel).GetPlanMapObjects(GpsReceiver.Instance.Position, ui);
            PrintMapObjects(mapObjects);
        }

        /// <summary>Prints the map objects, one a line.</summary>
        private void PrintMapObjects(IEnumerable<IMapObject> mapObjects)
        {
            // A null list prints nothing.
            foreach (IMapObject mapObject in mapObjects ?? Enumerable.Empty<IMapObject>())
            {
                output.WriteLine(MapTextRenderer.Describe(mapObject));
            }
        }

        /// <summary>
        /// Prints a report: its title, then each group's "label: value" lines, indented.
        /// </summary>
        private void PrintReport(Report report)
        {
            // An untitled report starts straight with its groups.
            if (report.Title != null)
            {
                output.WriteLine(report.Title);
            }
            foreach (ReportGroupItem group in report.Groups)
            {
                // Top-level groups are indented by two spaces.
                PrintGroup(group, "  ");
            }
            foreach (GetReportBitmapHandler diagram in report.Diagrams)
            {
                // Each diagram bitmap is generated only so its size can be printed, then disposed.
                using (Bitmap bitmap = diagram())
                {
                    output.WriteLine("  diagram {0}x{1}", bitmap.Width, bitmap.Height);
                }
            }
        }

        /// <summary>Prints the group's title and items, a group within it indented further.</summary>
        private void PrintGroup(ReportGroupItem group, string indent)
        {
            // Only a titled group adds a level of indent; the items of an untitled group stay at
            // the caller's indent.
            if (!IsEmpty(group.Title))
            {
                output.WriteLine(indent + group.Title + (IsEmpty(group.Value) ? string.Empty : ": " + group.Value));
                indent += "  ";
            }
            foreach (ReportItem item in group.Items)
            {
                if (item is ReportGroupItem)
                {
                    // Nested groups recurse with the current indent, so each titled level adds two
                    // more spaces.
                    PrintGroup((ReportGroupItem)item, indent);
                }
                else
                {
                    // An item with an empty value prints as its label alone.
                    output.WriteLine(indent + item.Label + (IsEmpty(item.Value) ? string.Empty : ": " + item.Value));
                }
            }
        }

        private static bool IsEmpty(NLSmartString text)
        {
            return text == null || text.ToString().Length == 0;
        }

        /// <summary>
        /// Runs a computation whose input is complete: checks its data, then prints its report.
        /// </summary>
        private void ShowReport(ICogoModel model)
        {
            // lastModel is set before verification, so "map" still reaches a model whose data was
            // refused.
            lastModel = model;
            NLSmartString errorMsg;
            // When verification fails, the model's own message becomes the error line.
            if (!model.VerifyReportData(out errorMsg))
            {
                throw new CommandException(errorMsg.ToString());
            }
            PrintReport(model.GenerateReport());
        }

        private IGCPoint Point(string name)
        {
            IGCPoint point = db.GetPointByName(name);
            if (point == null)
            {
                throw new CommandException("no point named " + name);
            }
            return point;
        }

        private GCJobPolyline Polyline(string name)
        {
            GCJobPolyline polyline = db.GetPolyline(name);
            if (polyline == null)
            {
                throw new CommandException("no line named " + name);
            }
            return polyline;
        }

        /// <summary>Segment N (counted from 1) of the named job line.</summary>
        private IGCSegment Segment(string lineName, string number)
        {
            GCJobPolyline polyline = Polyline(lineName);
            int n;
            // NumberStyles.None allows digits only, so "+2", " 2" and "-1" are refused, just like
            // 0 or a number past the last segment. On a line of 3 segments, only 1 to 3 pass.
            if (!int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out n) || n < 1 || n > polyline.SegmentCount)
            {
                throw new CommandException(string.Format("line {0} has segments 1 to {1}, not {2}", lineName, polyline.SegmentCount, number));
            }
            // The user counts from 1 and GetSegment from 0, so segment 1 is GetSegment(0).
            return polyline.GetSegment(n - 1);
        }
    }
}
