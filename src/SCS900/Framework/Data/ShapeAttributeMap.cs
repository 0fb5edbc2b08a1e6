/*
 * Holds attribute values keyed by ShapeAttribute instance. The indexer reads and writes them and
 * treats null as no value, and enumeration yields the stored pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A set of attribute values by attribute.
    /// </summary>
    public class ShapeAttributeMap : IShapeAttributeMap
    {
        /// <summary>
        /// Keys compare by reference, since ShapeAttribute overrides no equality: a new
        /// ShapeAttribute with the same name is a different key.
        /// </summary>
        private readonly Dictionary<ShapeAttribute, object> values = new Dictionary<ShapeAttribute, object>();

        public ShapeAttributeMap()
        {
        }

        public ShapeAttributeMap(IEnumerable<KeyValuePair<ShapeAttribute, object>> values)
        {
            foreach (KeyValuePair<ShapeAttribute, object> value in values)
            {
                // Assigning through the indexer, not Add, lets a repeated key keep its last value
                // instead of throwing; null values are stored here as given.
                this.values[value.Key] = value.Value;
            }
        }

        public object this[ShapeAttribute attribute]
        {
            get
            {
                object value;
                return values.TryGetValue(attribute, out value) ? value : null;
            }
            set
            {
                // Setting null removes the entry, so it reads back as null and enumeration skips
                // it.
                if (value == null)
                {
                    values.Remove(attribute);
                }
                else
                {
                    values[attribute] = value;
                }
            }
        }

        public IEnumerator<KeyValuePair<ShapeAttribute, object>> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
