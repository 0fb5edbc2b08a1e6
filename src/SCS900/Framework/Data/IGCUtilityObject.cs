using System;
using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A designed utility object (a node such as a manhole, or a pipe) with the criteria it is
    /// inspected against.
    /// </summary>
    public interface IGCUtilityObject
    {
        Guid ProjectGuid { get; }

        Guid ObjectGuid { get; }

        /// <summary>The collection of criteria the object is inspected against.</summary>
        Guid InspectionCollectionGuid { get; }

        IEnumerable<IGCInspectionDesignCriterion> InspectionCollection { get; }

        /// <summary>The names of the criteria collections the object has, by their guid.</summary>
        Dictionary<Guid, NLSmartString> AllInspectionCollections { get; }

        /// <summary>The kind of object, such as Manhole or Pipe.</summary>
        NLSmartString DisplayObjectTypeString { get; }

        /// <summary>The kind of network the object belongs to.</summary>
        NLSmartString NetworkTypeString { get; }
    }
}
