/*
 * Holds a utility node's name, design point and a GCUtilityObjectInfo, and answers the
 * utility-object queries (guids, criteria, display strings) by passing them to that info. The
 * guids are hashed from the name, so a node of the same name gets the same guids each time the job
 * is read. Its one inspection collection is the info's criterion list, which GCVclDocument fills
 * from criterion records after the node is made.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Data.JobData
{
    /// <summary>
    /// A utility node of the design, such as a manhole, at its design point.
    /// </summary>
    public class GCUtilityNode : IGCUtilityNodePoint
    {
        public GCUtilityNode(string name, NLLocation location, string nodeType)
        {
            Name = name;
            Location = location;
            // The network type is fixed as "Utility"; nodeType is the node record's type field, or
            // "Manhole" when the record has none.
            Info = new GCUtilityObjectInfo(name, nodeType, "Utility");
        }

        public GCUtilityObjectInfo Info { get; private set; }

        public string Name { get; private set; }

        public NLLocation Location { get; set; }

        public bool IsVisible()
        {
            return true;
        }

        public object this[ShapeAttribute attribute]
        {
            // Only the name attribute is answered; every other attribute gives null, as the node
            // keeps no attribute map.
            get { return attribute == PointAttributes.Name ? Name : null; }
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
            // A new dictionary on each get, holding the node's single collection: its guid mapped
            // to "NAME inspection".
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
