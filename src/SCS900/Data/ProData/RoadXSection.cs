using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.ProData
{
    /// <summary>
    /// A road's design section at a station, square to the centre line: one surface from the
    /// outer left node through the centre line to the outer right node, and a tie (a cut and a
    /// fill slope) at each outer node. Between two template stations the nodes (by order, a
    /// shorter side repeating its outer node) and the tie slopes are interpolated by station;
    /// before the first and past the last template station those templates hold.
    /// </summary>
    public class RoadXSection : IGCXSection
    {
        private readonly SCS900Polyline surface;
        private readonly List<IXSectionSlope> slopes;

        private RoadXSection(double station, NLLocation stationLoc, double planAzimuth, SCS900Polyline surface, List<IXSectionSlope> slopes)
        {
            Station = station;
            StationLoc = stationLoc;
            PlanAzimuth = planAzimuth;
            XSectionPlane = new CPBasedXSectionPlane(stationLoc, planAzimuth, false);
            this.surface = surface;
            this.slopes = slopes;
        }

        public double Station { get; private set; }

        public NLLocation StationLoc { get; private set; }

        public double PlanAzimuth { get; private set; }

        public IXSectionPlane XSectionPlane { get; private set; }

        public IEnumerable<IGCPolyline> GetPolylines(uint segType)
        {
            yield return surface;
        }

        public IEnumerable<IXSectionSlope> GetSlopes(uint segType)
        {
            return slopes;
        }

        /// <summary>The points of the section's first surface in section coordinates, with their names.</summary>
        public static IEnumerable<NLLocation> Nodes(IGCXSection section)
        {
            IGCPolyline polyline = section.GetPolylines(uint.MaxValue).First();
            for (int i = 0; i < polyline.PointCount; i++)
            {
                NLLocation node;
                section.XSectionPlane.MapPointOntoXSection(polyline.GetPoint(i).Location, out node);
                yield return node;
            }
        }

        /// <summary>The section of the road at the station.</summary>
        /// <exception cref="FormatException">A template station names no template of the job.</exception>
        public static RoadXSection Create(ProRoadingAlignment alignment, ProRoad road, double station, bool withTies)
        {
            NLLocation centre = alignment.GetOffsetLocToOriginal(station, 0.0);
            double planAzimuth = centre.Azimuth(alignment.GetOffsetLocToOriginal(station, 1.0));
            List<KeyValuePair<double, ProTemplate>> templates = road.TemplateStations.Where(t => t.Value != null)
                .Select(t => new KeyValuePair<double, ProTemplate>(t.Key, road.Document.RequireTemplate(t.Value))).ToList();
            ProTemplate before = null;
            ProTemplate after = null;
            double fraction = 0.0;
            if (templates.Count > 0)
            {
                int next = templates.FindIndex(t => t.Key > station);
                before = templates[next <= 0 ? (next < 0 ? templates.Count - 1 : 0) : next - 1].Value;
                after = before;
                if (next > 0 && station > templates[next - 1].Key)
                {
                    after = templates[next].Value;
                    fraction = (station - templates[next - 1].Key) / (templates[next].Key - templates[next - 1].Key);
                }
            }

            RoadXSection section = new RoadXSection(station, centre, planAzimuth, new SCS900Polyline(), new List<IXSectionSlope>());
            List<IGCPoint> points = section.Side(before == null ? null : before.Left, after == null ? null : after.Left, fraction, SlopeDirectionType.Left, centre.z, withTies);
            points.Reverse();
            points.Add(new LocationPoint(centre, "CL"));
            points.AddRange(section.Side(before == null ? null : before.Right, after == null ? null : after.Right, fraction, SlopeDirectionType.Right, centre.z, withTies));
            section.surface.SetPOB(centre);
            for (int i = 1; i < points.Count; i++)
            {
                section.surface.AddSegment(new NLLineSegment(points[i - 1], points[i], false, 0.0, 0.0));
            }
            return section;
        }

        /// <summary>The side's nodes going out from the centre line, and its tie when withTies.</summary>
        private List<IGCPoint> Side(ProTemplateSide before, ProTemplateSide after, double fraction, SlopeDirectionType direction, double centreZ, bool withTies)
        {
            List<IGCPoint> points = new List<IGCPoint>();
            double sign = direction == SlopeDirectionType.Left ? -1.0 : 1.0;
            NLLocation hinge = new NLLocation(0.0, centreZ);
            int count = before == null ? 0 : Math.Max(before.NodeNames.Count, after.NodeNames.Count);
            for (int k = 0; k < count; k++)
            {
                int a = Math.Min(k, before.NodeNames.Count - 1);
                int b = Math.Min(k, after.NodeNames.Count - 1);
                double offset = Interpolate(before.Offset(a), after.Offset(b), fraction);
                double rise = Interpolate(before.Rise(a), after.Rise(b), fraction);
                hinge = new NLLocation(sign * offset, NLConstants.IsMissingValue(centreZ) ? centreZ : centreZ + rise);
                NLLocation mapLoc;
                XSectionPlane.MapXSectionPtOntoMap(hinge, out mapLoc);
                points.Add(new LocationPoint(mapLoc, k < before.NodeNames.Count ? before.NodeNames[k] : after.NodeNames[k]));
            }
            double? cut = before == null ? null : Interpolate(before.CutPercent, after.CutPercent, fraction);
            double? fill = before == null ? null : Interpolate(before.FillPercent, after.FillPercent, fraction);
            if (withTies && (cut.HasValue || fill.HasValue))
            {
                HingePoint hingePoint = new HingePoint(hinge);
                slopes.Add(new CutFillXSectionSlope(
                    fill.HasValue ? new SingleNodeXSectionSlope(NLSmartString.Empty, hingePoint, -Math.Abs(fill.Value) / 100.0, SlopeType.FillSlope, direction) : null,
                    cut.HasValue ? new SingleNodeXSectionSlope(NLSmartString.Empty, hingePoint, Math.Abs(cut.Value) / 100.0, SlopeType.CutSlope, direction) : null,
                    NLSmartString.Empty, hingePoint, direction));
            }
            return points;
        }

        private static double Interpolate(double before, double after, double fraction)
        {
            return before + (after - before) * fraction;
        }

        /// <summary>Interpolated when both templates have the value, else the one that has it.</summary>
        private static double? Interpolate(double? before, double? after, double fraction)
        {
            return before.HasValue && after.HasValue ? Interpolate(before.Value, after.Value, fraction) : before ?? after;
        }
    }
}
