/*
 * Holds the start, end and observer locations and the validity flag of a profile plane, and turns
 * map points into view extents in profile coordinates. The base Init and both mapping methods
 * return false with an invalid location. GetViewExtentsFromMapPoints therefore gives useful
 * extents only when a derived class maps points and sets m_bValidPlane. A default-constructed
 * plane is invalid.
 */
using Brimeto.Notelib;
using System.Collections.Generic;

namespace Brimeto.SCS900.DataModel.Scanning
{
    public class ScanningProfilePlane
    {
        protected NLLocation m_startLoc;
        protected NLLocation m_endLoc;
        protected NLLocation m_observerLoc;
        /// <summary>
        /// Nothing in this class sets this to true; only a derived Init can.
        /// </summary>
        protected bool m_bValidPlane;

        public ScanningProfilePlane()
        {
        }

        public virtual bool IsValid()
        {
            return m_bValidPlane;
        }

        public virtual void Invalidate()
        {
            m_bValidPlane = false;
        }

        public virtual NLLocation GetStartLoc()
        {
            return m_startLoc;
        }

        public virtual NLLocation GetEndLoc()
        {
            return m_endLoc;
        }

        public virtual NLExtents GetViewExtentsFromMapPoints(List<NLLocation> points)
        {
            NLExtents retVal = new NLExtents();
            // An invalid plane or an empty list returns the newly constructed extents unchanged.
            if (!m_bValidPlane || points.Count == 0)
                return retVal;

            NLLocation planeLocation;
            MapPointOntoProfile(points[0], out planeLocation);

            // The bounds are seeded from the first mapped point, with profile x for left and right
            // and profile y for top and bottom; the return value of each mapping call is not
            // checked.
            retVal.AddPoint(planeLocation);
            retVal.m_dTop = retVal.m_dBottom = planeLocation.y;
            retVal.m_dLeft = retVal.m_dRight = planeLocation.x;
            for (int i = 1; i < points.Count; i++)
            {
                MapPointOntoProfile(points[i], out planeLocation);
                retVal.AddPoint(planeLocation);
            }

            // Points that all map to one profile x or one profile y give zero width or height, so
            // the extents are emptied rather than returned degenerate.
            if ((retVal.m_dBottom == retVal.m_dTop) || (retVal.m_dLeft == retVal.m_dRight))
            {
                retVal.Empty();
            }

            return retVal;
        }

        public virtual bool Init(NLLocation startLoc, NLLocation endLoc, NLLocation observerLoc)
        {
            return false;
        }

        public virtual bool MapPointOntoProfile(NLLocation mapPt, out NLLocation profilePt)
        {
            profilePt = NLLocation.GetInvalidLoc();
            return false;
        }

        public virtual bool MapProfilePtOntoMap(NLLocation profilePt, out NLLocation mapPt)
        {
            mapPt = NLLocation.GetInvalidLoc();
            return false;
        }

        public virtual double GetPlaneProfileZ()
        {
            // The missing value means the base class has no plane depth.
            return NLConstants.NL_MISSING_DOUBLE;
        }

    };

}
