/*
 * Models a vertical profile plane through two map points as a rotation about the vertical axis.
 * Init stores the locations and rejects a start and end that coincide. It takes the sine and
 * cosine from the start-to-end offsets and, where needed, turns the rotation by 180 degrees so the
 * observer's profile z is not greater than the start's. MapPointOntoProfile and
 * MapProfilePtOntoMap rotate with those values, moving map z into profile y and back.
 * GetPlaneProfileZ and GetLineIntersection build on the mapping, so Init must succeed before any
 * of them give valid results.
 */
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel.Scanning
{
    public class VProfilePlane : ScanningProfilePlane
    {
        /// <summary>
        /// Set by Init and used by both mapping directions; the observer flip in Init negates it
        /// together with the cosine.
        /// </summary>
        protected double m_dSinRotationAngle;
        protected double m_dCosRotationAngle;

        // ============================================================================
        //  SinMaprot2() - Get the sin vertical angle needed to make the inputted 
        //                 NLLocations the same Z value.
        // ============================================================================
        private double SinMaprot2(NLLocation loc1, NLLocation loc2)
        {
            double dist = loc2.Inverse(loc1);

            // Coincident points give 0 here and 1 from CosMaprot2, which is the identity rotation.
            if (NLMath.IsZeroDistance(dist))
                return (0.0f);

            return ((loc2.y - loc1.y) / dist);
        }

        // ============================================================================
        //  CosMaprot2() -  Get the cos horizontal angle needed to make the inputted 
        //                  NLLocations the same Z value.
        // ============================================================================
        private double CosMaprot2(NLLocation loc1, NLLocation loc2)
        {
            double dist = loc2.Inverse(loc1);

            if (NLMath.IsZeroDistance(dist))
                return (1.0f);

            return (loc2.x - loc1.x) / dist;
        }

        public VProfilePlane()
        {
        }

        /// <summary>
        /// Copies all six fields, so the copy maps points the same way without calling Init.
        /// </summary>
        public VProfilePlane(VProfilePlane vProfilePlane)
        {
            m_startLoc = vProfilePlane.m_startLoc;
            m_endLoc = vProfilePlane.m_endLoc;
            m_observerLoc = vProfilePlane.m_observerLoc;
            m_dSinRotationAngle = vProfilePlane.m_dSinRotationAngle;
            m_dCosRotationAngle = vProfilePlane.m_dCosRotationAngle;
            m_bValidPlane = vProfilePlane.m_bValidPlane;
        }

        public override bool Init(NLLocation startLoc, NLLocation endLoc, NLLocation observerLoc)
        {
            NLLocation observerInProfile, startInProfile;

            m_startLoc = startLoc;
            m_endLoc = endLoc;
            m_observerLoc = observerLoc;
            // Start and end must be apart. Otherwise the locations stay stored, the rotation keeps
            // its earlier values, and false is returned.
            m_bValidPlane = !NLMath.IsZeroDistance(endLoc.Inverse(startLoc));
            if (!m_bValidPlane)
                return m_bValidPlane;

            // Validity is set before the observer and start are mapped, because
            // MapPointOntoProfile fails on an invalid plane.
            m_dSinRotationAngle = SinMaprot2(startLoc, endLoc);
            m_dCosRotationAngle = CosMaprot2(startLoc, endLoc);
            MapPointOntoProfile(m_observerLoc, out observerInProfile);
            MapPointOntoProfile(m_startLoc, out startInProfile);
            // Negating both terms rotates by 180 degrees and flips the signs of profile x and z,
            // so the observer ends up at a lower profile z than the start; equal values leave the
            // rotation as it is.
            if (observerInProfile.z > startInProfile.z)
            {
                m_dSinRotationAngle = -m_dSinRotationAngle;
                m_dCosRotationAngle = -m_dCosRotationAngle;
            }
            return m_bValidPlane;
        }

        public override bool MapPointOntoProfile(NLLocation mapPt, out NLLocation profilePt)
        {
            profilePt = NLLocation.GetInvalidLoc();
            if (!m_bValidPlane)
                return false;

            // Profile x is the position along the start-to-end direction, profile y is map
            // elevation, and profile z is the offset across that direction. For example, with cos
            // 0.6 and sin 0.8, map point (3, 4, 10) gives profile point (5, 10, 0).
            double ptInX = mapPt.x * m_dCosRotationAngle
                + mapPt.y * m_dSinRotationAngle;
            double ptInY = mapPt.z;
            double ptInZ = mapPt.y * m_dCosRotationAngle - mapPt.x * m_dSinRotationAngle;
            profilePt = new NLLocation(ptInX, ptInY, ptInZ);
            return true;
        }

        public override bool MapProfilePtOntoMap(NLLocation profilePt, out NLLocation mapPt)
        {
            mapPt = NLLocation.GetInvalidLoc();
            if (!m_bValidPlane)
                return false;

            // Reverses the rotation in MapPointOntoProfile: with cos 0.6 and sin 0.8, profile
            // point (5, 10, 0) returns map point (3, 4, 10).
            double ptInX = profilePt.x * m_dCosRotationAngle - profilePt.z * m_dSinRotationAngle;
            double ptInY = profilePt.z * m_dCosRotationAngle + profilePt.x * m_dSinRotationAngle;
            double ptInZ = profilePt.y;
            mapPt = new NLLocation(ptInX, ptInY, ptInZ);
            return true;
        }

        public override double GetPlaneProfileZ()
        {
            NLLocation locInProfilePlane;
            // The start location sets the plane's depth; on an invalid plane this returns the z of
            // the invalid location.
            MapPointOntoProfile(m_startLoc, out locInProfilePlane);
            return locInProfilePlane.z;
        }

        public virtual bool GetLineIntersection(NLLocation mapLoc1, NLLocation mapLoc2
            , out NLLocation intersectionMapLoc)
        {
            intersectionMapLoc = NLLocation.GetInvalidLoc();
            NLLocation profileLoc1, profileLoc2;
            if (!MapPointOntoProfile(mapLoc1, out profileLoc1))
                return false;
            if (!MapPointOntoProfile(mapLoc2, out profileLoc2))
                return false;
            // Equal profile z means the segment runs parallel to the plane and has no single
            // crossing point.
            if (NLMath.IsSameDistance(profileLoc1.z, profileLoc2.z))
                return false;

            // Forcing both ends onto the plane's z and mapping them back gives the segment's
            // footprint on the plane in map coordinates.
            NLLocation planeLoc1 = new NLLocation(profileLoc1.x, profileLoc1.y, GetPlaneProfileZ());  //Start loc for map's line seg in plane
            NLLocation planeLoc2 = new NLLocation(profileLoc2.x, profileLoc2.y, GetPlaneProfileZ());  //End loc for map's line seg in plane
            NLLocation mapStart, mapEnd;     //recovered map coordinates for planeLoc1/2
            MapProfilePtOntoMap(planeLoc1, out mapStart);
            MapProfilePtOntoMap(planeLoc2, out mapEnd);

            NLLocation v = mapStart - mapEnd;   //vector for the mapped plane
            NLLocation w = mapLoc2 - mapEnd;    //vector from the mapped planeLoc2 to mapLoc2
            NLLocation u = mapLoc1 - mapLoc2;   //vector from mapLoc2 to mapLoc1
            double vv = v.DotProduct(v);
            double vw = v.DotProduct(w);
            double uu = u.DotProduct(u);
            double uw = u.DotProduct(w);
            double uv = u.DotProduct(v);
            // Closest-approach solution between the line through mapLoc2 along u and the line
            // through mapEnd along v; the denominator is zero when the lines are parallel or
            // either one has zero length.
            double denominator = (uu * vv - uv * uv);
            if (NLMath.IsZeroDistance(denominator))
                return false;

            //Compute the intersection for the mapped plane and map
            double s = (uv * vw - vv * uw) / denominator;
            // s is not limited to the range 0 to 1, so the returned point lies on the infinite
            // line through mapLoc1 and mapLoc2 and can fall beyond the segment's ends.
            intersectionMapLoc = mapLoc2 + u * s;
            return true;
        }
    };
}
