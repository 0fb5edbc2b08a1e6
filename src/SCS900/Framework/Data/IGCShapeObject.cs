using System;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A point or line of the job, with its attributes.
    /// </summary>
    public interface IGCShapeObject
    {
        /// <summary>The value of an attribute (a PointAttributes or PolylineAttributes member), or null.</summary>
        object this[Enum attribute] { get; }
    }
}
