// Stand-in for the map renderer, which draws the models' map objects on the screen: this one
// prints each object as one line of text.
using System.Globalization;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.Map
{
    public static class MapTextRenderer
    {
        /// <summary>One line telling what the object is, where it stands and how it is drawn.</summary>
        public static string Describe(IMapObject mapObject)
        {
            string text;
            MapPoint point = mapObject as MapPoint;
            MapLine line = mapObject as MapLine;
            MapInfiniteLine infiniteLine = mapObject as MapInfiniteLine;
            MapArc arc = mapObject as MapArc;
            MapPolyline polyline = mapObject as MapPolyline;
            if (point != null)
            {
                text = "point " + (point.Name ?? string.Empty) + " " + Where(point.Location) + " width " + (point.SelectFlag ? point.SelectedWidth : point.PointWidth);
            }
            else if (line != null)
            {
                text = "line " + Where(line.Location1) + " to " + Where(line.Location2) + " width " + line.LineWidth + (line.DrawArrowsFlag ? " arrows" : string.Empty);
            }
            else if (infiniteLine != null)
            {
                text = "ray " + Where(infiniteLine.StartLocation) + " azimuth " + NLMath.GridAzimuth(infiniteLine.Azimuth).ToString("0.######", CultureInfo.InvariantCulture);
            }
            else if (arc != null)
            {
                text = "arc " + Where(arc.Location1) + " to " + Where(arc.Location2) + " centre " + Where(arc.RadiusLocation) + (arc.Left ? " left" : " right");
            }
            else if (polyline != null)
            {
                text = "polyline " + string.Join(" ", polyline.Points.Select(Where))
                    + (NLConstants.IsMissingValue(polyline.Elevation) ? string.Empty : " elevation " + polyline.Elevation.ToString("0.000", CultureInfo.InvariantCulture));
            }
            else
            {
                text = mapObject.GetType().Name;
            }
            return text.Replace("  ", " ") + " " + mapObject.Color.Name + (mapObject.SelectFlag ? " selected" : string.Empty);
        }

        private static string Where(NLLocation location)
        {
            return "(" + Coordinate(location.x) + ", " + Coordinate(location.y) + ")";
        }

        /// <summary>A coordinate to the millimetre; the "no value" marker as "?".</summary>
        private static string Coordinate(double value)
        {
            return NLConstants.IsMissingValue(value) ? "?" : value.ToString("0.000", CultureInfo.InvariantCulture);
        }
    }
}
