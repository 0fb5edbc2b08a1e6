/*
 * Registers the line commands and carries them out. Each command builds a model, feeds it the job
 * points and lines named in its arguments, and then lists points, adds them to the job, saves a
 * line or reports a shape. Option words such as close, newpoints, online, withpoints and flip, and
 * the dxf tail, are taken out of the word list before the remaining words are read by position.
 * Each command stores its model in lastModel once it is built, so "map" can show it, and commands
 * that change the job call db.Save once at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using SCS900DxfUnmanaged;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The COGO line commands.
    /// </summary>
    public partial class CommandShell
    {
        private void AddLineCommands()
        {
            // endpoints only lists points, while midpoint and subdivide add them to the job; all
            // three go through ShowLinePoints.
            AddCommand("endpoints", "endpoints LINE …", "lists the lines' own points", args => ShowLinePoints(new EndPointsOfLineModel(), args, false));
            AddCommand("midpoint", "midpoint LINE …", "adds the midpoint of each line to the job", args => ShowLinePoints(new MidPointOfLineModel(), args, true));
            AddCommand("subdivide", "subdivide LINE count N | subdivide LINE length D", "adds the ends and the points that divide the line to the job", Subdivide);
            AddCommand("createline", "createline NAME TYPE P1 P2 … [close] [newpoints]", "adds a line of a type (" + string.Join(", ", Enum.GetNames(typeof(CreateLineType))) + ") through the points", CreateLine);
            AddCommand("delete", "delete NAME … [online] [withpoints]", "deletes points and lines; online lets a point on a line go, withpoints a line's points", Delete);
            AddCommand("templine", "templine P1 P2 … [close]", "a temporary line: its length and the stations of its points", TempLine);
            AddCommand("arc", "arc P1 P2 P3 | arc P1 P2 radius R [flip] [dxf FILE [NAME]]", "the arc from P1 to P2 through P3 or of a radius; saves it into a DXF file", CreateArc);
            AddCommand("circle", "circle CENTRE P | circle CENTRE radius R [dxf FILE [NAME]]", "the circle about CENTRE through P or of a radius; saves it into a DXF file", CreateCircle);
        }

        /// <summary>Picks the lines into the model, then lists its points, added to the job when asked.</summary>
        private void ShowLinePoints(BaseLineCogoModel model, string[] args, bool addToJob)
        {
            // Lines are added in argument order, so an unknown name stops the command after the
            // earlier lines were picked.
            if (args.Length == 0)
            {
                throw new CommandException("name a line or more");
            }
            lastModel = model;
            NLSmartString errorMsg;
            foreach (string name in args)
            {
                // A line the model refuses is reported as already picked. Naming the same line
                // twice picks it once and prints this line for the second name.
                if (!model.AddNewLine(Polyline(name), out errorMsg))
                {
                    output.WriteLine("line " + name + " is picked already");
                }
            }
            // Points are read from the model only after every line is in, so the listing covers
            // all the picked lines together.
            foreach (IGCPoint point in model.Points)
            {
                if (addToJob)
                {
                    AddJobPoint(point.Location);
                }
                else
                {
                    output.WriteLine(PointText(point));
                }
            }
            if (addToJob)
            {
                // The job is saved once, after all points are created, and only when they went
                // into the job.
                db.Save();
            }
        }

        private void Subdivide(string[] args)
        {
            // Exactly three words are needed: the line, the mode word and its number.
            if (args.Length != 3 || (args[1] != "count" && args[1] != "length"))
            {
                throw new CommandException("subdivide takes a line, then count N or length D");
            }
            SubdivideLineModel model = new SubdivideLineModel();
            if (args[1] == "count")
            {
                int count;
                // The count must be a whole number of 1 or more, written as digits only, so "0",
                // "-2" and "2.5" are refused.
                if (!int.TryParse(args[2], NumberStyles.None, CultureInfo.InvariantCulture, out count) || count < 1)
                {
                    throw new CommandException("the count is a whole number from 1 on: " + args[2]);
                }
                model.SubdivideMethod = SubdivideLineModel.SubdivideMode.NoOfSegments;
                model.NoOfSegments = count;
            }
            else
            {
                model.SubdivideMethod = SubdivideLineModel.SubdivideMode.SegmentLength;
                // The length goes through DistanceArgument, so a negative length is refused before
                // the model sees it.
                model.SegmentLength = DistanceArgument(args[2]);
            }
            // The model then runs through ShowLinePoints with this one line, so the resulting
            // points are added to the job and saved.
            ShowLinePoints(model, new[] { args[0] }, true);
        }

        private void CreateLine(string[] args)
        {
            List<string> words = args.ToList();
            // List.Remove takes out the first occurrence wherever it stands, so the option words
            // can appear anywhere among the arguments.
            bool close = words.Remove("close");
            bool newPoints = words.Remove("newpoints");
            CreateLineType type;
            // The type name is matched ignoring case.
            if (words.Count < 2 || !Enum.TryParse(words[1], true, out type))
            {
                throw new CommandException("createline takes a name, a type (" + string.Join(", ", Enum.GetNames(typeof(CreateLineType))) + ") and points");
            }
            // A name already used by a job line is refused before any point is picked.
            if (db.GetPolyline(words[0]) != null)
            {
                throw new CommandException("a line named " + words[0] + " is already in the job");
            }
            CreateLineModel model = new CreateLineModel(newPoints);
            model.LineType = type;
            model.LineName = words[0];
            model.ShapeObjectDB = db;
            lastModel = model;
            NLSmartString errorMsg;
            foreach (string name in words.Skip(2))
            {
                // Points join the line in the order they are typed.
                Require(model.AddNewPoint(Point(name), out errorMsg), errorMsg, "point " + name + " is on the line already");
            }
            // The line is closed when the user asks or when the model says its type should be,
            // unless it is closed already.
            if ((close || model.ShouldLineBeClose()) && !model.IsLineClose())
            {
                Require(model.CloseLine(out errorMsg), errorMsg, "a closed line needs three points");
            }
            if (!model.IsReadyToSave)
            {
                throw new CommandException(type == CreateLineType.FeatureLine ? "a feature line needs two points" : "a " + type + " needs three points");
            }
            // After saving, the line is read back from the job by name to print its path.
            model.SaveLine();
            db.Save();
            output.WriteLine("line {0}: {1}", words[0], db.GetPolyline(words[0]).Path);
        }

        private void Delete(string[] args)
        {
            List<string> words = args.ToList();
            bool pointsOnLines = words.Remove("online");
            bool linePoints = words.Remove("withpoints");
            if (words.Count == 0)
            {
                throw new CommandException("name the points and lines to delete");
            }
            DeletePointLineModel model = new DeletePointLineModel();
            model.ShapeObjectDB = db;
            // The model's questions are answered by the command's options.
            model.OnPointOnLineSelected += message => pointsOnLines;
            model.OnLineAllPointsDeletionPrompt += message => linePoints;
            lastModel = model;
            NLSmartString errorMsg;
            foreach (string name in words)
            {
                // A name is looked up as a point first, so a name shared by a point and a line
                // selects the point.
                bool added = db.GetPointByName(name) != null
                    ? model.AddNewPoint(Point(name), out errorMsg)
                    : model.AddNewLine(Polyline(name), out errorMsg);
                Require(added, errorMsg, "point " + name + " is on a line (online lets it go)");
            }
            // The report is the drop in the job's point and line counts across PerformDeletion.
            int pointsBefore = db.Points.Count();
            int linesBefore = db.Polylines.Count();
            model.PerformDeletion();
            db.Save();
            output.WriteLine("deleted {0} points and {1} lines", pointsBefore - db.Points.Count(), linesBefore - db.Polylines.Count());
        }

        private void TempLine(string[] args)
        {
            List<string> words = args.ToList();
            bool close = words.Remove("close");
            DefineTempLineModel model = new DefineTempLineModel();
            // Picking the first point again closes the line.
            model.OnCloseLineRequest += message => true;
            lastModel = model;
            NLSmartString errorMsg;
            foreach (string name in words)
            {
                // The result of AddNewPoint is not checked, so a point the model declines is
                // passed over without a message.
                model.AddNewPoint(Point(name), out errorMsg);
            }
            if (close && !model.IsLineClose())
            {
                Require(model.CloseLine(out errorMsg), errorMsg, "a closed line needs three points");
            }
            IGCPolyline line = model.CreateTempLine();
            if (line == null)
            {
                throw new CommandException("a line needs two points");
            }
            IDoubleFormatter distance = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);
            // The temporary line is never added to the job; only its length and stations are
            // printed.
            output.WriteLine("length {0}", distance.ToString(((SCS900Polyline)line).Length, false, true));
            for (int i = 0; i < line.PointCount; i++)
            {
                // Point i takes the start station of segment i, and a point past the last segment
                // takes that segment's end station. For example, an open line of 3 points has 2
                // segments and prints segment 0's start, segment 1's start and segment 1's end.
                IGCStationedSegment segment = (IGCStationedSegment)line.GetSegment(Math.Min(i, line.SegmentCount - 1));
                output.WriteLine("station {0}  {1}", distance.ToString(i < line.SegmentCount ? segment.StartStation : segment.EndStation),
                    PointText(model.Points[i]));
            }
        }

        private void CreateArc(string[] args)
        {
            List<string> words = args.ToList();
            // flip is removed before DxfOption runs, so it may also follow the dxf words.
            bool flip = words.Remove("flip");
            // The dxf tail is stripped first, so the word counts below see only the arc's own
            // words.
            string[] dxf = DxfOption(words);
            // Two forms are accepted: three point names, or two names followed by the word radius
            // and a number.
            if (words.Count != 3 && !(words.Count == 4 && words[2] == "radius"))
            {
                throw new CommandException("arc takes a start, an end and a point on the arc, or a start, an end and radius R");
            }
            CreateArcModel model = new CreateArcModel();
            lastModel = model;
            NLSmartString errorMsg;
            // The results of AddNewPoint are not checked here; IsReadyToSave decides below.
            model.AddNewPoint(Point(words[0]), out errorMsg);
            model.AddNewPoint(Point(words[1]), out errorMsg);
            if (words.Count == 3)
            {
                model.AddNewPoint(Point(words[2]), out errorMsg);
            }
            else if (!model.SetRadius(DistanceArgument(words[3])))
            {
                throw new CommandException("a radius is more than 0");
            }
            if (flip && !model.InverseCenterPoint())
            {
                throw new CommandException("flip goes with an arc of a radius");
            }
            if (!model.IsReadyToSave)
            {
                throw new CommandException("no such arc: the points are in one line, or the radius is shorter than half the chord");
            }
            output.WriteLine("centre {0}", PointText(model.CenterPoint));
            output.WriteLine("radius {0}", Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(model.Radius, false, true));
            if (dxf != null)
            {
                // SaveArc takes the layer name first and the file path second, the reverse of the
                // order in DxfOption's array.
                Require(model.SaveArc(dxf[1], dxf[0], new NativeDxfFile(), out errorMsg), errorMsg, "the arc is not saved");
                output.WriteLine("saved into " + dxf[0]);
            }
        }

        private void CreateCircle(string[] args)
        {
            List<string> words = args.ToList();
            string[] dxf = DxfOption(words);
            // Two forms are accepted: a centre and a point name, or a centre followed by the word
            // radius and a number.
            if (words.Count != 2 && !(words.Count == 3 && words[1] == "radius"))
            {
                throw new CommandException("circle takes a centre and a point on the circle, or a centre and radius R");
            }
            CreateCircleModel model = new CreateCircleModel();
            lastModel = model;
            NLSmartString errorMsg;
            model.AddNewPoint(Point(words[0]), out errorMsg);
            if (words.Count == 2)
            {
                model.AddNewPoint(Point(words[1]), out errorMsg);
            }
            else if (!model.SetRadius(DistanceArgument(words[2])))
            {
                throw new CommandException("a radius is more than 0");
            }
            if (!model.IsReadyToSave)
            {
                throw new CommandException("the circle has no radius");
            }
            output.WriteLine("centre {0}", PointText(model.CenterPoint));
            output.WriteLine("radius {0}", Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance).ToString(model.Radius, false, true));
            if (dxf != null)
            {
                // As for the arc, the layer name comes first and the file path second.
                Require(model.SaveCircle(dxf[1], dxf[0], new NativeDxfFile(), out errorMsg), errorMsg, "the circle is not saved");
                output.WriteLine("saved into " + dxf[0]);
            }
        }

        /// <summary>
        /// Takes "dxf FILE [NAME]" off the end of the words: the file beside the job file, and the
        /// entity's layer name (the file's name when not given); null without the option.
        /// </summary>
        private string[] DxfOption(List<string> words)
        {
            // Only the first "dxf" counts, and everything from it to the end of the list is the
            // option.
            int at = words.IndexOf("dxf");
            if (at < 0)
            {
                return null;
            }
            // A file must follow, and at most a file and a name. For the words A B C dxf out.dxf,
            // at is 3 and the count is 5: 4 < 5 holds and 6 < 5 does not, so both checks pass.
            if (at + 1 >= words.Count || at + 3 < words.Count)
            {
                throw new CommandException("dxf takes a file and an optional name");
            }
            // The file is resolved against the job file's folder; Path.Combine returns a rooted
            // file name unchanged.
            string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(db.FileName)), words[at + 1]);
            // Without a name, the file's name is used, so out.dxf gives the name out.
            string name = at + 2 < words.Count ? words[at + 2] : Path.GetFileNameWithoutExtension(file);
            // The option words are removed from the caller's list, which leaves only the command's
            // own words.
            words.RemoveRange(at, words.Count - at);
            return new[] { file, name };
        }
    }
}
