using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// The job database: the points and lines of the open job file, which it loads and writes
    /// back. The file is plain text, one record a line, fields separated by white space, '#'
    /// starting a comment: "point NAME E N [Z] [CODE]" and "line NAME P1 [SHAPE] P2 …", where the
    /// shape of a segment is straight when not given, "arc RADIUS left|right" for an arc that
    /// turns that way (the shorter one), or "through P" for the arc through point P.
    /// </summary>
    public class SCS900ShapeObjectDB : IShapeObjectDB
    {
        private static readonly SCS900ShapeObjectDB instance = new SCS900ShapeObjectDB();

        private readonly List<GCJobPoint> points = new List<GCJobPoint>();
        private readonly List<GCJobPolyline> polylines = new List<GCJobPolyline>();

        public static SCS900ShapeObjectDB Instance
        {
            get { return instance; }
        }

        /// <summary>The open job file.</summary>
        public string FileName { get; private set; }

        public IEnumerable<GCJobPoint> Points
        {
            get { return points; }
        }

        public IEnumerable<GCJobPolyline> Polylines
        {
            get { return polylines; }
        }

        /// <summary>
        /// Opens a job file: loads it when it exists, else writes a new empty job under that name.
        /// </summary>
        /// <exception cref="FormatException">A record of the file cannot be read.</exception>
        public void Open(string fileName)
        {
            points.Clear();
            polylines.Clear();
            FileName = fileName;
            if (!File.Exists(fileName))
            {
                Save();
                return;
            }

            int lineNumber = 0;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                lineNumber++;
                int hash = raw.IndexOf('#');
                string[] fields = (hash >= 0 ? raw.Substring(0, hash) : raw)
                    .Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0)
                {
                    continue;
                }
                try
                {
                    ReadRecord(fields);
                }
                catch (FormatException e)
                {
                    throw new FormatException(string.Format("{0}:{1}: {2}", fileName, lineNumber, e.Message));
                }
            }
        }

        private void ReadRecord(string[] fields)
        {
            switch (fields[0])
            {
                case "point":
                    if (fields.Length < 4 || fields.Length > 6)
                    {
                        throw new FormatException("a point record is: point NAME E N [Z] [CODE]");
                    }
                    double z = NLConstants.NL_MISSING_DOUBLE;
                    string code = null;
                    if (fields.Length > 4 && !TryNumber(fields[4], out z))
                    {
                        // The fifth field is the code when it is not an elevation.
                        if (fields.Length == 6)
                        {
                            throw new FormatException("not an elevation: " + fields[4]);
                        }
                        z = NLConstants.NL_MISSING_DOUBLE;
                        code = fields[4];
                    }
                    else if (fields.Length == 6)
                    {
                        code = fields[5];
                    }
                    AddPoint(new GCJobPoint(fields[1], new NLLocation(Number(fields[2]), Number(fields[3]), z), code));
                    break;
                case "line":
                    if (fields.Length < 4)
                    {
                        throw new FormatException("a line record is: line NAME P1 [SHAPE] P2 …");
                    }
                    AddPolyline(ReadPolyline(fields));
                    break;
                default:
                    throw new FormatException("unknown record: " + fields[0]);
            }
        }

        private GCJobPolyline ReadPolyline(string[] fields)
        {
            GCJobPolyline polyline = new GCJobPolyline(fields[1]);
            IGCPoint start = RequirePoint(fields[2]);
            int next = 3;
            while (next < fields.Length)
            {
                int shapeStart = next;
                string word = fields[next];
                next += word == "arc" ? 3 : word == "through" ? 2 : 0;
                if (next >= fields.Length)
                {
                    throw new FormatException("a line ends at a point: arc RADIUS left|right P, through P1 P2");
                }
                IGCPoint end = RequirePoint(fields[next]);
                string shape = string.Join(" ", fields, shapeStart, next - shapeStart);
                if (word == "arc")
                {
                    polyline.AddSegment(ArcOfRadius(start, end, Number(fields[shapeStart + 1]), fields[shapeStart + 2]), shape);
                }
                else if (word == "through")
                {
                    polyline.AddSegment(ArcThrough(start, RequirePoint(fields[shapeStart + 1]), end), shape);
                }
                else
                {
                    polyline.AddSegment(new NLLineSegment(start, end, false, 0.0, 0.0), shape);
                }
                start = end;
                next++;
            }
            polyline.ReStation();
            return polyline;
        }

        /// <summary>The shorter arc of the radius from start to end, turning to the side.</summary>
        private static NLArcSegment ArcOfRadius(IGCPoint start, IGCPoint end, double radius, string side)
        {
            if (side != "left" && side != "right")
            {
                throw new FormatException("an arc turns left or right, not " + side);
            }
            double azimuth;
            double halfChord = start.Location.Inverse(end.Location, out azimuth) / 2.0;
            if (radius < halfChord)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "radius {0} is shorter than half the chord", radius));
            }
            bool left = side == "left";
            NLLocation middle = new NLLocation(start.Location.x, start.Location.y).Traverse2D(azimuth, halfChord);
            NLLocation centre = middle.Traverse2D(azimuth + (left ? -Math.PI / 2.0 : Math.PI / 2.0), Math.Sqrt(radius * radius - halfChord * halfChord));
            return new NLArcSegment(start, centre, end, left, false, 0.0, 0.0);
        }

        /// <summary>The arc from start to end through the middle point.</summary>
        private static NLArcSegment ArcThrough(IGCPoint start, IGCPoint middle, IGCPoint end)
        {
            double x;
            double y;
            double radius;
            if (!NLMath.GetCircleFrom3Pts(Coordinate(start), Coordinate(middle), Coordinate(end), out x, out y, out radius))
            {
                throw new FormatException("no arc runs through " + start.Name + ", " + middle.Name + " and " + end.Name);
            }
            // The arc bulges towards the middle point, so it turns left when that lies right of the chord.
            double azimuth;
            start.Location.Inverse(end.Location, out azimuth);
            double along;
            double offset;
            SCS900PLineSegment.ProjectOnRay(start.Location, azimuth, middle.Location, out along, out offset);
            return new NLArcSegment(start, new NLLocation(x, y), end, offset > 0.0, false, 0.0, 0.0);
        }

        private static VCOORD Coordinate(IGCPoint point)
        {
            return new VCOORD { x = point.Location.x, y = point.Location.y, z = point.Location.z };
        }

        /// <summary>
        /// Writes the job back to its file.
        /// </summary>
        public void Save()
        {
            using (StreamWriter writer = new StreamWriter(FileName))
            {
                writer.WriteLine("# job file: point NAME E N [Z] [CODE], line NAME P1 [arc R left|right | through P] P2 ...");
                foreach (GCJobPoint point in points)
                {
                    NLLocation loc = point.Location;
                    string line = string.Join(" ", "point", point.Name, Text(loc.x), Text(loc.y));
                    if (!NLConstants.IsMissingValue(loc.z))
                    {
                        line += " " + Text(loc.z);
                    }
                    if (!string.IsNullOrEmpty(point.Code))
                    {
                        line += " " + point.Code;
                    }
                    writer.WriteLine(line);
                }
                foreach (GCJobPolyline polyline in polylines)
                {
                    writer.WriteLine("line " + polyline.Name + " " + polyline.Path);
                }
            }
        }

        public string GetNextAvailablePointName()
        {
            int number = 1;
            foreach (GCJobPoint point in points)
            {
                int taken;
                if (int.TryParse(point.Name, NumberStyles.None, CultureInfo.InvariantCulture, out taken) && taken >= number)
                {
                    number = taken + 1;
                }
            }
            return number.ToString(CultureInfo.InvariantCulture);
        }

        public IGCPoint CreateJobPoint(NLLocation location, string name)
        {
            GCJobPoint point = new GCJobPoint(name, location, null);
            AddPoint(point);
            return point;
        }

        /// <summary>The job point of that name, or null.</summary>
        public GCJobPoint GetPoint(string name)
        {
            return points.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>The job line of that name, or null.</summary>
        public GCJobPolyline GetPolyline(string name)
        {
            return polylines.FirstOrDefault(p => p.Name == name);
        }

        private void AddPoint(GCJobPoint point)
        {
            if (GetPoint(point.Name) != null)
            {
                throw new FormatException("a point named " + point.Name + " is already in the job");
            }
            points.Add(point);
        }

        private void AddPolyline(GCJobPolyline polyline)
        {
            if (GetPolyline(polyline.Name) != null)
            {
                throw new FormatException("a line named " + polyline.Name + " is already in the job");
            }
            polylines.Add(polyline);
        }

        private IGCPoint RequirePoint(string name)
        {
            GCJobPoint point = GetPoint(name);
            if (point == null)
            {
                throw new FormatException("no point named " + name);
            }
            return point;
        }

        private static bool TryNumber(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static double Number(string text)
        {
            double value;
            if (!TryNumber(text, out value))
            {
                throw new FormatException("not a number: " + text);
            }
            return value;
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
