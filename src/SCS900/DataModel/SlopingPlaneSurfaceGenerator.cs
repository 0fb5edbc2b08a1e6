/*
 * Produces a sloping plane surface from an origin, a direction and three slope values, and adds
 * the plane's breakline clipped to the square boundary. GenerateSurface lifts the four base
 * corners to design elevation, then intersects the line from GetBreakline with each square edge to
 * find where the line enters and leaves.
 */
namespace Brimeto.SCS900.DataModel
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// SlopingPlaneSurfaceGenerator
    /// </summary>
    public class SlopingPlaneSurfaceGenerator : BasePlaneSurfaceGenerator
    {
        /// <summary>
        /// slopingplane
        /// </summary>
        private SlopingPlane slopingplane;
        
        public SlopingPlaneSurfaceGenerator(
            NLExtents extents,
            NLLocation originPoint,
            double direction,
            double mainSlope,
            double leftSlope,
            double rightSlope,
            SurfaceOffsetType eOffsetType,
            double dOffsetValue)
            : base(extents)
        {
            // The offset type and value are set before Init.
            this.slopingplane = new SlopingPlane(originPoint, direction, mainSlope, leftSlope, rightSlope);
            this.slopingplane.SetOffsetType(eOffsetType);
            this.slopingplane.SetOffsetValue(dOffsetValue);
            this.slopingplane.Init();
        }

        protected override void GenerateSurface()
        {
            this.m_boundaryPoints = new List<NLLocation>();
            foreach (NLLocation loc in GetBoundaryLocations())
            {
                double elevation = this.slopingplane.GetDesignElevation(loc);
                m_boundaryPoints.Add(new NLLocation(loc.x, loc.y, elevation));
            }
            NLLocation loc1;
            NLLocation loc2;
            // loc1 and loc2 only define the line; the stored breakline points are its crossings
            // with the boundary.
            this.slopingplane.GetBreakline(out loc1, out loc2);
            this.m_breakline = new List<NLLocation>();
            for (int i = 0; i < this.m_boundaryPoints.Count; i++)
            {
                NLLocation firstLocation = this.m_boundaryPoints[i];
                NLLocation secondLocation;
                // The last corner pairs with the first, so all four sides of the square are
                // tested.
                if (i == this.m_boundaryPoints.Count - 1)
                {
                    secondLocation = this.m_boundaryPoints[0];
                }
                else
                {
                    secondLocation = this.m_boundaryPoints[i + 1];
                }

                NLLocation intersectPoint;
                if (false == NLMath.LineXLine(firstLocation, secondLocation, loc1, loc2, out intersectPoint, false))
                {
                    continue;
                }
                // The point from LineXLine is kept only if it lies on this edge segment within
                // 0.0001.
                if (false == NLMath.IsPointOnLine(intersectPoint, firstLocation, secondLocation, true, 0.0001))
                {
                    continue;
                }

                // A line through a corner meets two adjacent edges at the same point; the 2D
                // equality check keeps one copy.
                bool existed = false;
                foreach (NLLocation loc in this.m_breakline)
                {
                    if (false == loc.IsEqual2d(intersectPoint))
                    {
                        continue;
                    }
                    existed = true;
                    break;
                }
                if (existed == false)
                {
                    // The elevation comes from the plane at the crossing, so the breakline lies on
                    // the surface. The base uses the list only when it holds exactly two points,
                    // for example one crossing on the left edge and one on the right.
                    double elevation = this.slopingplane.GetDesignElevation(intersectPoint);
                    intersectPoint = new NLLocation(intersectPoint.x, intersectPoint.y, elevation);
                    this.m_breakline.Add(intersectPoint);
                }
            }
        }
    }
}
