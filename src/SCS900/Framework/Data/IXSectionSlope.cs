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
    }
}
