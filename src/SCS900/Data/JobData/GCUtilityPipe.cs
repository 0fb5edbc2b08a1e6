using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A pipe of the utility design, straight from one node to another.
    /// </summary>
    public class GCUtilityPipe : SCS900Polyline, IGCUtilityLinePolyline
    {
        private readonly string name;

        public GCUtilityPipe(string name, GCUtilityNode from, GCUtilityNode to, double diameter)
        {
            this.name = name;
            Diameter = diameter;
            AddSegment(new NLLineSegment(from, to, false, 0.0, 0.0));
            Info = new GCUtilityObjectInfo(name, "Pipe", "Utility");
        }

        public GCUtilityObjectInfo Info { get; private set; }

        public override string Name
        {
            get { return name; }
        }

        /// <summary>The inside diameter (metres), or the "no value" marker.</summary>
        public double Diameter { get; private set; }

        /// <summary>The design slope from the start node's elevation to the end node's.</summary>
        public double Slope
        {
            get
            {
                NLLocation from = GetPoint(0).Location;
                NLLocation to = GetPoint(1).Location;
                double vertical;
                return from.VerticalDistance(to, out vertical) && Length > 0.0 ? vertical / Length : NLConstants.NL_MISSING_DOUBLE;
            }
        }

        /// <summary>The tolerance of the pipe's slope criterion, if it has one.</summary>
        public double? SlopeTolerance
        {
            get { return Criterion("slope", c => c.Tolerance); }
        }

        /// <summary>The value of the pipe's minimum slope criterion, if it has one.</summary>
        public double? MinimumSlope
        {
            get { return Criterion("minslope", c => c.DesignValue); }
        }

        private double? Criterion(string kind, Func<GCInspectionCriterion, double?> value)
        {
            GCInspectionCriterion criterion = Info.Criteria.OfType<GCInspectionCriterion>().FirstOrDefault(c => c.Kind == kind);
            return criterion == null ? null : value(criterion);
        }

        public Guid ProjectGuid
        {
            get { return GCUtilityObjectInfo.ProjectGuid; }
        }

        public Guid ObjectGuid
        {
            get { return Info.ObjectGuid; }
        }

        public Guid InspectionCollectionGuid
        {
            get { return Info.InspectionCollectionGuid; }
        }

        public IEnumerable<IGCInspectionDesignCriterion> InspectionCollection
        {
            get { return Info.Criteria; }
        }

        public Dictionary<Guid, NLSmartString> AllInspectionCollections
        {
            get { return new Dictionary<Guid, NLSmartString> { { Info.InspectionCollectionGuid, Info.CollectionName } }; }
        }

        public NLSmartString DisplayObjectTypeString
        {
            get { return NLSmartString.FromFixedText(Info.ObjectType); }
        }

        public NLSmartString NetworkTypeString
        {
            get { return NLSmartString.FromFixedText(Info.NetworkType); }
        }
    }
}
