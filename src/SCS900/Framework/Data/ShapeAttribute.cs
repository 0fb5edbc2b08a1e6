using System;
using System.Linq;
using System.Reflection;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// An attribute that job points or lines can carry, with the type of its values.
    /// </summary>
    public sealed class ShapeAttribute
    {
        public ShapeAttribute(string name, Type classType)
        {
            Name = name;
            ClassType = classType;
        }

        public string Name { get; private set; }

        /// <summary>The type every value of the attribute has.</summary>
        public Type ClassType { get; private set; }

        /// <summary>The attribute of that name among the static members of the class (PointAttributes, PolylineAttributes), or null.</summary>
        public static ShapeAttribute Find(Type attributes, string name)
        {
            FieldInfo field = attributes.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(ShapeAttribute) && f.Name == name);
            return field == null ? null : (ShapeAttribute)field.GetValue(null);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
