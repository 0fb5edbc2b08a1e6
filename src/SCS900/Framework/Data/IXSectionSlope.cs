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
        /// and its hinge; false when there is none.
        /// </summary>
        bool IntersectingSlope(NLLocation xSectionLoc, out double slope, out SlopeType slopeType, out NLLocation xHingeLoc);

        /// <summary>The point of the slope level with the section location; false when the slope never reaches that level.</summary>
        bool SlopeXGround(NLLocation xSectionLoc, out NLLocation xSlopeLoc);
    }
}
