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

        /// <summary>A location not known yet: x, y and z missing.</summary>
        public NLLocation()
            : this(NLConstants.NL_MISSING_DOUBLE, NLConstants.NL_MISSING_DOUBLE, NLConstants.NL_MISSING_DOUBLE)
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
        public bool IsValid()
        {
            return !NLConstants.IsMissingValue(x) && !NLConstants.IsMissingValue(y);
        }

        /// <summary>
        /// Horizontal distance to the other location, with the direction from this location to it
        /// in radians, anticlockwise from the +x axis in [0, 2π).
        /// </summary>
        public double Inverse(NLLocation other, out double angle)
        {
            double dx = other.x - x;
            double dy = other.y - y;
            angle = NLMath.Mod2PI(Math.Atan2(dy, dx));
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>True when the elevation is known.</summary>
        public bool IsVerticalValid()
        {
            return !NLConstants.IsMissingValue(z);
        }

        /// <summary>The direction from this location to the other, anticlockwise from +x.</summary>
        public double Azimuth(NLLocation other)
        {
            double angle;
            Inverse(other, out angle);
            return angle;
        }

        /// <summary>True when the location has an elevation as well as plan coordinates.</summary>
        public bool Is3d()
        {
            return IsValid() && !NLConstants.IsMissingValue(z);
        }

        /// <summary>
        /// Horizontal distance to the other location.
        /// </summary>
        public double Inverse(NLLocation other)
        {
            double azimuth;
            return Inverse(other, out azimuth);
        }

        /// <summary>
        /// True when both locations stand at the same plan position, within a tenth of a
        /// millimetre.
        /// </summary>
        public bool IsEqual2d(NLLocation other)
        {
            return NLMath.IsZeroDistance(Inverse(other));
        }

        /// <summary>
        /// True when both locations stand at the same place, elevation included (two missing
        /// elevations count as the same).
        /// </summary>
        public bool IsEqual(NLLocation other)
        {
            bool noElevation = NLConstants.IsMissingValue(z);
            bool otherNoElevation = NLConstants.IsMissingValue(other.z);
            return IsEqual2d(other) && noElevation == otherNoElevation && (noElevation || NLMath.IsZeroDistance(z - other.z));
        }

        /// <summary>
        /// The location reached from this one in the direction (radians, anticlockwise from +x)
        /// over the horizontal distance; the elevation stays.
        /// </summary>
        public NLLocation Traverse2D(double angle, double distance)
        {
            return new NLLocation(x + distance * Math.Cos(angle), y + distance * Math.Sin(angle), z);
        }

        /// <summary>
        /// The location reached in the direction over the horizontal distance, raised by the
        /// height difference (an unknown elevation stays unknown).
        /// </summary>
        public NLLocation Traverse3D(double angle, double distance, double heightDifference)
        {
            NLLocation result = Traverse2D(angle, distance);
            if (!NLConstants.IsMissingValue(z))
            {
                result.z = z + heightDifference;
            }
            return result;
        }

        /// <summary>
        /// Slope distance to the other location; false, with the "no value" marker, when either
        /// has no elevation.
        /// </summary>
        public bool SlopeDistance(NLLocation other, out double slopeDistance)
        {
            double vd;
            if (!VerticalDistance(other, out vd))
            {
                slopeDistance = NLConstants.NL_MISSING_DOUBLE;
                return false;
            }
            double hd = Inverse(other);
            slopeDistance = Math.Sqrt(hd * hd + vd * vd);
            return true;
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

        /// <summary>
        /// Horizontal distance to the other location, with the direction to it (as the other
        /// Inverse gives it), the slope distance, the slope (rise over run) and the elevation
        /// difference; these three are the "no value" marker when either has no elevation.
        /// </summary>
        public double Inverse(NLLocation other, out double azimuth, out double slopeDistance, out double slope, out double deltaZ)
        {
            double distance = Inverse(other, out azimuth);
            SlopeDistance(other, out slopeDistance);
            slope = VerticalDistance(other, out deltaZ) && !NLMath.IsZeroDistance(distance) ? deltaZ / distance : NLConstants.NL_MISSING_DOUBLE;
            return distance;
        }

        /// <summary>A location that is not valid.</summary>
        public static NLLocation Invalid
        {
            get { return GetInvalidLoc(); }
        }

        /// <summary>The sum of two locations taken as 3-D vectors.</summary>
        public static NLLocation operator +(NLLocation a, NLLocation b)
        {
            return new NLLocation(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        /// <summary>The vector from b to a, in 3-D.</summary>
        public static NLLocation operator -(NLLocation a, NLLocation b)
        {
            return new NLLocation(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>The 3-D vector scaled by the factor.</summary>
        public static NLLocation operator *(NLLocation a, double factor)
        {
            return new NLLocation(a.x * factor, a.y * factor, a.z * factor);
        }

        /// <summary>The dot product of the two 3-D vectors.</summary>
        public double DotProduct(NLLocation other)
        {
            return x * other.x + y * other.y + z * other.z;
        }

        public override string ToString()
        {
            return NLConstants.IsMissingValue(z) ? string.Format("({0}, {1})", x, y) : string.Format("({0}, {1}, {2})", x, y, z);
        }

        /// <summary>The location's plan coordinates as a drawing point.</summary>
        public NLPointF ToNLPointF()
        {
            return new NLPointF(x, y);
        }
    }
}
