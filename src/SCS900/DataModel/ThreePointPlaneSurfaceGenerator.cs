/*
 * Produces a plane surface defined by three points, with the offset type and value applied before
 * Init, and lifts each corner of the base square to that plane's design elevation.
 */
namespace Brimeto.SCS900.DataModel
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// ThreePointPlaneSurfaceGenerator
    /// </summary>
    public class ThreePointPlaneSurfaceGenerator : BasePlaneSurfaceGenerator
    {
        /// <summary>
        /// threepointplane
        /// </summary>
        private ThreePointPlane threepointplane;
        
        public ThreePointPlaneSurfaceGenerator(
            NLExtents extents,
            NLLocation point1,
            NLLocation point2,
            NLLocation point3,
            SurfaceOffsetType eOffsetType,
            double dOffsetValue)
            : base(extents)
        {
            this.threepointplane = new ThreePointPlane(point1, point2, point3);
            this.threepointplane.SetOffsetType(eOffsetType);
            this.threepointplane.SetOffsetValue(dOffsetValue);
            this.threepointplane.Init();
        }

        /// <summary>
        /// No breakline is produced, so m_breakline stays null and the base triangulates only the
        /// corners and boundary edges. Each call rebuilds m_boundaryPoints from the current centre.
        /// </summary>
        protected override void GenerateSurface()
        {
            this.m_boundaryPoints = new List<NLLocation>();
            foreach (NLLocation loc in GetBoundaryLocations())
            {
                double elevation = this.threepointplane.GetDesignElevation(loc);
                m_boundaryPoints.Add(new NLLocation(loc.x, loc.y, elevation));
            }
        }
    }
}
