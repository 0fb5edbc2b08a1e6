using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A check of a measured position against a design point or line.
    /// </summary>
    public interface ICheckModel : IPositionMapModel
    {
        bool IsPointCheckable(NLLocation gpsLoc);

        NLLocation GetCheckLoc(NLLocation gpsLoc);

        /// <summary>The kind of record and sub type a checked point is stored as.</summary>
        jobPointRecType GetRecType();

        jobPointSubType GetSubType();

        IEnumerator<ShapeAttribute> GetCheckedPtAttributes();

        object GetCheckedPtAttribute(ShapeAttribute attribute);
    }
}
