/*
 * Solves the plane z = first.z + a·(x − first.x) + b·(y − first.y) through three points. Init must
 * run before Elevation is asked for, because until then valid is false and Elevation returns the
 * missing value.
 */
using System;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// The plane through three points with elevations: z = a·x + b·y + c.
    /// </summary>
    public class ThreePointPlane : BasePlane
    {
        private readonly NLLocation first;
        private readonly NLLocation second;
        private readonly NLLocation third;
        private double a;
        private double b;
        private bool valid;

        public ThreePointPlane(NLLocation first, NLLocation second, NLLocation third)
        {
            this.first = first;
            this.second = second;
            this.third = third;
        }

        /// <summary>Solves the plane; it has no elevations where the points lie in one line or lack elevations.</summary>
        public override void Init()
        {
            double x1 = second.x - first.x, y1 = second.y - first.y, z1 = second.z - first.z;
            double x2 = third.x - first.x, y2 = third.y - first.y, z2 = third.z - first.z;
            // The plan cross product of the two edges from the first point; it is zero when the
            // points lie in one line.
            double determinant = x1 * y2 - x2 * y1;
            // The tolerance scales with the edge lengths, so it tests the sine of the angle
            // between the edges.
            valid = first.Is3d() && second.Is3d() && third.Is3d()
                && Math.Abs(determinant) > 1e-9 * Math.Sqrt((x1 * x1 + y1 * y1) * (x2 * x2 + y2 * y2));
            if (valid)
            {
                // Cramer's rule; e.g. points (0,0,0), (1,0,2), (0,1,3) give determinant 1, a = 2,
                // b = 3.
                a = (z1 * y2 - z2 * y1) / determinant;
                b = (x1 * z2 - x2 * z1) / determinant;
            }
        }

        protected override double Elevation(NLLocation location)
        {
            return valid ? first.z + a * (location.x - first.x) + b * (location.y - first.y) : NLConstants.NL_MISSING_DOUBLE;
        }

        protected override double Grade(NLLocation location)
        {
            // The slope's magnitude, the same at every location.
            return Math.Sqrt(a * a + b * b);
        }
    }
}
