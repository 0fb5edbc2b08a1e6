using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.Notelib;
using static Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// The roads and templates of the job, from their records in the job file (azimuths as grid
    /// azimuths in degrees, grades and slopes in percent):
    /// "hal ROAD pob STATION E N | pi E N [RADIUS] | line AZIMUTH LENGTH | arc AZIMUTH LENGTH RADIUS left|right",
    /// "val ROAD STATION Z", "template NAME left|right NODE WIDTH GRADE … [cut PERCENT] [fill PERCENT]"
    /// and "templatestation ROAD STATION TEMPLATE".
    /// </summary>
    public class ProRoadDocument
    {
        private readonly List<ProRoad> roads = new List<ProRoad>();
        private readonly List<ProTemplate> templates = new List<ProTemplate>();
        private readonly Dictionary<string, IGCXSection> sections = new Dictionary<string, IGCXSection>();
        private readonly Action save;

        /// <param name="save">Writes the job file that holds the roads.</param>
        public ProRoadDocument(Action save)
        {
            this.save = save;
        }

        /// <summary>The surface library's context of the roads' surface model: -1 while none is made.</summary>
        public int ContextId { get; private set; } = -1;

        public IEnumerable<ProRoad> Roads
        {
            get { return roads; }
        }

        /// <summary>The road of that name, or null.</summary>
        public ProRoad GetRoad(string name)
        {
            return roads.FirstOrDefault(r => r.Name == name);
        }

        /// <summary>The road of that name, added when there is none.</summary>
        public ProRoad GetOrAddRoad(string name)
        {
            ProRoad road = GetRoad(name);
            if (road == null)
            {
                road = new ProRoad(this, name, roads.Count + 1);
                roads.Add(road);
            }
            return road;
        }

        /// <exception cref="FormatException">The job has no template of that name.</exception>
        public ProTemplate RequireTemplate(string name)
        {
            ProTemplate template = templates.FirstOrDefault(t => t.Name == name);
            if (template == null)
            {
                throw new FormatException("no template named " + name);
            }
            return template;
        }

        public void Clear()
        {
            roads.Clear();
            templates.Clear();
            ResetCrossSectionCache();
        }

        /// <summary>Writes the job file.</summary>
        public void SaveRoadFile()
        {
            save();
        }

        /// <summary>Drops the sections computed so far, so that they are computed again from the roads.</summary>
        public void ResetCrossSectionCache()
        {
            sections.Clear();
        }

        /// <summary>The road's section at the station, computed once until the cache is reset.</summary>
        public IGCXSection GetXSection(ProRoadingAlignment alignment, ProRoad road, double station, bool withTies)
        {
            string key = string.Join(" ", road.Name, Text(station), withTies);
            IGCXSection section;
            if (!sections.TryGetValue(key, out section))
            {
                section = RoadXSection.Create(alignment, road, station, withTies);
                sections.Add(key, section);
            }
            return section;
        }

        /// <summary>
        /// Appends keyed-in elements at the road's end (a new road for a new name); the grade
        /// breaks' stations count from the POB.
        /// </summary>
        public void AddElements(string roadName, IEnumerable<IHalElement> halElements, IEnumerable<IValElement> valElements)
        {
            ProRoad road = GetOrAddRoad(roadName);
            double start = road.StartStation;
            road.HalElements.AddRange(halElements);
            foreach (IValElement element in valElements ?? Enumerable.Empty<IValElement>())
            {
                road.AddValElement(new ValPIGradeBreak(start + element.Station, element.Elevation));
            }
            ResetCrossSectionCache();
        }

        /// <summary>Reads a road or template record; false when the record is of another kind.</summary>
        public bool ReadRecord(string[] fields)
        {
            switch (fields[0])
            {
                case "hal":
                    ReadHal(fields);
                    return true;
                case "val":
                    Check(fields.Length == 4, "a val record is: val ROAD STATION Z");
                    GetOrAddRoad(fields[1]).AddValElement(new ValPIGradeBreak(Number(fields[2]), Number(fields[3])));
                    return true;
                case "template":
                    ReadTemplate(fields);
                    return true;
                case "templatestation":
                    Check(fields.Length == 4, "a templatestation record is: templatestation ROAD STATION TEMPLATE");
                    GetOrAddRoad(fields[1]).TemplateStations[Number(fields[2])] = fields[3];
                    return true;
                default:
                    return false;
            }
        }

        private void ReadHal(string[] fields)
        {
            const string usage = "a hal record is: hal ROAD pob STATION E N | pi E N [RADIUS] | line AZIMUTH LENGTH | arc AZIMUTH LENGTH RADIUS left|right";
            Check(fields.Length >= 3, usage);
            ProRoad road = GetOrAddRoad(fields[1]);
            IHalElement element;
            switch (fields[2])
            {
                case "pob":
                    Check(fields.Length == 6 && road.HalElements.Count == 0, usage + " (one pob, first)");
                    element = new HalPOBElement(Number(fields[3]), Number(fields[5]), Number(fields[4]));
                    break;
                case "pi":
                    Check(fields.Length == 5 || fields.Length == 6, usage);
                    element = fields.Length == 6 ? new HalPIArc(Number(fields[4]), Number(fields[3]), Number(fields[5])) : new HalPILine(Number(fields[4]), Number(fields[3]));
                    break;
                case "line":
                    Check(fields.Length == 5, usage);
                    element = new HalSegmentLine(AngleOfAzimuth(Number(fields[3])), Number(fields[4]));
                    break;
                case "arc":
                    Check(fields.Length == 7 && (fields[6] == "left" || fields[6] == "right"), usage);
                    element = new HalSegmentArc(AngleOfAzimuth(Number(fields[3])), Number(fields[4]), Number(fields[5]),
                        fields[6] == "left" ? CurveDirection.Left : CurveDirection.Right);
                    break;
                default:
                    throw new FormatException(usage);
            }
            Check(fields[2] == "pob" || road.HalElements.Count > 0, "road " + road.Name + " starts with its pob");
            road.HalElements.Add(element);
        }

        private void ReadTemplate(string[] fields)
        {
            const string usage = "a template record is: template NAME left|right NODE WIDTH GRADE ... [cut PERCENT] [fill PERCENT]";
            Check(fields.Length >= 3 && (fields[2] == "left" || fields[2] == "right"), usage);
            ProTemplate template = templates.FirstOrDefault(t => t.Name == fields[1]);
            if (template == null)
            {
                template = new ProTemplate(fields[1]);
                templates.Add(template);
            }
            ProTemplateSide side = fields[2] == "left" ? template.Left : template.Right;
            int i = 3;
            for (; i + 2 < fields.Length && fields[i] != "cut" && fields[i] != "fill"; i += 3)
            {
                side.NodeNames.Add(fields[i]);
                side.Widths.Add(Number(fields[i + 1]));
                side.Grades.Add(Number(fields[i + 2]));
            }
            for (; i + 1 < fields.Length; i += 2)
            {
                Check(fields[i] == "cut" || fields[i] == "fill", usage);
                if (fields[i] == "cut")
                {
                    side.CutPercent = Number(fields[i + 1]);
                }
                else
                {
                    side.FillPercent = Number(fields[i + 1]);
                }
            }
            Check(i == fields.Length, usage);
        }

        /// <summary>Writes the road and template records.</summary>
        public void Write(TextWriter writer)
        {
            foreach (ProTemplate template in templates)
            {
                WriteSide(writer, template.Name, "left", template.Left);
                WriteSide(writer, template.Name, "right", template.Right);
            }
            foreach (ProRoad road in roads)
            {
                foreach (IHalElement element in road.HalElements)
                {
                    writer.WriteLine("hal {0} {1}", road.Name, HalText(element));
                }
                foreach (IValElement element in road.ValElements)
                {
                    writer.WriteLine("val {0} {1} {2}", road.Name, Text(element.Station), Text(element.Elevation));
                }
                foreach (KeyValuePair<double, string> station in road.TemplateStations.Where(s => s.Value != null))
                {
                    writer.WriteLine("templatestation {0} {1} {2}", road.Name, Text(station.Key), station.Value);
                }
            }
        }

        private static void WriteSide(TextWriter writer, string name, string sideName, ProTemplateSide side)
        {
            string line = "template " + name + " " + sideName;
            for (int k = 0; k < side.NodeNames.Count; k++)
            {
                line += string.Join(" ", string.Empty, side.NodeNames[k], Text(side.Widths[k]), Text(side.Grades[k]));
            }
            line += side.CutPercent.HasValue ? " cut " + Text(side.CutPercent.Value) : string.Empty;
            writer.WriteLine(line + (side.FillPercent.HasValue ? " fill " + Text(side.FillPercent.Value) : string.Empty));
        }

        private static string HalText(IHalElement element)
        {
            HalPOBElement pob = element as HalPOBElement;
            HalPILine pi = element as HalPILine;
            HalPIArc piArc = element as HalPIArc;
            HalSegmentLine line = element as HalSegmentLine;
            HalSegmentArc arc = element as HalSegmentArc;
            if (pob != null)
            {
                return string.Join(" ", "pob", Text(pob.Station), Text(pob.East), Text(pob.North));
            }
            if (pi != null)
            {
                return string.Join(" ", "pi", Text(pi.East), Text(pi.North)) + (piArc != null ? " " + Text(piArc.Radius) : string.Empty);
            }
            string text = string.Join(" ", arc != null ? "arc" : "line", Text(AzimuthOfAngle(line.Azimuth)), Text(line.Length));
            return arc != null ? string.Join(" ", text, Text(arc.Radius), arc.Direction == CurveDirection.Left ? "left" : "right") : text;
        }

        /// <summary>The direction of the grid azimuth in degrees.</summary>
        private static double AngleOfAzimuth(double degrees)
        {
            return NLMath.GridAzimuth(degrees * Math.PI / 180.0);
        }

        /// <summary>The grid azimuth in degrees of the direction, rounded to the micro-degree.</summary>
        private static double AzimuthOfAngle(double angle)
        {
            double degrees = Math.Round(NLMath.GridAzimuth(angle) * 180.0 / Math.PI, 6);
            return degrees >= 360.0 ? degrees - 360.0 : degrees;
        }

        private static void Check(bool condition, string message)
        {
            if (!condition)
            {
                throw new FormatException(message);
            }
        }
    }
}
