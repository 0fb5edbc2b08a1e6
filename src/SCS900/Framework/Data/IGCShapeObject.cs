
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A point or line of the job, with its attributes.
    /// </summary>
    public interface IGCShapeObject
    {
        /// <summary>The value of an attribute (a member of PointAttributes or PolylineAttributes), or null.</summary>
        object this[ShapeAttribute attribute] { get; }
    }
}
