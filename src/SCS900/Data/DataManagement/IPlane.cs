using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.DataManagement
{
    /// <summary>
    /// A design plane, with the offset of the surface staked from it.
    /// </summary>
    public interface IPlane
    {
        void SetOffsetType(SurfaceOffsetType offsetType);

        /// <summary>The offset of the staked surface, up positive.</summary>
        void SetOffsetValue(double offset);

        /// <summary>Makes the plane ready once it and its offset are set.</summary>
        void Init();

        /// <summary>The elevation of the offset surface at the location's plan position.</summary>
        double GetDesignElevation(NLLocation location);
    }
}
