/*
 * Produces a level plane surface: the plane is configured with an elevation, offset type and
 * offset value, and each corner of the base square takes its design elevation from it.
 */
namespace Brimeto.SCS900.DataModel
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;

    public class LevelPlaneSurfaceGenerator:BasePlaneSurfaceGenerator
    {
        /// <summary>
        /// The level plane
        /// </summary>
        private LevelPlane levelplane;

        public LevelPlaneSurfaceGenerator(NLExtents extents, double elevation, SurfaceOffsetType eOffsetType, double dOffsetValue) :
            base(extents)
        {
            this.levelplane = new LevelPlane(elevation);
            this.levelplane.SetOffsetType(eOffsetType);
            this.levelplane.SetOffsetValue(dOffsetValue);
            this.levelplane.Init();
        }

        protected override void GenerateSurface()
        {
            // m_breakline is left null, so the base saves only the four corners and the boundary
            // edges.
            this.m_boundaryPoints = new List<NLLocation>();
            foreach (NLLocation loc in GetBoundaryLocations())
            {
                double elevation = this.levelplane.GetDesignElevation(loc);
                m_boundaryPoints.Add(new NLLocation(loc.x, loc.y, elevation));
            }
        }
    }
}
