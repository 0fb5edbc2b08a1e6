using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// An upright plane square to a section, seen in the section as the line through its origin
    /// along its angle (0 level, π/2 plumb).
    /// </summary>
    public class PlanarPlane
    {
        public PlanarPlane(double angle, NLLocation origin)
        {
            Angle = angle;
            Origin = origin;
        }

        public double Angle { get; private set; }

        /// <summary>A section location the plane runs through.</summary>
        public NLLocation Origin { get; private set; }
    }
}
