using System;
using System.Collections.Generic;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The attributes of a job object, to be read and changed, then set back on it.
    /// </summary>
    public interface IShapeAttributeMap : IEnumerable<KeyValuePair<ShapeAttribute, object>>
    {
        /// <summary>The value of the attribute, or null; setting null removes it.</summary>
        object this[ShapeAttribute attribute] { get; set; }
    }
}
