using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// A plane folded along a line: the fold line runs through the origin in the direction
    /// (radians anticlockwise from +x), rising at the grade along it; left and right of it the
    /// plane rises at the cross slopes (rise over run away from the fold line).
    /// </summary>
    public class SlopingPlane : BasePlane
    {
        private readonly NLLocation origin;
        private readonly double azimuth;
        private readonly double grade;
        private readonly double crossSlopeLeft;
        private readonly double crossSlopeRight;

        public SlopingPlane(NLLocation origin, double azimuth, double grade, double crossSlopeLeft, double crossSlopeRight)
        {
            this.origin = origin;
            this.azimuth = azimuth;
            this.grade = grade;
            this.crossSlopeLeft = crossSlopeLeft;
            this.crossSlopeRight = crossSlopeRight;
        }

        /// <summary>Two locations on the fold line: the origin, and a metre along the line from it.</summary>
        public void GetBreakline(out NLLocation start, out NLLocation end)
        {
            start = new NLLocation(origin.x, origin.y);
            end = start.Traverse2D(azimuth, 1.0);
        }

        /// <summary>The cross slope of the side the location is on, and its distance from the fold line.</summary>
        private double CrossSlope(NLLocation location, out double along, out double away)
        {
            double offset;
            SCS900PLineSegment.ProjectOnRay(origin, azimuth, location, out along, out offset);
            away = Math.Abs(offset);
            return offset < 0.0 ? crossSlopeLeft : crossSlopeRight;
        }

        protected override double Elevation(NLLocation location)
        {
            if (NLConstants.IsMissingValue(origin.z))
            {
                return NLConstants.NL_MISSING_DOUBLE;
            }
            double along;
            double away;
            double crossSlope = CrossSlope(location, out along, out away);
            return origin.z + grade * along + crossSlope * away;
        }

        protected override double Grade(NLLocation location)
        {
            double along;
            double away;
            double crossSlope = CrossSlope(location, out along, out away);
            return Math.Sqrt(grade * grade + crossSlope * crossSlope);
        }
    }
}
