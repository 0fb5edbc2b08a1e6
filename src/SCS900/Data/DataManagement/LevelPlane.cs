/*
 * Supplies BasePlane with a flat surface, giving the one stored elevation whatever the location's
 * position.
 */
using Brimeto.Notelib;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// A level plane at one elevation.
    /// </summary>
    public class LevelPlane : BasePlane
    {
        private readonly double elevation;

        public LevelPlane(double elevation)
        {
            this.elevation = elevation;
        }

        protected override double Elevation(NLLocation location)
        {
            return elevation;
        }

        protected override double Grade(NLLocation location)
        {
            // With zero grade, sqrt(1 + 0²) = 1, so a perpendicular offset of 0.3 adds 0.3, as a
            // vertical one does.
            return 0.0;
        }
    }
}
