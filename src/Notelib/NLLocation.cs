using System;

namespace Brimeto.Notelib
{
    /// <summary>
    /// A position: x easting, y northing, z elevation (the "no value" marker when unknown).
    /// </summary>
    public class NLLocation
    {
        public double x;
        public double y;
        public double z;

        public NLLocation()
            : this(0.0, 0.0, NLConstants.NL_MISSING_DOUBLE)
        {
        }

        public NLLocation(double x, double y)
            : this(x, y, NLConstants.NL_MISSING_DOUBLE)
        {
        }

        public NLLocation(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// A location whose plan coordinates are unknown.
        /// </summary>
        public static NLLocation GetInvalidLoc()
        {
            return new NLLocation(NLConstants.NL_MISSING_DOUBLE, NLConstants.NL_MISSING_DOUBLE, NLConstants.NL_MISSING_DOUBLE);
        }

        /// <summary>
        /// True when both plan coordinates are known.
        /// </summary>
        public bool IsValid
        {
            get { return !NLConstants.IsMissingValue(x) && !NLConstants.IsMissingValue(y); }
        }

        /// <summary>
        /// Horizontal distance to the other location, with the grid azimuth from this location to
        /// it in radians, clockwise from north in [0, 2π).
        /// </summary>
        public double Inverse(NLLocation other, out double azimuth)
        {
            double dx = other.x - x;
            double dy = other.y - y;
            azimuth = Math.Atan2(dx, dy);
            if (azimuth < 0.0)
            {
                azimuth += 2.0 * Math.PI;
            }
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Elevation difference from this location to the other; false, with the "no value"
        /// marker, when either has no elevation.
        /// </summary>
        public bool VerticalDistance(NLLocation other, out double verticalDistance)
        {
            if (NLConstants.IsMissingValue(z) || NLConstants.IsMissingValue(other.z))
            {
                verticalDistance = NLConstants.NL_MISSING_DOUBLE;
                return false;
            }
            verticalDistance = other.z - z;
            return true;
        }

        public override string ToString()
        {
            return NLConstants.IsMissingValue(z) ? string.Format("({0}, {1})", x, y) : string.Format("({0}, {1}, {2})", x, y, z);
        }
    }
}
