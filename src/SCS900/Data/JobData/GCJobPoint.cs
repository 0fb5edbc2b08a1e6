using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A point stored in the job, with its name, feature code and attributes.
    /// </summary>
    public class GCJobPoint : GCBaseJobShapeObject, IGCPoint
    {
        public GCJobPoint(string name, NLLocation location, string code)
        {
            Name = name;
            Location = location;
            Code = code;
        }

        public string Name { get; private set; }

        public NLLocation Location { get; set; }

        public bool IsVisible()
        {
            return true;
        }

        /// <summary>The feature code, or null.</summary>
        public string Code { get; private set; }

        public override object this[ShapeAttribute attribute]
        {
            get { return attribute == PointAttributes.Name ? Name : base[attribute]; }
        }
    }
}
