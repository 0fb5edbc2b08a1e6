using System.Collections.Generic;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>
    /// A model that draws a surface's contours in the plan view.
    /// </summary>
    public interface IContourGenerator
    {
        /// <summary>Forgets the contours.</summary>
        void Reset();

        /// <summary>Adds the surface's edges and contours to the lines.</summary>
        void GenerateSurfaceInPlanView(List<IMapPolyLine> contours);
    }
}
