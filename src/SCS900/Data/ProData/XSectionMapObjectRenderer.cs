/*
 * The constructor keeps the section, and each GenerateMapObjects call builds a new list. Surfaces
 * are walked first and slopes second, so every surface segment and node comes before any slope ray
 * in the result.
 */
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// Draws a design section in section coordinates: its surfaces, their nodes, and its side
    /// slopes as rays from their hinges (cut slopes red, fill slopes blue).
    /// </summary>
    public class XSectionMapObjectRenderer : BaseModel
    {
        private readonly IGCXSection section;

        public XSectionMapObjectRenderer(IGCXSection section)
        {
            this.section = section;
        }

        public IEnumerable<IMapObject> GenerateMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> objects = new List<IMapObject>();
            foreach (IGCPolyline surface in section.GetPolylines(uint.MaxValue))
            {
                // Reset for each surface so no segment joins the last node of one surface to the
                // first node of the next; a one-point surface yields only its node.
                NLLocation previous = null;
                for (int i = 0; i < surface.PointCount; i++)
                {
                    NLLocation node;
                    section.XSectionPlane.MapPointOntoXSection(surface.GetPoint(i).Location, out node);
                    if (previous != null)
                    {
                        // For a surface of n points this adds n-1 segments, each placed just
                        // before the point object of its end node.
                        objects.Add(CreateMapLineObject(previous, node, Color.DarkMagenta, false, 2));
                    }
                    objects.Add(CreateXSectionMapPointObject(node, surface.GetPoint(i).Name, Color.DarkMagenta, false, UI));
                    previous = node;
                }
            }
            foreach (IXSectionSlope slope in section.GetSlopes(uint.MaxValue))
            {
                CutFillXSectionSlope tie = slope as CutFillXSectionSlope;
                // A cut/fill pair is split into its fill slope, then its cut slope; any other
                // slope is checked alone.
                foreach (IXSectionSlope single in tie == null ? new[] { slope } : new[] { tie.FillSlope, tie.CutSlope })
                {
                    // Only single-node slopes draw a ray; every other kind adds nothing.
                    SingleNodeXSectionSlope line = single as SingleNodeXSectionSlope;
                    if (line != null)
                    {
                        objects.Add(CreateMapInfiniteLineObject(line.HingePoint.xHingeLoc, line.GetSlopeAzimuth(), line.IsCut() ? Color.Red : Color.Blue, false, 2));
                    }
                }
            }
            return objects;
        }
    }
}
