/*
 * The road commands register through AddCommand and share alignmentSelection. "road" and
 * "templates" load a road's centre line into a selection model, and later commands read it back
 * through RoadSelection or a cast, as the road catch staking does. "template" steps through or
 * removes template stations on a RoadTemplateSelectionModel, after first offering its words to
 * EditTemplate. "keyin" turns job polylines into HAL elements, and optionally VAL elements,
 * appended to a road, then saves the job and prints the road's stored records. "profile" lists the
 * VAL grade breaks. Bad input raises CommandException, whose text gives the expected usage.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The road commands: a road selected with its section at the station, its template
    /// stations, roads keyed in from job lines, and a road's profile.
    /// </summary>
    public partial class CommandShell
    {
        private void AddRoadCommands()
        {
            AddCommand("road", "road NAME", "selects the road: its stations and its section at the station", SelectRoad);
            AddCommand("xsection", "xsection", "the selected road's section map objects, in section coordinates", args => PrintXSectionMap());
            AddCommand("templates", "templates NAME", "selects the road (with a VAL) to go through its template stations", SelectTemplates);
            AddCommand("template", "template next | template prev | template remove | template edit | copy left|right | undo | save [NAME] | import NAME | export NAME",
                "moves to the next or previous template station, removes the template station here, or edits the template here", Template);
            AddCommand("keyin", "keyin ROAD pi|segments LINE ... [val]", "adds the lines to the road's end, by PIs or segments, with their elevations as its VAL", KeyIn);
            AddCommand("profile", "profile ROAD", "the road's VAL: the station and elevation of each grade break", Profile);
        }

        private ProRoad Road(string name)
        {
            // A missing road becomes an error here, so callers of Road never receive null.
            ProRoad road = db.GetRoadDoc().GetRoad(name);
            if (road == null)
            {
                throw new CommandException("no road named " + name);
            }
            return road;
        }

        /// <summary>Selects the road's centre line in the road model, and prints its stations and section.</summary>
        private void StartRoad(RoadSelectionModel model, string[] args, string usage)
        {
            // Exactly one word, the road's name, is accepted; the caller supplies the usage text.
            if (args.Length != 1)
            {
                throw new CommandException(usage);
            }
            NLSmartString errorMsg;
            // AddNewLine's result and message go to Require, with "road NAME is refused" as the
            // text for a refusal; the selection and last model are set after this check.
            Require(model.AddNewLine(Road(args[0]).CentreLine(), out errorMsg), errorMsg, "road " + args[0] + " is refused");
            alignmentSelection = model;
            lastModel = model;
            output.WriteLine("start station {0}  end station {1}", StationText(model.Alignment.StartStationPoint.Station), StationText(model.Alignment.EndStationPoint.Station));
        }

        private void SelectRoad(string[] args)
        {
            // A fresh RoadSelectionModel each time, so selecting a road replaces any earlier road
            // or template selection.
            StartRoad(new RoadSelectionModel { ShapeObjectDB = db }, args, "road takes a road's name");
            PrintStation();
        }

        private RoadSelectionModel RoadSelection()
        {
            RoadSelectionModel model = alignmentSelection as RoadSelectionModel;
            if (model == null)
            {
                throw new CommandException("select a road first (road NAME)");
            }
            return model;
        }

        /// <summary>The road's section at the station: each node's offset and elevation, and the ties.</summary>
        private void PrintRoadSection(RoadSelectionModel model)
        {
            RoadTemplateSelectionModel templates = model as RoadTemplateSelectionModel;
            if (templates != null)
            {
                // Template information is refreshed at the current station before it is printed,
                // along with flags for a previous or next template station.
                templates.UpdateTemplateInfo(templates.StationPoint);
                output.WriteLine("templates: {0}{1}{2}", templates.TemplateInfo, templates.HasPrevTemplate ? "  (previous)" : string.Empty, templates.HasNextTemplate ? "  (next)" : string.Empty);
            }
            IGCXSection section = model.GetXSection();
            // The first polyline's point names label the nodes by index, so its i-th point must
            // match the i-th node, and an unnamed point prints "CL". First() throws if the section
            // has no polylines.
            IGCPolyline surface = section.GetPolylines(uint.MaxValue).First();
            List<NLLocation> nodes = RoadXSection.Nodes(section).ToList();
            for (int i = 0; i < nodes.Count; i++)
            {
                output.WriteLine("  {0,-6} offset {1}  elevation {2}", surface.GetPoint(i).Name ?? "CL",
                    ValueText(DoubleFormatTypes.Offset, nodes[i].x), ValueText(DoubleFormatTypes.Elevation, nodes[i].y));
            }
            // Only cut/fill ties are listed; other slope kinds in the section are skipped.
            foreach (CutFillXSectionSlope tie in section.GetSlopes(uint.MaxValue).OfType<CutFillXSectionSlope>())
            {
                output.WriteLine("  tie {0}: cut {1}  fill {2}", tie.IsLeftDirection() ? "left" : "right", SlopeText(tie.CutSlope), SlopeText(tie.FillSlope));
            }
        }

        private static NLSmartString SlopeText(IXSectionSlope slope)
        {
            SingleNodeXSectionSlope single = slope as SingleNodeXSectionSlope;
            // Only single-node slopes have one grade to show; any other slope prints "-".
            return single == null ? NLSmartString.FromFixedText("-") : ValueText(DoubleFormatTypes.Slope, single.Slope);
        }

        private void PrintXSectionMap()
        {
            RoadSelectionModel model = RoadSelection();
            lastModel = model;
            PrintMapObjects(model.GetXSectionMapObjects(ui));
            // The catch point's helper prints only while RoadCatchPosition is the position
            // handler.
            PrintRoadStakeXSection();
            PrintRoadCatchXSection();
            PrintRoadSurfaceXSection();
        }

        private void SelectTemplates(string[] args)
        {
            RoadTemplateSelectionModel model = new RoadTemplateSelectionModel(new KeyInRoadTemplateEditor(db.GetRoadDoc()), db) { CurrentMapControl = new MapPanel() };
            StartRoad(model, args, "templates takes a road's name");
            StationPoint stationPoint = null;
            string templateName = null;
            // Walks the template stations: the first one, then each next one after the previous,
            // until the alignment returns false.
            bool found = model.Alignment.GetFirstTemplateStation(ref stationPoint, ref templateName);
            for (; found; found = model.Alignment.GetNextTemplateStation(stationPoint, ref stationPoint, ref templateName))
            {
                output.WriteLine("template station {0}  {1}", StationText(stationPoint.Station), templateName);
            }
            PrintStation();
        }

        private void Template(string[] args)
        {
            RoadTemplateSelectionModel model = alignmentSelection as RoadTemplateSelectionModel;
            if (model == null)
            {
                throw new CommandException("select a road's templates first (templates NAME)");
            }
            // EditTemplate gets the first chance at the arguments; only when it returns false are
            // next, prev and remove handled here.
            if (args.Length > 0 && EditTemplate(args, model))
            {
                return;
            }
            if (args.Length != 1 || !new[] { "next", "prev", "remove" }.Contains(args[0]))
            {
                throw new CommandException("template takes next, prev or remove");
            }
            lastModel = model;
            // Each call returns false when there is no station to move to or none here to remove,
            // and that becomes the error below.
            bool done = args[0] == "next" ? model.GoToNextTemplateStation()
                : args[0] == "prev" ? model.GoToPreviousTemplateStation()
                : model.RemoveTemplateStation();
            if (!done)
            {
                throw new CommandException(args[0] == "remove" ? "no template station here" : "no " + (args[0] == "next" ? "next" : "previous") + " template station");
            }
            PrintStation();
        }

        private void KeyIn(string[] args)
        {
            List<string> words = args.ToList();
            // A trailing "val" is stripped before the checks, so "keyin R pi L1 val" leaves R, pi
            // and L1.
            bool withVal = words.Count > 0 && words[words.Count - 1] == "val";
            if (withVal)
            {
                words.RemoveAt(words.Count - 1);
            }
            // At least one line name must follow the road name and the entry method.
            if (words.Count < 3 || (words[1] != "pi" && words[1] != "segments"))
            {
                throw new CommandException("keyin takes a road, pi or segments, and lines, then val for their elevations");
            }
            ProRoadDocument roads = db.GetRoadDoc();
            // A null road here means the lines start a new road.
            ProRoad road = roads.GetRoad(words[0]);
            HalSegmentEntryMethods method = words[1] == "pi" ? HalSegmentEntryMethods.PI : HalSegmentEntryMethods.Segments;
            List<IGCPolyline> lines = words.Skip(2).Select(name => (IGCPolyline)Polyline(name)).ToList();
            // The point of beginning is the existing road's first centre-line point. For a new
            // road keyed by segments, it is the first line's first point; for a new road keyed by
            // PIs, it is null.
            NLLocation pob = road != null ? road.CentreLine().GetPoint(0).Location
                : method == HalSegmentEntryMethods.Segments ? lines[0].GetPoint(0).Location : null;
            CreateRoadwayHalMapModel model = new CreateRoadwayHalMapModel(road, pob);
            NLSmartString errorMsg;
            foreach (IGCPolyline line in lines)
            {
                // Each line can be added only once; a repeat is refused with the "keyed in
                // already" text.
                Require(model.AddNewLine(line, out errorMsg), errorMsg, "line " + line.Name + " is refused: it is keyed in already");
            }
            if (withVal && !model.Contains3DLine())
            {
                throw new CommandException("val takes elevations from the lines, and none has any");
            }
            List<IHalElement> halElements;
            List<IValElement> valElements;
            model.ConvertNewLinesToElements(method, withVal, out halElements, out valElements);
            // Only a new road with a point of beginning gets a POB element at the front. Its
            // arguments are 0, then pob.y, then pob.x.
            if (road == null && pob != null)
            {
                halElements.Insert(0, new HalPOBElement(0.0, pob.y, pob.x));
            }
            roads.AddElements(words[0], halElements, valElements);
            // The job is saved before anything is reported, so the records printed below are the
            // stored ones.
            db.Save();
            lastModel = model;
            output.WriteLine("road {0}: {1} elements, {2} grade breaks added", words[0], halElements.Count, valElements == null ? 0 : valElements.Count);
            // The road as its records now stand in the job file.
            StringWriter records = new StringWriter();
            roads.Write(records);
            // The trailing space in the prefix keeps road "R1" from matching records of road
            // "R10".
            foreach (string record in records.ToString().Split('\n').Where(r => r.StartsWith("hal " + words[0] + " ") || r.StartsWith("val " + words[0] + " ")))
            {
                output.WriteLine("  " + record.TrimEnd());
            }
            // A fresh alignment is built from the road as it now stands, so the printed stations
            // include the added elements.
            ProRoadingAlignment alignment = new ProRoadingAlignment(Road(words[0]));
            output.WriteLine("start station {0}  end station {1}", StationText(alignment.StartStationPoint.Station), StationText(alignment.EndStationPoint.Station));
        }

        private void Profile(string[] args)
        {
            if (args.Length != 1)
            {
                throw new CommandException("profile takes a road's name");
            }
            CreateRoadwayValMapModel model = new CreateRoadwayValMapModel(Road(args[0]));
            // A null TangentPoints is treated as the road having no VAL.
            if (model.TangentPoints == null)
            {
                throw new CommandException("road " + args[0] + " has no VAL");
            }
            // One line per grade break, in the order of the dictionary's keys.
            foreach (StationPoint point in model.TangentPoints.Keys)
            {
                output.WriteLine("station {0}  elevation {1}", StationText(point.Station), ValueText(DoubleFormatTypes.Elevation, point.Point.z));
            }
        }
    }
}
