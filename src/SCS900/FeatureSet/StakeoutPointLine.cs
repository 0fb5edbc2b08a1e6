using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The side slope from a hinge on a design point or line, at the ground where it is staked:
    /// the cut slope where the ground lies above the hinge, else the fill slope.
    /// </summary>
    public class StakeoutPointLine : IStakeoutPointLine
    {
        private readonly CPBasedXSectionPlane plane;
        private readonly SingleNodeXSectionSlope slope;

        /// <param name="designStationLocation">The design point the hinge is measured from.</param>
        /// <param name="hingeLocation">The hinge, with its elevation.</param>
        /// <param name="hingeAzimuth">The direction the slope runs out in.</param>
        /// <param name="direction">The side of the design the slope lies on.</param>
        /// <param name="cutSlope">The cut slope's grade, rising out from the hinge.</param>
        /// <param name="fillSlope">The fill slope's grade, falling out from the hinge (negative).</param>
        /// <param name="groundElevation">The ground's elevation where the slope is staked.</param>
        public StakeoutPointLine(NLLocation designStationLocation, NLLocation hingeLocation, double hingeAzimuth,
            SlopeDirectionType direction, double cutSlope, double fillSlope, double groundElevation)
        {
            DesignStationLocation = designStationLocation;
            HingeLocation = hingeLocation;
            HingeAzimuth = hingeAzimuth;
            plane = new CPBasedXSectionPlane(hingeLocation, hingeAzimuth, direction == SlopeDirectionType.Left);
            bool cut = groundElevation > hingeLocation.z;
            slope = new SingleNodeXSectionSlope(NLSmartString.Empty, new HingePoint(new NLLocation(0.0, hingeLocation.z)),
                cut ? cutSlope : fillSlope, cut ? SlopeType.CutSlope : SlopeType.FillSlope, direction);
        }

        public IXSectionSlope Slope
        {
            get { return slope; }
        }

        public NLLocation HingeLocation { get; private set; }

        public double HingeAzimuth { get; private set; }

        public NLLocation DesignStationLocation { get; private set; }

        public NLLocation PlanLocToXS(NLLocation planLoc)
        {
            NLLocation xSectionLoc;
            plane.MapPointOntoXSection(planLoc, out xSectionLoc);
            return xSectionLoc;
        }

        public NLLocation CalcCatchPoint(NLLocation gpsLoc, double angle)
        {
            NLLocation xGpsLoc = PlanLocToXS(gpsLoc);
            NLLocation xHingeLoc = slope.HingePoint.xHingeLoc;
            double slopeAngle = slope.GetSlopeAzimuth();
            NLLocation crossing;
            if (!NLMath.LineXLine(xGpsLoc, new NLLocation(xGpsLoc.x + Math.Cos(angle), xGpsLoc.y + Math.Sin(angle)),
                xHingeLoc, new NLLocation(xHingeLoc.x + Math.Cos(slopeAngle), xHingeLoc.y + Math.Sin(slopeAngle)), out crossing, false))
            {
                return NLLocation.GetInvalidLoc();
            }
            NLLocation catchLoc;
            plane.MapXSectionPtOntoMap(crossing, out catchLoc);
            return catchLoc;
        }
    }
}
