/*
 * Edits the road template at the selected road's station. StartTemplateEdit activates a
 * KeyInRoadTemplateEditor on the road document and wraps it in a CreateEditRoadTemplateModel,
 * keeping both in `templateEdit` and `templateKeyIn`. node, tie and the editing template
 * subcommands reach the model through TemplateEdit, which fails until an edit has started.
 * SaveTemplate writes the template into the road, deactivates the editor and clears
 * `templateEdit`. PrintTemplate lists nodes relative to the centre line in section coordinates.
 * Map prints the section objects of `lastModel`, whichever command set it.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The road template commands: the template at the selected road's station edited node by
    /// node, with its tie slopes, and saved into the road.
    /// </summary>
    public partial class CommandShell
    {
        /// <summary>The template being edited, with the road's template editor it saves through; null when none is.</summary>
        private CreateEditRoadTemplateModel templateEdit;
        /// <summary>
        /// Set together with templateEdit: import renames through it, and save deactivates it.
        /// </summary>
        private KeyInRoadTemplateEditor templateKeyIn;

        private void AddTemplateCommands()
        {
            // Set when the commands are registered, before any command runs.
            GCDocumentManager.Instance.Application = ui.Application;
            AddCommand("node", "node pick OFFSET ELEV | node next | node prev | node add NAME HOFFSET VOFFSET [left|right] | node delete",
                "picks or steps to a node of the template being edited, adds one beyond the picked node (out and up from it), or deletes it; "
                + "outside the editor, node next|prev moves a custom tie to the next or previous node of the section", Node);
            AddCommand("tie", "tie [CUT|- FILL|-]", "the tie slopes (percent, rising outward positive) of the picked node's side; alone, prints them", Tie);
        }

        private CreateEditRoadTemplateModel TemplateEdit()
        {
            if (templateEdit == null)
            {
                throw new CommandException("edit a template first (template edit)");
            }
            // The edited template becomes lastModel, so map section draws it.
            lastModel = templateEdit;
            return templateEdit;
        }

        /// <summary>The template subcommands that edit a template; false for the others.</summary>
        private bool EditTemplate(string[] args, RoadTemplateSelectionModel road)
        {
            // Other words return false and are left to the caller.
            string[] words = { "edit", "copy", "undo", "save", "import", "export" };
            if (!words.Contains(args[0]))
            {
                return false;
            }
            if (args[0] == "edit")
            {
                StartTemplateEdit(road);
                return true;
            }
            CreateEditRoadTemplateModel model = TemplateEdit();
            // named means exactly two words and not undo. The check rejects: more than two words;
            // undo with a name; copy, import or export without one. Note that && binds tighter
            // than ||. So undo x fails, while save and save NAME both pass.
            bool named = args.Length == 2 && args[0] != "undo";
            if (args.Length != 1 && !named || (args[0] == "copy" || args[0] == "import" || args[0] == "export") && !named)
            {
                throw new CommandException("template takes edit, copy left|right, undo, save [NAME], import NAME or export NAME");
            }
            switch (args[0])
            {
                case "copy":
                    // left copies the left side onto the right; right copies the right side onto
                    // the left.
                    if (Choose(args[1], "left", true, "right", false))
                    {
                        model.CopyLeftSideToRightSide();
                    }
                    else
                    {
                        model.CopyRightSideToLeftSide();
                    }
                    break;
                case "undo":
                    model.Undo();
                    break;
                case "save":
                    // Without a name the current template name is used. save returns here without
                    // PrintTemplate, because saving ends the edit and prints the station instead.
                    SaveTemplate(model, road, named ? args[1] : model.CurrentTemplateName);
                    return true;
                case "import":
                    // The template must exist in the road document, and the editor's name follows
                    // it, before the section is imported.
                    db.GetRoadDoc().RequireTemplate(args[1]);
                    templateKeyIn.UpdateTemplateName(args[1]);
                    model.ImportTemplateXSection(args[1]);
                    break;
                // Only export reaches this branch; it writes the template under args[1] and saves
                // the job.
                default:
                    model.ExportTemplate(args[1]);
                    db.Save();
                    output.WriteLine("template {0} saved", args[1]);
                    break;
            }
            PrintTemplate(model);
            return true;
        }

        /// <summary>Edits the template at the road's station: its own template, or the centre line node alone.</summary>
        private void StartTemplateEdit(RoadTemplateSelectionModel road)
        {
            // Template info is refreshed at the station before the editor is activated for it.
            road.UpdateTemplateInfo(road.StationPoint);
            ProRoadingAlignment alignment = (ProRoadingAlignment)road.Alignment;
            KeyInRoadTemplateEditor keyIn = new KeyInRoadTemplateEditor(db.GetRoadDoc());
            // A false result is reported as the road missing from the job.
            if (!keyIn.Activate(alignment.RoadID, alignment.HalID, road.StationPoint.Station))
            {
                throw new CommandException("the road is not in the job");
            }
            CreateEditRoadTemplateModel model = new CreateEditRoadTemplateModel(road, new MapPanel(), keyIn);
            // Selection events arrive as plan locations and are turned into section taps by
            // PickNode.
            model.OnNewSelectedNode += location => PickNode(model, location);
            templateEdit = model;
            templateKeyIn = keyIn;
            lastModel = model;
            output.WriteLine("template {0} at station {1}", road.TemplateName ?? "(new)", StationText(road.StationPoint.Station));
            PrintTemplate(model);
        }

        /// <summary>Picks the node at the plan location, as a tap on the section there.</summary>
        private static void PickNode(CreateEditRoadTemplateModel model, NLLocation location)
        {
            NLLocation sectionLoc;
            NLSmartString errorMsg;
            // A null location, or one that does not map onto the section plane, is ignored, and so
            // is any error from the tap.
            if (location != null && model.GetXSection().XSectionPlane.MapPointOntoXSection(location, out sectionLoc))
            {
                model.AddNewPoint(new LocationPoint(sectionLoc), out errorMsg);
            }
        }

        private void SaveTemplate(CreateEditRoadTemplateModel model, RoadTemplateSelectionModel road, string name)
        {
            if (!model.IsReadyToSave)
            {
                // The message names the two reasons this editor cannot save.
                throw new CommandException("the template is unchanged, or holds the centre line node alone");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new CommandException("a new template takes a name (template save NAME)");
            }
            // Captured before saving, so the refresh afterwards uses the same station.
            StationPoint station = road.StationPoint;
            if (!model.SaveTemplate(name, false))
            {
                throw new CommandException("the template is not saved into the road");
            }
            // After a save, the editor is shut and templateEdit cleared, so the next node or tie
            // asks for a new edit; lastModel goes back to the road.
            road.RefreshTemplateStations();
            road.UpdateTemplateInfo(station);
            templateKeyIn.Deactivate();
            templateEdit = null;
            lastModel = road;
            output.WriteLine("template {0} saved at station {1}", name, StationText(station.Station));
            PrintStation();
        }

        private void Node(string[] args)
        {
            // With no edit in progress and a custom tie catch model current, node moves that tie
            // instead.
            if (templateEdit == null && roadCatch is RoadStakeCatchPointCustomTieObjModel)
            {
                MoveCustomTie(args);
                return;
            }
            CreateEditRoadTemplateModel model = TemplateEdit();
            string usage = "node takes pick OFFSET ELEV, next, prev, add NAME HOFFSET VOFFSET [left|right] or delete";
            if (args.Length == 0)
            {
                throw new CommandException(usage);
            }
            NLSmartString errorMsg;
            if (args[0] == "pick" && args.Length == 3)
            {
                // OFFSET and ELEV are section coordinates, handed over as a tap; any error is
                // dropped and the template is reprinted.
                model.AddNewPoint(new LocationPoint(new NLLocation(NumberArgument(args[1]), NumberArgument(args[2]))), out errorMsg);
            }
            else if ((args[0] == "next" || args[0] == "prev") && args.Length == 1)
            {
                if (model.IsCenterLineNodeOnly())
                {
                    throw new CommandException("the template holds the centre line node alone");
                }
                if (args[0] == "next")
                {
                    model.SelectNextNode();
                }
                else
                {
                    model.SelectPreviousNode();
                }
            }
            else if (args[0] == "add" && (args.Length == 4 || args.Length == 5))
            {
                // The side defaults to right: node add EP 3.5 -0.1 inserts to the right, 3.5 out
                // and -0.1 up from the picked node.
                bool right = args.Length == 4 || Choose(args[4], "right", true, "left", false);
                model.InsertNodeToSelectedNode(NumberArgument(args[2]), NumberArgument(args[3]), args[1], right);
            }
            else if (args[0] == "delete" && args.Length == 1)
            {
                // A false result is reported as an attempt to delete the centre line node.
                if (!model.DeleteSelectedNode())
                {
                    throw new CommandException("the centre line node is not deleted");
                }
            }
            else
            {
                throw new CommandException(usage);
            }
            PrintTemplate(model);
        }

        private void Tie(string[] args)
        {
            CreateEditRoadTemplateModel model = TemplateEdit();
            double cut;
            double fill;
            // With two slopes they are set and the template reprinted, then the current ties print
            // as well; with none, only the ties print.
            if (args.Length == 2)
            {
                model.SetCurrentTieSlopes(TieArgument(args[0]), TieArgument(args[1]));
                PrintTemplate(model);
            }
            else if (args.Length != 0)
            {
                throw new CommandException("tie takes a cut and a fill slope in percent (- for none), or nothing");
            }
            model.GetCurrentTieSlopes(out cut, out fill);
            // The side is right when the centre line node is picked or the picked node's section x
            // is positive.
            output.WriteLine("tie {0}: cut {1}  fill {2}", model.IsCenterLineNodeSelected() || SelectedNode(model).x > 0.0 ? "right" : "left",
                TieText(cut), TieText(fill));
        }

        /// <summary>A slope typed in percent, as a ratio; "-" for none.</summary>
        private static double TieArgument(string text)
        {
            // Percent becomes a ratio: 2 gives 0.02; "-" gives the missing value.
            return text == "-" ? NLConstants.NL_MISSING_DOUBLE : NumberArgument(text) / 100.0;
        }

        private static NLSmartString TieText(double slope)
        {
            return NLConstants.IsMissingValue(slope) ? NLSmartString.FromFixedText("-") : ValueText(DoubleFormatTypes.Slope, slope);
        }

        /// <summary>The picked node, in section coordinates: the feature point the editor draws first.</summary>
        private NLLocation SelectedNode(CreateEditRoadTemplateModel model)
        {
            // The first MapPoint among the section objects is taken as the picked node; null when
            // there is none.
            MapPoint selected = model.GetXSectionMapObjects(ui).OfType<MapPoint>().FirstOrDefault();
            return selected == null ? null : selected.Location;
        }

        /// <summary>The template's nodes (name, offset and rise from the centre line; * the picked one) and ties.</summary>
        private void PrintTemplate(CreateEditRoadTemplateModel model)
        {
            IGCXSection section = model.GetXSection();
            // Only the first polyline of the section is listed, its points read by index.
            IGCPolyline surface = section.GetPolylines().First();
            List<IGCPoint> points = Enumerable.Range(0, surface.PointCount).Select(surface.GetPoint).ToList();
            NLLocation centre;
            // Offsets and rises are measured from the centre line mapped into the section: a node
            // at (5.0, 101.2) with the centre at (0.0, 100.0) prints offset 5.0, rise 1.2.
            section.XSectionPlane.MapPointOntoXSection(section.GetCenterLineLocation(), out centre);
            // An empty surface lists a single CL node at the centre line, with offset and rise
            // zero.
            if (points.Count == 0)
            {
                points.Add(new LocationPoint(section.GetCenterLineLocation(), "CL"));
            }
            NLLocation selected = SelectedNode(model);
            foreach (IGCPoint point in points)
            {
                NLLocation node;
                section.XSectionPlane.MapPointOntoXSection(point.Location, out node);
                // A star marks the node equal in plan to the picked one; unnamed nodes print as
                // CL.
                output.WriteLine("{0} {1,-6} offset {2}  rise {3}", selected != null && node.IsEqual2d(selected) ? "*" : " ",
                    string.IsNullOrEmpty(point.Name) ? "CL" : point.Name, ValueText(DoubleFormatTypes.Offset, node.x - centre.x),
                    ValueText(DoubleFormatTypes.Elevation, node.y - centre.y));
            }
            // Only cut/fill slopes are printed, one line per tie with its side.
            foreach (CutFillXSectionSlope tie in section.GetSlopes(uint.MaxValue).OfType<CutFillXSectionSlope>())
            {
                output.WriteLine("  tie {0}: cut {1}  fill {2}", tie.IsLeftDirection() ? "left" : "right", SlopeText(tie.CutSlope), SlopeText(tie.FillSlope));
            }
        }

        /// <summary>"map section": the last job's section map objects, after the template's extents when a template is edited.</summary>
        private void Map(string[] args)
        {
            BaseRoadStakeObjModel roadModel = lastModel as BaseRoadStakeObjModel;
            if (roadModel != null && roadModel.WorkingStation == null)
            {
                return; // the report of a stored road catch point: its model has no section to draw
            }
            // With no arguments, the plan map is printed instead.
            if (args.Length == 0)
            {
                PrintMap();
                return;
            }
            IMapModel model = lastModel as IMapModel;
            IPositionMapModel positionModel = lastModel as IPositionMapModel;
            // A position model that is not an IMapModel draws its section at the current receiver
            // position; road surface models also take roadSurfaceMode.
            if (model == null && positionModel != null && args.Length == 1 && args[0] == "section")
            {
                IStakeoutRoadSurfaceModel surface = lastModel as IStakeoutRoadSurfaceModel;
                PrintMapObjects(surface != null ? surface.GetXSectionMapObjects(GpsReceiver.Instance.Position, ui, roadSurfaceMode)
                    : positionModel.GetXSectionMapObjects(GpsReceiver.Instance.Position, ui));
                return;
            }
            // Otherwise the only argument must be section, and lastModel must be an IMapModel.
            if (args.Length != 1 || args[0] != "section" || model == null)
            {
                throw new CommandException(model == null ? "the last job draws no section" : "map takes section, or nothing");
            }
            CreateEditRoadTemplateModel template = model as CreateEditRoadTemplateModel;
            // For a template being edited, its extents are printed before the objects.
            if (template != null)
            {
                NLExtents extents = template.GetExtents();
                output.WriteLine("extents offset {0} to {1}  elevation {2} to {3}", ValueText(DoubleFormatTypes.Offset, extents.Left),
                    ValueText(DoubleFormatTypes.Offset, extents.Right), ValueText(DoubleFormatTypes.Elevation, extents.Bottom), ValueText(DoubleFormatTypes.Elevation, extents.Top));
            }
            PrintMapObjects(model.GetXSectionMapObjects(ui));
        }
    }
}
