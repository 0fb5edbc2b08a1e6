using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A side slope that runs through fixed nodes (section locations) from its hinge, then on at
    /// its grade from the last node.
    /// </summary>
    public class MultiNodeXSectionSlope : IXSectionSlope
    {
        private readonly List<NLLocation> nodes;

        /// <param name="nodes">The section locations after the hinge, outward.</param>
        /// <param name="slope">The grade (rise over run, outward) past the last node.</param>
        public MultiNodeXSectionSlope(NLSmartString name, HingePoint hingePoint, IEnumerable<NLLocation> nodes, double slope, SlopeType slopeType, SlopeDirectionType slopeDirection)
        {
            Name = name;
            HingePoint = hingePoint;
            this.nodes = new List<NLLocation>(nodes);
            Slope = slope;
            SlopeType = slopeType;
            SlopeDirection = slopeDirection;
        }

        public NLSmartString Name { get; private set; }

        public HingePoint HingePoint { get; private set; }

        public double Slope { get; private set; }

        public SlopeType SlopeType { get; private set; }

        public SlopeDirectionType SlopeDirection { get; private set; }

        public bool IsLeftDirection()
        {
            return SlopeDirection == SlopeDirectionType.Left;
        }

        public bool IsRightDirection()
        {
            return SlopeDirection == SlopeDirectionType.Right;
        }

        public bool IsCut()
        {
            return SlopeType == SlopeType.CutSlope;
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

        /// <summary>The section angle of the run past the last node.</summary>
        public double GetSlopeAzimuth()
        {
            double rise = Math.Atan(Slope);
            return IsLeftDirection() ? Math.PI - rise : rise;
        }

        /// <summary>The run past the last node: its grade, type and start.</summary>
        public bool IntersectingSlope(NLLocation xSectionLoc, out double slope, out SlopeType slopeType, out NLLocation xHingeLoc)
        {
            slope = Slope;
            slopeType = SlopeType;
            xHingeLoc = GetSlopeNodeLocations().Last();
            return true;
        }

        /// <summary>Where the nodes' chain, then the run past the last node, first reaches the location's level.</summary>
        public bool SlopeXGround(NLLocation xSectionLoc, out NLLocation xSlopeLoc)
        {
            List<NLLocation> chain = GetSlopeNodeLocations().ToList();
            for (int i = 1; i < chain.Count; i++)
            {
                if ((xSectionLoc.y - chain[i - 1].y) * (xSectionLoc.y - chain[i].y) <= 0.0 && chain[i].y != chain[i - 1].y)
                {
                    xSlopeLoc = NLMath.LinearInterpolate(chain[i - 1], chain[i], (xSectionLoc.y - chain[i - 1].y) / (chain[i].y - chain[i - 1].y));
                    return true;
                }
            }
            xSlopeLoc = null;
            if (Slope == 0.0)
            {
                return false;
            }
            double run = (xSectionLoc.y - chain.Last().y) / Slope;
            xSlopeLoc = new NLLocation(chain.Last().x + (IsLeftDirection() ? -run : run), xSectionLoc.y);
            return true;
        }

        /// <summary>The slope moved to the hinge: its nodes move with it.</summary>
        public IXSectionSlope ComputeNewXSectionSlope(HingePoint hingePoint)
        {
            double dx = hingePoint.xHingeLoc.x - HingePoint.xHingeLoc.x, dy = hingePoint.xHingeLoc.y - HingePoint.xHingeLoc.y;
            return new MultiNodeXSectionSlope(Name, hingePoint, nodes.ConvertAll(node => new NLLocation(node.x + dx, node.y + dy)), Slope, SlopeType, SlopeDirection);
        }
    }
}
