using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The tie of a section's side: from one hinge, the fill slope where the ground lies below it
    /// and the cut slope where it lies above (either may be missing).
    /// </summary>
    public class CutFillXSectionSlope : IXSectionSlope
    {
        public CutFillXSectionSlope(IXSectionSlope fillSlope, IXSectionSlope cutSlope, NLSmartString name, HingePoint hingePoint, SlopeDirectionType slopeDirection)
        {
            FillSlope = fillSlope;
            CutSlope = cutSlope;
            Name = name;
            HingePoint = hingePoint;
            SlopeDirection = slopeDirection;
        }

        public IXSectionSlope FillSlope { get; private set; }

        public IXSectionSlope CutSlope { get; private set; }

        public NLSmartString Name { get; private set; }

        public HingePoint HingePoint { get; private set; }

        public SlopeDirectionType SlopeDirection { get; private set; }

        /// <summary>Unknown with both slopes (the ground tells), else the type of the one there is.</summary>
        public SlopeType SlopeType
        {
            get { return FillSlope != null && CutSlope != null ? SlopeType.Unknown : (FillSlope ?? CutSlope).SlopeType; }
        }

        public bool IsLeftDirection()
        {
            return SlopeDirection == SlopeDirectionType.Left;
        }

        public bool IsRightDirection()
        {
            return SlopeDirection == SlopeDirectionType.Right;
        }

        /// <summary>The tie run out from another hinge, both slopes moved with it.</summary>
        public IXSectionSlope ComputeNewXSectionSlope(HingePoint hingePoint)
        {
            return new CutFillXSectionSlope(FillSlope == null ? null : FillSlope.ComputeNewXSectionSlope(hingePoint),
                CutSlope == null ? null : CutSlope.ComputeNewXSectionSlope(hingePoint), Name, hingePoint, SlopeDirection);
        }

        /// <summary>The cut slope for a location above the hinge, else the fill slope.</summary>
        public bool IntersectingSlope(NLLocation xSectionLoc, out double slope, out SlopeType slopeType, out NLLocation xHingeLoc)
        {
            IXSectionSlope side = Side(xSectionLoc);
            slope = NLConstants.NL_MISSING_DOUBLE;
            slopeType = SlopeType.None;
            xHingeLoc = HingePoint.xHingeLoc;
            return side != null && side.IntersectingSlope(xSectionLoc, out slope, out slopeType, out xHingeLoc);
        }

        public bool SlopeXGround(NLLocation xSectionLoc, out NLLocation xSlopeLoc)
        {
            IXSectionSlope side = Side(xSectionLoc);
            xSlopeLoc = null;
            return side != null && side.SlopeXGround(xSectionLoc, out xSlopeLoc);
        }

        /// <summary>The cut slope for a location above the hinge, else the fill slope.</summary>
        private IXSectionSlope Side(NLLocation xSectionLoc)
        {
            return xSectionLoc.y > HingePoint.xHingeLoc.y ? CutSlope : FillSlope;
        }

        public bool SlopeXGround(NLLocation xSectionLoc, double angle, out NLLocation xSlopeLoc)
        {
            xSlopeLoc = null;
            return Side(xSectionLoc) != null && Side(xSectionLoc).SlopeXGround(xSectionLoc, angle, out xSlopeLoc);
        }

        public NLLocation ComputeHingePoint(PlanarPlane plane)
        {
            return Side(plane.Origin) != null ? Side(plane.Origin).ComputeHingePoint(plane) : NLLocation.GetInvalidLoc();
        }

        public double GetXSABS(NLLocation xSectionLoc)
        {
            return Side(xSectionLoc) != null ? Side(xSectionLoc).GetXSABS(xSectionLoc) : NLConstants.NL_MISSING_DOUBLE;
        }
    }
}
