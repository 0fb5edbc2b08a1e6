/*
 * Models a side slope of one grade from a hinge in section coordinates, with x across and y up. It
 * finds where the slope reaches a location's level, or where it crosses a line through a location
 * at an angle. GetSlopeAzimuth turns the grade and side into a section angle, and the angled
 * SlopeXGround passes that angle to NLMath.LineXLine. ComputeHingePoint and GetXSABS both go
 * through that angled SlopeXGround. ComputeNewXSectionSlope copies every setting onto a new hinge.
 */
using System;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A side slope of one grade from its hinge: Slope is the rise over the run going out from the
    /// centre line (a cut slope rises, a fill slope falls).
    /// </summary>
    public class SingleNodeXSectionSlope : IXSectionSlope
    {
        public SingleNodeXSectionSlope(NLSmartString name, HingePoint hingePoint, double slope, SlopeType slopeType, SlopeDirectionType slopeDirection)
            : this(name, hingePoint, slope, slopeType, slopeDirection, true)
        {
        }

        public SingleNodeXSectionSlope(NLSmartString name, HingePoint hingePoint, double slope, SlopeType slopeType, SlopeDirectionType slopeDirection, bool enable)
        {
            Name = name;
            HingePoint = hingePoint;
            Slope = slope;
            SlopeType = slopeType;
            SlopeDirection = slopeDirection;
            Enable = enable;
        }

        public NLSmartString Name { get; private set; }

        public HingePoint HingePoint { get; private set; }

        /// <summary>The grade going out from the hinge, as a ratio.</summary>
        public double Slope { get; private set; }

        public SlopeType SlopeType { get; private set; }

        public SlopeDirectionType SlopeDirection { get; private set; }

        public bool Enable { get; private set; }

        public bool IsLeftDirection()
        {
            return SlopeDirection == SlopeDirectionType.Left;
        }

        public bool IsRightDirection()
        {
            return SlopeDirection == SlopeDirectionType.Right;
        }

        public bool IsCut()
        {
            return SlopeType == SlopeType.CutSlope;
        }

        /// <summary>The section angle of the slope going out from the hinge: 0 along +x, π/2 up.</summary>
        public double GetSlopeAzimuth()
        {
            // Atan gives the angle above horizontal, negative for a falling grade.
            double rise = Math.Atan(Slope);
            // A left slope is mirrored across the vertical. Example: Slope 0.5 gives 0.4636; going
            // right that stays 0.4636, going left it is π − 0.4636 = 2.6779, pointing up and to
            // the left.
            return IsLeftDirection() ? Math.PI - rise : rise;
        }

        public IXSectionSlope ComputeNewXSectionSlope(HingePoint hingePoint)
        {
            return new SingleNodeXSectionSlope(Name, hingePoint, Slope, SlopeType, SlopeDirection, Enable);
        }

        public bool IntersectingSlope(NLLocation xSectionLoc, out double slope, out SlopeType slopeType, out NLLocation xHingeLoc)
        {
            slope = Slope;
            // A location on the inner side of the hinge (right of it for a left slope, left of it
            // for a right slope) is reported as OUT; one at or beyond the hinge x keeps the
            // slope's own type.
            slopeType = (IsLeftDirection() ? xSectionLoc.x > HingePoint.xHingeLoc.x : xSectionLoc.x < HingePoint.xHingeLoc.x) ? SlopeType.OUT : SlopeType;
            xHingeLoc = HingePoint.xHingeLoc;
            return true;
        }

        public bool SlopeXGround(NLLocation xSectionLoc, out NLLocation xSlopeLoc)
        {
            xSlopeLoc = null;
            // A zero grade never leaves the hinge's level, and returning here avoids dividing by
            // it.
            if (Slope == 0.0)
            {
                return false;
            }
            // Run is the horizontal distance from the hinge at which the slope reaches the
            // location's level. Example: hinge y 10, location y 12, Slope 0.5 gives run 4.
            double run = (xSectionLoc.y - HingePoint.xHingeLoc.y) / Slope;
            // Run is applied outward: hinge x + 4 for a right slope, hinge x − 4 for a left one,
            // at the location's own y.
            xSlopeLoc = new NLLocation(HingePoint.xHingeLoc.x + (IsLeftDirection() ? -run : run), xSectionLoc.y);
            return true;
        }

        /// <summary>True for a fill slope, which falls from the hinge.</summary>
        public bool IsFill()
        {
            return SlopeType == SlopeType.FillSlope;
        }

        public virtual bool SlopeXGround(NLLocation xSectionLoc, double angle, out NLLocation xSlopeLoc)
        {
            // Crosses the slope's line from the hinge at GetSlopeAzimuth with the line through
            // xSectionLoc at angle; the result is whatever LineXLine reports.
            return NLMath.LineXLine(HingePoint.xHingeLoc, GetSlopeAzimuth(), xSectionLoc, angle, out xSlopeLoc);
        }

        public NLLocation ComputeHingePoint(PlanarPlane plane)
        {
            NLLocation crossing;
            // When there is no crossing this gives NLLocation.GetInvalidLoc rather than null.
            return SlopeXGround(plane.Origin, plane.Angle, out crossing) ? crossing : NLLocation.GetInvalidLoc();
        }

        public double GetXSABS(NLLocation xSectionLoc)
        {
            NLLocation xSlopeLoc;
            // Angle 0 makes the second line horizontal through the location, so this is the
            // absolute x where the slope reaches the location's level, or the missing value when
            // the lines do not meet.
            return SlopeXGround(xSectionLoc, 0.0, out xSlopeLoc) ? Math.Abs(xSlopeLoc.x) : NLConstants.NL_MISSING_DOUBLE;
        }
    }
}
