using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A side slope of a section, running out from its hinge to one side.
    /// </summary>
    public interface IXSectionSlope
    {
        NLSmartString Name { get; }

        HingePoint HingePoint { get; }

        SlopeType SlopeType { get; }

        SlopeDirectionType SlopeDirection { get; }

        bool IsLeftDirection();

        bool IsRightDirection();

        /// <summary>The same slope run out from another hinge.</summary>
        IXSectionSlope ComputeNewXSectionSlope(HingePoint hingePoint);

        /// <summary>
        /// The slope that a section location lies on the side of: its grade going out, its type
        /// (OUT for a location inward of the hinge) and its hinge; false when there is none.
        /// </summary>
        bool IntersectingSlope(NLLocation xSectionLoc, out double slope, out SlopeType slopeType, out NLLocation xHingeLoc);

        /// <summary>The point of the slope level with the section location; false when the slope never reaches that level.</summary>
        bool SlopeXGround(NLLocation xSectionLoc, out NLLocation xSlopeLoc);

        /// <summary>The point of the slope on the line through the section location along the angle (0 level, π/2 plumb); false when they do not meet.</summary>
        bool SlopeXGround(NLLocation xSectionLoc, double angle, out NLLocation xSlopeLoc);

        /// <summary>Where the slope's line, run on from its hinge, crosses the plane; invalid when it never does.</summary>
        NLLocation ComputeHingePoint(PlanarPlane plane);

        /// <summary>The unsigned offset of the slope where it stands level with the section location; the "no value" marker when it never does.</summary>
        double GetXSABS(NLLocation xSectionLoc);
    }
}
