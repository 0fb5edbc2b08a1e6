using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// What every design plane does with its offset: a vertical offset adds to the elevation, a
    /// perpendicular one (square to the plane) adds more where the plane slopes.
    /// </summary>
    public abstract class BasePlane : IPlane
    {
        private SurfaceOffsetType offsetType;
        private double offset;

        public void SetOffsetType(SurfaceOffsetType offsetType)
        {
            this.offsetType = offsetType;
        }

        public void SetOffsetValue(double offset)
        {
            this.offset = offset;
        }

        public virtual void Init()
        {
        }

        /// <summary>The plane's own elevation at the location.</summary>
        protected abstract double Elevation(NLLocation location);

        /// <summary>The steepest grade of the plane at the location, rise over run.</summary>
        protected abstract double Grade(NLLocation location);

        public double GetDesignElevation(NLLocation location)
        {
            double elevation = Elevation(location);
            if (NLConstants.IsMissingValue(elevation))
            {
                return elevation;
            }
            double grade = Grade(location);
            return elevation + (offsetType == SurfaceOffsetType.Perpendicular ? offset * Math.Sqrt(1.0 + grade * grade) : offset);
        }
    }
}
