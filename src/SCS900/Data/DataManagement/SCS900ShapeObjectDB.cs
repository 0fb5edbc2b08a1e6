using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// The job database: the points and lines of the open job file, which it loads and writes
    /// back. The file is plain text, one record a line, fields separated by white space, '#'
    /// starting a comment: "point NAME E N [Z] [CODE]" and "line NAME P1 [SHAPE] P2 …", where the
    /// shape of a segment is straight when not given, "arc RADIUS left|right" for an arc that
    /// turns that way (the shorter one), or "through P" for the arc through point P. The
    /// attributes that jobs write follow as "attribute point|line NAME KEY VALUE…".
    /// </summary>
    public class SCS900ShapeObjectDB : IShapeObjectDB, IGCJobDocument
    {
        private readonly GCVclDocument vclDocument = new GCVclDocument();
        private readonly InspectionDataManager inspections = new InspectionDataManager();
        private readonly ProRoadDocument roadDocument;
        private IGCAlignment workingAlignment;

        private static readonly SCS900ShapeObjectDB instance = new SCS900ShapeObjectDB();

        private readonly List<GCJobPoint> points = new List<GCJobPoint>();
        private readonly List<GCJobPolyline> polylines = new List<GCJobPolyline>();

        public SCS900ShapeObjectDB()
        {
            roadDocument = new ProRoadDocument(Save);
        }

        public static SCS900ShapeObjectDB Instance
        {
            get { return instance; }
        }

        /// <summary>The utility design of the job.</summary>
        public GCVclDocument VclDocument
        {
            get { return vclDocument; }
        }

        /// <summary>The inspections of the job.</summary>
        public InspectionDataManager InspectionDataManager
        {
            get { return inspections; }
        }

        public uint AddInspectionCriteriaCollection(JOB_VCL_OBJ_REF objectRef, string objectType, string networkType)
        {
            return inspections.AddInspectionCriteriaCollection(objectRef, objectType, networkType);
        }

        public uint AddInspectionCriterion(uint collectionId, Guid criterionGuid, string question)
        {
            return inspections.AddInspectionCriterion(collectionId, criterionGuid, question);
        }

        /// <summary>The design surface's TTM file, as the design record names it beside the job; null when there is none.</summary>
        public string DesignFile { get; set; }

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
            vclDocument.Clear();
            inspections.Clear();
            roadDocument.Clear();
            workingAlignment = null;
            DesignFile = null;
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
                string[] fields = Fields(raw);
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

        /// <summary>The fields of a line of text: the words separated by white space, before any '#'.</summary>
        public static string[] Fields(string line)
        {
            int hash = line.IndexOf('#');
            return (hash >= 0 ? line.Substring(0, hash) : line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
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
                case "attribute":
                    ReadAttribute(fields);
                    break;
                case "inspection":
                    inspections.ReadRecord(fields);
                    break;
                case "design":
                    if (fields.Length != 2)
                    {
                        throw new FormatException("a design record is: design FILE");
                    }
                    DesignFile = fields[1];
                    break;
                default:
                    if (!vclDocument.ReadRecord(fields) && !roadDocument.ReadRecord(fields))
                    {
                        throw new FormatException("unknown record: " + fields[0]);
                    }
                    break;
            }
        }

        private void ReadAttribute(string[] fields)
        {
            if (fields.Length < 4 || (fields[1] != "point" && fields[1] != "line"))
            {
                throw new FormatException("an attribute record is: attribute point|line NAME KEY VALUE…");
            }
            bool isPoint = fields[1] == "point";
            ShapeAttributeMap attributes = isPoint ? RequirePoint(fields[2]).Attributes : RequirePolyline(fields[2]).Attributes;
            ShapeAttribute key = ShapeAttribute.Find(isPoint ? typeof(PointAttributes) : typeof(PolylineAttributes), fields[3]);
            if (key == null)
            {
                throw new FormatException("no " + fields[1] + " attribute " + fields[3]);
            }
            attributes[key] = ParseValue(key.ClassType, string.Join(" ", fields, 4, fields.Length - 4));
        }

        /// <summary>
        /// Reads a value of the type from the text that ValueText writes: a record of fields as
        /// "field=value" pairs, an array as its items' texts, the others as their plain text.
        /// </summary>
        private static object ParseValue(Type type, string text)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                string[] items = text.Length == 0 ? new string[0] : text.Split(' ');
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(ParseValue(type.GetElementType(), Uri.UnescapeDataString(items[i])), i);
                }
                return array;
            }
            MethodInfo parse = type.GetMethod("Parse", new[] { typeof(string) });
            if (parse != null)
            {
                return parse.Invoke(null, new object[] { text });
            }
            object record = Activator.CreateInstance(type);
            foreach (string pair in text.Split(' '))
            {
                int equals = pair.IndexOf('=');
                FieldInfo field = equals > 0 ? type.GetField(pair.Substring(0, equals)) : null;
                if (field == null)
                {
                    throw new FormatException("no field " + pair + " in " + type.Name);
                }
                field.SetValue(record, ParseValue(field.FieldType, Uri.UnescapeDataString(pair.Substring(equals + 1))));
            }
            return record;
        }

        /// <summary>A value's text, as ParseValue reads it.</summary>
        private static string ValueText(object value)
        {
            Type type = value.GetType();
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            if (value is double)
            {
                return Text((double)value);
            }
            if (type.IsArray)
            {
                return string.Join(" ", ((Array)value).Cast<object>().Select(item => Uri.EscapeDataString(ValueText(item))));
            }
            if (type == typeof(string) || type.IsEnum || type.IsPrimitive || type.GetMethod("Parse", new[] { typeof(string) }) != null)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return string.Join(" ", type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(field => field.Name + "=" + Uri.EscapeDataString(ValueText(field.GetValue(value) ?? string.Empty))));
        }

        private static void WriteAttributes(TextWriter writer, string kind, string name, ShapeAttributeMap attributes)
        {
            foreach (KeyValuePair<ShapeAttribute, object> attribute in attributes)
            {
                writer.WriteLine("attribute {0} {1} {2} {3}", kind, name, attribute.Key.Name, ValueText(attribute.Value));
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
            NLLocation centre = middle.Traverse2D(azimuth + (left ? Math.PI / 2.0 : -Math.PI / 2.0), Math.Sqrt(radius * radius - halfChord * halfChord));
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
                vclDocument.Write(writer);
                roadDocument.Write(writer);
                foreach (GCJobPoint point in points)
                {
                    WriteAttributes(writer, "point", point.Name, point.Attributes);
                }
                foreach (GCJobPolyline polyline in polylines)
                {
                    WriteAttributes(writer, "line", polyline.Name, polyline.Attributes);
                }
                inspections.Write(writer);
                if (DesignFile != null)
                {
                    writer.WriteLine("design " + DesignFile);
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

        /// <summary>
        /// The name if no job point has it, else the next free one made by counting up its
        /// trailing number ("P9" gives "P10", "A" gives "A1"); with no name, the next free number.
        /// </summary>
        public string GetNextAvailablePointName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return GetNextAvailablePointName();
            }
            while (GetPointByName(name) != null)
            {
                int digits = name.Length;
                while (digits > 0 && char.IsDigit(name[digits - 1]))
                {
                    digits--;
                }
                long number = digits < name.Length ? long.Parse(name.Substring(digits), CultureInfo.InvariantCulture) + 1 : 1;
                name = name.Substring(0, digits) + number.ToString(CultureInfo.InvariantCulture);
            }
            return name;
        }

        public IGCPoint CreateJobPoint(NLLocation location, string name)
        {
            GCJobPoint point = new GCJobPoint(name, location, null);
            AddPoint(point);
            return point;
        }

        public IShapeAttributeMap CreateAttributeMap(IGCShapeObject shapeObject)
        {
            return new ShapeAttributeMap(Attributes(shapeObject));
        }

        public void SetAttributeValues(IGCShapeObject shapeObject, IShapeAttributeMap attributes)
        {
            ShapeAttributeMap values = new ShapeAttributeMap(attributes);
            // A point's name is its own, not an attribute that is kept.
            values[PointAttributes.Name] = null;
            GCJobPoint point = shapeObject as GCJobPoint;
            if (point != null)
            {
                point.Attributes = values;
            }
            else
            {
                ((GCJobPolyline)shapeObject).Attributes = values;
            }
        }

        private static ShapeAttributeMap Attributes(IGCShapeObject shapeObject)
        {
            GCJobPoint point = shapeObject as GCJobPoint;
            GCJobPolyline polyline = shapeObject as GCJobPolyline;
            if (point == null && polyline == null)
            {
                throw new ArgumentException("not a job point or line", "shapeObject");
            }
            return point != null ? point.Attributes : polyline.Attributes;
        }

        /// <summary>A new line, not in the job until it is added, under the next free line name.</summary>
        public IGCPolyline CreateJobPolyline()
        {
            int number = 1;
            while (GetPolyline("L" + number.ToString(CultureInfo.InvariantCulture)) != null)
            {
                number++;
            }
            return new GCJobPolyline("L" + number.ToString(CultureInfo.InvariantCulture));
        }

        public void AddJobPolyline(IGCPolyline polyline)
        {
            AddPolyline((GCJobPolyline)polyline);
        }

        /// <summary>
        /// A straight segment for the line between two of its points; with linkPoints it holds the
        /// points themselves, else copies of their locations.
        /// </summary>
        public IGCSegment CreateLineSegment(IGCPolyline polyline, IGCPoint point1, IGCPoint point2, bool linkPoints)
        {
            return linkPoints
                ? new NLLineSegment(point1, point2, false, 0.0, 0.0)
                : new NLLineSegment(point1.Location, point2.Location, false, 0.0, 0.0);
        }

        /// <summary>
        /// The job's lines of the kinds in the type mask (StaticObjectType) with a point within
        /// the extents: the outer boundary lines for Alignment, the breaklines for the surface
        /// kinds; a mask with any other bit takes every line.
        /// </summary>
        public IEnumerable<IGCPolyline> GetPolylines(NLExtents extents, uint objectTypes)
        {
            const uint named = StaticObjectType.Alignment | StaticObjectType.SurfaceBreaklines | StaticObjectType.SurfaceInterpolationLines;
            return polylines.Where(line => ((objectTypes & ~named) != 0
                    || ((objectTypes & StaticObjectType.Alignment) != 0 && Equals(line[PolylineAttributes.DataGroup], jobDataGroup.eProCogoOuterBoundaryLine))
                    || ((objectTypes & (named & ~StaticObjectType.Alignment)) != 0 && Equals(line[PolylineAttributes.DataGroup], jobDataGroup.eProCogoBreakline)))
                && Enumerable.Range(0, line.PointCount).Any(i => extents.Contains(line.GetPoint(i).Location))).ToList();
        }

        /// <summary>The job's points within the extents; the type mask takes every point.</summary>
        public IEnumerable<IGCPoint> GetAllPoints(NLExtents extents, uint objectTypes)
        {
            return points.Where(point => extents.Contains(point.Location)).ToList();
        }

        /// <summary>True when the segment between the locations crosses a segment (its chord) of a job line.</summary>
        public bool SegmentLinesCrossed(NLLocation start, NLLocation end)
        {
            return polylines.Any(line => Enumerable.Range(0, line.SegmentCount).Select(line.GetSegment)
                .Any(segment => NLMath.SegmentsCrossH(start, end, segment.Point1.Location, segment.Point2.Location)));
        }

        /// <summary>The path of a file of that name beside the job file.</summary>
        public string PathBesideJob(string file)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FileName)), file);
        }

        /// <summary>The design surface the design record names, or null when there is none or its file cannot be read.</summary>
        public IDesignSurface GetDesignSurface()
        {
            // A road selected as the working alignment is the design.
            if (workingAlignment is IDesignSurface)
            {
                return (IDesignSurface)workingAlignment;
            }
            try
            {
                return DesignFile == null ? null : new TTMDesignSurface(PathBesideJob(DesignFile));
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>True, with the line, when the point is a vertex of a job line.</summary>
        public bool IsPointOnLine(IGCPoint point, out IGCPolyline polyline)
        {
            polyline = polylines.FirstOrDefault(line => HasVertex(line, point));
            return polyline != null;
        }

        private static bool HasVertex(IGCPolyline line, IGCPoint point)
        {
            return Enumerable.Range(0, line.PointCount).Any(i => line.GetPoint(i) == point);
        }

        /// <summary>
        /// Removes the line from the job; with deletePoints, its points too, but for those that
        /// another line still runs through. Each point removed is handed to pointDeleted, when
        /// given.
        /// </summary>
        public void DeletePolyline(IGCPolyline polyline, bool deletePoints, Action<IGCPoint> pointDeleted)
        {
            polylines.Remove((GCJobPolyline)polyline);
            if (!deletePoints)
            {
                return;
            }
            foreach (IGCPoint point in Enumerable.Range(0, polyline.PointCount).Select(polyline.GetPoint).Distinct().ToList())
            {
                IGCPolyline other;
                if (!IsPointOnLine(point, out other) && points.Remove((GCJobPoint)point) && pointDeleted != null)
                {
                    pointDeleted(point);
                }
            }
        }

        /// <summary>Removes the points from the job.</summary>
        public void DeletePoints(IEnumerable<IGCPoint> deleted)
        {
            foreach (IGCPoint point in deleted)
            {
                points.Remove((GCJobPoint)point);
            }
        }

        /// <summary>
        /// Removes a point from the job and from the lines through it, whose segments on either
        /// side of it become one; a line left with one point goes too.
        /// </summary>
        public void DeleteLinePoint(IGCPoint point)
        {
            for (int i = polylines.Count - 1; i >= 0; i--)
            {
                if (HasVertex(polylines[i], point))
                {
                    GCJobPolyline rest = polylines[i].WithoutPoint(point);
                    if (rest.SegmentCount > 0)
                    {
                        polylines[i] = rest;
                    }
                    else
                    {
                        polylines.RemoveAt(i);
                    }
                }
            }
            points.Remove((GCJobPoint)point);
        }

        public ProRoadDocument GetRoadDoc()
        {
            return roadDocument;
        }

        /// <summary>The alignment selected last, or null.</summary>
        public IGCAlignment GetWorkingAlignment()
        {
            return workingAlignment;
        }

        public IGCAlignment SelectWorkingAlignment(IGCPolyline polyline)
        {
            ProRoadPolyline centreLine = polyline as ProRoadPolyline;
            workingAlignment = polyline == null ? null
                : centreLine != null ? new ProRoadingAlignment(centreLine.Road, centreLine)
                : (IGCAlignment)new SCS900PolyAlignment(polyline);
            return workingAlignment;
        }

        /// <summary>The job point of that name, or null.</summary>
        public GCJobPoint GetPointByName(string name)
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
            if (GetPointByName(point.Name) != null)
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

        private GCJobPolyline RequirePolyline(string name)
        {
            GCJobPolyline polyline = GetPolyline(name);
            if (polyline == null)
            {
                throw new FormatException("no line named " + name);
            }
            return polyline;
        }

        private GCJobPoint RequirePoint(string name)
        {
            GCJobPoint point = GetPointByName(name);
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

        internal static double Number(string text)
        {
            double value;
            if (!TryNumber(text, out value))
            {
                throw new FormatException("not a number: " + text);
            }
            return value;
        }

        internal static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
