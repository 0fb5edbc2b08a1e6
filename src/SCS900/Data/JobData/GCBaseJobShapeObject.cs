using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A job object with the attributes the job keeps for it.
    /// </summary>
    public abstract class GCBaseJobShapeObject : IGCShapeObject
    {
        protected GCBaseJobShapeObject()
        {
            Attributes = new ShapeAttributeMap();
        }

        /// <summary>The attributes the job keeps for the object.</summary>
        public ShapeAttributeMap Attributes { get; set; }

        public virtual object this[ShapeAttribute attribute]
        {
            get { return Attributes[attribute]; }
        }
    }
}
