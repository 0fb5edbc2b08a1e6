/*
 * Declares the fixed set of attributes a job line can carry. Each is one shared ShapeAttribute
 * instance that names its value type.
 */
using System;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The attributes a job line can carry.
    /// </summary>
    public static class PolylineAttributes
    {
        /// <summary>
        /// Each field's name equals its attribute name, so ShapeAttribute.Find, which matches on
        /// the field name, returns these instances.
        /// </summary>
        public static readonly ShapeAttribute Description = new ShapeAttribute("Description", typeof(string));
        public static readonly ShapeAttribute DataGroup = new ShapeAttribute("DataGroup", typeof(jobDataGroup));
        public static readonly ShapeAttribute StartStation = new ShapeAttribute("StartStation", typeof(double));
        public static readonly ShapeAttribute FirstPointName = new ShapeAttribute("FirstPointName", typeof(string));
        public static readonly ShapeAttribute CreatedTime = new ShapeAttribute("CreatedTime", typeof(DateTime));
    }
}
