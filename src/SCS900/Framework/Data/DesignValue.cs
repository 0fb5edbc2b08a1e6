/*
 * Carries an inspection criterion's design value as a value type: the kind, subkind, number and
 * tolerance are fixed at construction, while the colour, position and text can be set afterwards.
 */
using System.Drawing;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A design value of an inspection criterion: a number, a colour, a position or a text, with
    /// its tolerance.
    /// </summary>
    public struct DesignValue
    {
        public DesignValue(DesignValueTypes type, DesignValueSubTypes subType, double value, double? tolerance)
            : this()
        {
            DesignValueType = type;
            DesignValueSubType = subType;
            AsDouble = value;
            Tolerance = tolerance;
        }

        public DesignValueTypes DesignValueType { get; private set; }

        public DesignValueSubTypes DesignValueSubType { get; private set; }

        public double AsDouble { get; private set; }

        /// <summary>
        /// Setting this on a copy, such as a value read from a property or a nullable, changes only
        /// that copy.
        /// </summary>
        public Color AsColor { get; set; }

        public DesignValueNorthingEasting AsNorthingEasting { get; set; }

        public string AsString { get; set; }

        /// <summary>
        /// Null when the criterion has no tolerance; zero is still a tolerance.
        /// </summary>
        public double? Tolerance { get; private set; }
    }

    /// <summary>A design position.</summary>
    public struct DesignValueNorthingEasting
    {
        public DesignValueNorthingEasting(double northing, double easting)
            : this()
        {
            Northing = northing;
            Easting = easting;
        }

        public double Northing { get; private set; }

        public double Easting { get; private set; }
    }
}
