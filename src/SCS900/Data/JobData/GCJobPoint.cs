using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A point stored in the job, with its name, feature code and attributes.
    /// </summary>
    public class GCJobPoint : IGCPoint
    {
        public GCJobPoint(string name, NLLocation location, string code)
        {
            Name = name;
            Location = location;
            Code = code;
            Attributes = new ShapeAttributeMap();
        }

        public string Name { get; private set; }

        public NLLocation Location { get; private set; }

        /// <summary>The feature code, or null.</summary>
        public string Code { get; private set; }

        /// <summary>The attributes the job keeps for the point.</summary>
        public ShapeAttributeMap Attributes { get; set; }

        public object this[ShapeAttribute attribute]
        {
            get { return attribute == PointAttributes.Name ? Name : Attributes[attribute]; }
        }
    }
}
