using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A point that is only a location, with no job point behind it.
    /// </summary>
    public class LocationPoint : IGCPoint
    {
        private NLLocation location;
        private string name;

        public LocationPoint(NLLocation location)
        {
            this.location = location;
        }

        /// <summary>A named location, such as a node of a section.</summary>
        public LocationPoint(NLLocation location, string name)
        {
            this.location = location;
            this.name = name;
        }

        public NLLocation Location
        {
            get { return location; }
            set { location = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool IsVisible()
        {
            return true;
        }

        /// <summary>A bare location has no attributes.</summary>
        public object this[ShapeAttribute attribute]
        {
            get { return null; }
        }
    }
}
