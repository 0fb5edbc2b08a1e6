using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A point that is only a location, with no job point behind it.
    /// </summary>
    public class LocationPoint : IGCPoint
    {
        private NLLocation location;

        public LocationPoint(NLLocation location)
        {
            this.location = location;
        }

        public NLLocation Location
        {
            get { return location; }
            set { location = value; }
        }

        public string Name
        {
            get { return null; }
        }

        /// <summary>A bare location has no attributes.</summary>
        public object this[ShapeAttribute attribute]
        {
            get { return null; }
        }
    }
}
