using System;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A section plane through a point of the plan along an azimuth. The azimuth points to the
    /// right of the centre line; with left, it points to the left, and the section's offsets run
    /// against it.
    /// </summary>
    public class CPBasedXSectionPlane : IXSectionPlane
    {
        private readonly NLLocation origin;
        private readonly double azimuth;
        private readonly bool left;

        public CPBasedXSectionPlane(NLLocation origin, double azimuth, bool left)
        {
            this.origin = origin;
            this.azimuth = azimuth;
            this.left = left;
        }

        public bool MapPointOntoXSection(NLLocation mapLoc, out NLLocation xSectionLoc)
        {
            double toLoc;
            double along = origin.Inverse(mapLoc, out toLoc) * Math.Cos(toLoc - azimuth);
            xSectionLoc = new NLLocation(left ? -along : along, mapLoc.z);
            return true;
        }

        public bool MapXSectionPtOntoMap(NLLocation xSectionLoc, out NLLocation mapLoc)
        {
            mapLoc = new NLLocation(origin.x, origin.y).Traverse2D(azimuth, left ? -xSectionLoc.x : xSectionLoc.x);
            mapLoc.z = xSectionLoc.y;
            return true;
        }

        public NLLocation Origin
        {
            get { return origin; }
        }

        public double NormalDirection
        {
            get { return left ? NLMath.Mod2PI(azimuth + Math.PI) : azimuth; }
        }
    }
}
