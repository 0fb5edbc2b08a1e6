/*
 * Edits the template assignments and template shapes of one road of a ProRoadDocument at a time.
 * Activate picks the road by road and HAL id and keeps the station; the other calls act on that
 * road and station, most of them only while active. AddXSection turns a cross section into a held
 * template with no name, holding each side's node names, widths, grades and tie slopes;
 * UpdateXLinesAtStation and ExportTemplate copy it under a name and give it to the document. A
 * station's template name lives in the road's TemplateStations map, where a null name means the
 * station applies none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// The template editor of the job's roads.
    /// </summary>
    public class KeyInRoadTemplateEditor : IKeyInRoadTemplateEditor
    {
        private readonly ProRoadDocument document;
        /// <summary>
        /// Road and station stay set after Deactivate, so DeleteXLinesAtStation, which checks only
        /// road, still acts on the station last activated.
        /// </summary>
        private ProRoad road;
        private double station;
        private bool active;

        /// <summary>The section held: its sides' nodes and ties, as a template with no name.</summary>
        private ProTemplate held;

        public KeyInRoadTemplateEditor(ProRoadDocument document)
        {
            this.document = document;
        }

        public bool Activate(int roadId, int halId, double station)
        {
            // The first road with both ids; with none, road becomes null and the editor is
            // inactive.
            road = document.Roads.FirstOrDefault(r => r.RoadID == roadId && r.HalID == halId);
            this.station = station;
            active = road != null;
            return active;
        }

        public void DeleteTemplate()
        {
            // Only a station already in the map is kept, with a null name; one not in the map gets
            // no entry.
            if (active && road.TemplateStations.ContainsKey(station))
            {
                road.TemplateStations[station] = null;
            }
        }

        public void Deactivate()
        {
            active = false;
        }

        public void DeleteXLinesAtStation()
        {
            if (road != null)
            {
                road.TemplateStations.Remove(station);
            }
        }
    
        public bool AddXSection(IGCXSection xsection)
        {
            // Replaced on each call, even when the section has no surface.
            held = new ProTemplate(null);
            IGCPolyline surface = xsection.GetPolylines().FirstOrDefault();
            NLLocation centreLoc = xsection.GetCenterLineLocation();
            List<IGCPoint> points = surface == null ? new List<IGCPoint>() : Enumerable.Range(0, surface.PointCount).Select(surface.GetPoint).ToList();
            // Only the first polyline is the surface; the centre node is its first point at the
            // centre line's plan position. With none found no nodes are held, though tie slopes
            // still are.
            int centre = points.FindIndex(p => p.Location.IsEqual2d(centreLoc));
            if (centre >= 0)
            {
                // The left side runs from the centre outward: the points up to the centre,
                // reversed. The centre point starts each side and is not held as a node.
                HoldSide(xsection, points.Take(centre + 1).Reverse().ToList(), -1.0, held.Left);
                HoldSide(xsection, points.Skip(centre).ToList(), 1.0, held.Right);
            }
            // Each tie sets its side's cut and fill; a later tie on the same side overwrites an
            // earlier one.
            foreach (CutFillXSectionSlope tie in xsection.GetSlopes(uint.MaxValue).OfType<CutFillXSectionSlope>())
            {
                ProTemplateSide side = tie.IsLeftDirection() ? held.Left : held.Right;
                side.CutPercent = Percent(tie.CutSlope);
                side.FillPercent = Percent(tie.FillSlope);
            }
            // True whenever the section has a surface, whether or not a centre node was found.
            return surface != null;
        }

        /// <summary>Holds the side's nodes, from the centre line (the first point) out, as widths and grades (a vertical node's rise).</summary>
        private static void HoldSide(IGCXSection xsection, List<IGCPoint> points, double sign, ProTemplateSide side)
        {
            NLLocation previous;
            // Each node is measured from the one before it, with x as offset across the section
            // and y as elevation.
            xsection.XSectionPlane.MapPointOntoXSection(points[0].Location, out previous);
            for (int k = 1; k < points.Count; k++)
            {
                NLLocation node;
                xsection.XSectionPlane.MapPointOntoXSection(points[k].Location, out node);
                double width = sign * (node.x - previous.x);
                // Left side (sign -1), previous at (0, 10), node at (-3.5, 9.93): width 3.5, grade
                // -0.07 / 3.5 * 100 = -2. A node straight above or below holds width 0 and its
                // rise, such as 0.15, as the grade.
                bool vertical = NLMath.IsZeroDistance(width);
                side.NodeNames.Add(points[k].Name);
                side.Widths.Add(vertical ? 0.0 : Math.Round(width, 6));
                side.Grades.Add(Math.Round(vertical ? node.y - previous.y : (node.y - previous.y) / width * 100.0, 6));
                previous = node;
            }
        }

        /// <summary>The slope's grade in percent, unsigned as the template records hold it; null for none.</summary>
        private static double? Percent(IXSectionSlope slope)
        {
            SingleNodeXSectionSlope single = slope as SingleNodeXSectionSlope;
            // Only a single-node slope gives a percent: a slope of -0.5 gives 50; any other slope
            // kind gives null.
            return single == null ? (double?)null : Math.Round(Math.Abs(single.Slope) * 100.0, 6);
        }

        public void UpdateTemplateName(string templateName)
        {
            // Inactive: nothing changes and the document's cache is kept.
            if (!active)
            {
                return;
            }
            if (templateName == null)
            {
                // Unlike DeleteTemplate, which keeps the station with a null name, null here
                // removes the station's entry.
                road.TemplateStations.Remove(station);
            }
            else
            {
                road.TemplateStations[station] = templateName;
            }
            // Drops the document's cached cross sections so the changed assignment is used.
            document.ResetCrossSectionCache();
        }

        public void UpdateXLinesAtStation()
        {
            string templateName;
            // Needs an active editor, a held section and a station applying a named template;
            // SetTemplate then gives that template the held shape.
            if (active && held != null && road.TemplateStations.TryGetValue(station, out templateName) && templateName != null)
            {
                document.SetTemplate(Held(templateName));
            }
        }

        /// <summary>The template is shared by name: every station applying it, from the station on, takes the change.</summary>
        public void ExportTemplate(string templateName, double station)
        {
            // Needs only a held section, not an active editor.
            if (held != null)
            {
                document.SetTemplate(Held(templateName));
            }
        }

        /// <summary>The section held as a template of that name.</summary>
        private ProTemplate Held(string templateName)
        {
            // The new template gets its own lists copied from the held sides, and the held section
            // stays as it is for later calls.
            ProTemplate template = new ProTemplate(templateName);
            CopySide(held.Left, template.Left);
            CopySide(held.Right, template.Right);
            return template;
        }

        private static void CopySide(ProTemplateSide from, ProTemplateSide to)
        {
            to.NodeNames.AddRange(from.NodeNames);
            to.Widths.AddRange(from.Widths);
            to.Grades.AddRange(from.Grades);
            to.CutPercent = from.CutPercent;
            to.FillPercent = from.FillPercent;
        }
    }
}
