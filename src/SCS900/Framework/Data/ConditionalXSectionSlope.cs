/*
 * Holds an ordered list of side slopes under one name, hinge and direction, and answers every
 * geometric query (intersection, ground crossing, hinge, section offset) and its slope type by
 * passing it to the last slope in the list. Moving the set to another hinge rebuilds each slope on
 * that hinge.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A side slope chosen among several by the ground met: the slopes are tried in order, the
    /// last being the one that holds when no other does.
    /// </summary>
    public class ConditionalXSectionSlope : IXSectionSlope
    {
        /// <summary>
        /// Must hold at least one slope, since SlopeType and each query call Last(), which throws
        /// on an empty list.
        /// </summary>
        private readonly List<IXSectionSlope> slopes;

        public ConditionalXSectionSlope(NLSmartString name, HingePoint hingePoint, IEnumerable<IXSectionSlope> slopes, SlopeDirectionType slopeDirection)
        {
            Name = name;
            HingePoint = hingePoint;
            // ToList enumerates the sequence once here, so a lazy sequence, such as the Select in
            // ComputeNewXSectionSlope, is run at construction and later changes to the caller's
            // collection do not show.
            this.slopes = slopes.ToList();
            SlopeDirection = slopeDirection;
        }

        public NLSmartString Name { get; private set; }

        public HingePoint HingePoint { get; private set; }

        public SlopeDirectionType SlopeDirection { get; private set; }

        public SlopeType SlopeType
        {
            get { return slopes.Last().SlopeType; }
        }

        public IEnumerable<IXSectionSlope> GetSlopes()
        {
            return slopes;
        }

        public bool IsLeftDirection()
        {
            return SlopeDirection == SlopeDirectionType.Left;
        }

        public bool IsRightDirection()
        {
            return SlopeDirection == SlopeDirectionType.Right;
        }

        /// <summary>As the slope that holds when no other does, the last.</summary>
        public bool IntersectingSlope(NLLocation xSectionLoc, out double slope, out SlopeType slopeType, out NLLocation xHingeLoc)
        {
            return slopes.Last().IntersectingSlope(xSectionLoc, out slope, out slopeType, out xHingeLoc);
        }

        public bool SlopeXGround(NLLocation xSectionLoc, out NLLocation xSlopeLoc)
        {
            return slopes.Last().SlopeXGround(xSectionLoc, out xSlopeLoc);
        }

        public IXSectionSlope ComputeNewXSectionSlope(HingePoint hingePoint)
        {
            // Each slope is rebuilt on the new hinge in the same order, so the last one stays the
            // one that queries go to.
            return new ConditionalXSectionSlope(Name, hingePoint, slopes.Select(slope => slope.ComputeNewXSectionSlope(hingePoint)), SlopeDirection);
        }

        public bool SlopeXGround(NLLocation xSectionLoc, double angle, out NLLocation xSlopeLoc)
        {
            return slopes.Last().SlopeXGround(xSectionLoc, angle, out xSlopeLoc);
        }

        public NLLocation ComputeHingePoint(PlanarPlane plane)
        {
            return slopes.Last().ComputeHingePoint(plane);
        }

        public double GetXSABS(NLLocation xSectionLoc)
        {
            return slopes.Last().GetXSABS(xSectionLoc);
        }
    }
}
