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
    /// starting a comment: "point NAME E N [Z] [CODE]" and "line NAME P1 P2 …".
    /// </summary>
    public class SCS900ShapeObjectDB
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
                        throw new FormatException("a line record is: line NAME P1 P2 …");
                    }
                    AddPolyline(new GCJobPolyline(fields[1], fields.Skip(2).Select(RequirePoint)));
                    break;
                default:
                    throw new FormatException("unknown record: " + fields[0]);
            }
        }

        /// <summary>
        /// Writes the job back to its file.
        /// </summary>
        public void Save()
        {
            using (StreamWriter writer = new StreamWriter(FileName))
            {
                writer.WriteLine("# job file: point NAME E N [Z] [CODE], line NAME P1 P2 ...");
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
                    IEnumerable<string> names = Enumerable.Range(0, polyline.PointCount).Select(i => polyline.GetPoint(i).Name);
                    writer.WriteLine("line " + polyline.Name + " " + string.Join(" ", names));
                }
            }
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
