using System;
using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A side slope that runs through fixed nodes (section locations) from its hinge, then on at
    /// its grade from the last node.
    /// </summary>
    public class MultiNodeXSectionSlope : SingleNodeXSectionSlope, IXSectionSlope
    {
        private readonly List<NLLocation> nodes;

        /// <param name="nodes">The section locations after the hinge, outward.</param>
        /// <param name="slope">The grade (rise over run, outward) past the last node.</param>
        public MultiNodeXSectionSlope(NLSmartString name, HingePoint hingePoint, IEnumerable<NLLocation> nodes, double slope, SlopeType slopeType, SlopeDirectionType slopeDirection)
            : base(name, hingePoint, slope, slopeType, slopeDirection)
        {
            this.nodes = new List<NLLocation>(nodes);
        }

        /// <summary>The hinge, then the nodes, in section coordinates.</summary>
        public IEnumerable<NLLocation> GetSlopeNodeLocations()
        {
            yield return HingePoint.xHingeLoc;
            foreach (NLLocation node in nodes)
            {
                yield return node;
            }
        }

        /// <summary>The slope moved to the hinge: its nodes move with it.</summary>
        public new IXSectionSlope ComputeNewXSectionSlope(HingePoint hingePoint)
        {
            double dx = hingePoint.xHingeLoc.x - HingePoint.xHingeLoc.x, dy = hingePoint.xHingeLoc.y - HingePoint.xHingeLoc.y;
            return new MultiNodeXSectionSlope(Name, hingePoint, nodes.ConvertAll(node => new NLLocation(node.x + dx, node.y + dy)), Slope, SlopeType, SlopeDirection);
        }

        /// <summary>The point of the slope level with the section location, through its nodes.</summary>
        public new bool SlopeXGround(NLLocation xSectionLoc, out NLLocation xSlopeLoc)
        {
            return SlopeXGround(xSectionLoc, 0.0, out xSlopeLoc);
        }

        /// <summary>The first point, going out from the hinge through the nodes and on at the grade, on the line through the location along the angle.</summary>
        public override bool SlopeXGround(NLLocation xSectionLoc, double angle, out NLLocation xSlopeLoc)
        {
            NLLocation across = xSectionLoc.Traverse2D(angle, 1.0);
            NLLocation from = HingePoint.xHingeLoc;
            foreach (NLLocation to in nodes)
            {
                if (NLMath.LineXLine(from, to, xSectionLoc, across, out xSlopeLoc, false) && Along(from, to, xSlopeLoc) >= 0.0 && Along(from, to, xSlopeLoc) <= 1.0)
                {
                    return true;
                }
                from = to;
            }
            NLLocation beyond = from.Traverse2D(GetSlopeAzimuth(), 1.0);
            return NLMath.LineXLine(from, beyond, xSectionLoc, across, out xSlopeLoc, false) && Along(from, beyond, xSlopeLoc) >= 0.0;
        }

        /// <summary>How far along from start to end the location lies, as a fraction of the way.</summary>
        private static double Along(NLLocation start, NLLocation end, NLLocation location)
        {
            double dx = end.x - start.x, dy = end.y - start.y;
            return ((location.x - start.x) * dx + (location.y - start.y) * dy) / (dx * dx + dy * dy);
        }
    }
}
