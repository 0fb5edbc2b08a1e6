using System;
using System.Collections.Generic;
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// The design point of a utility object that an inspection checks, with the criteria to
    /// check and the point measured for it.
    /// </summary>
    public interface IGCCheckPoint
    {
        IGCUtilityObject OriginalObject { get; }

        IGCPoint DesignPoint { get; }

        IGCPoint MeasuredPoint { get; }

        Guid SyncId { get; }

        Guid IssueId { get; }

        string Name { get; }

        NLLocation Location { get; }

        Guid ProjectGuid { get; }

        Guid ObjectGuid { get; }

        Guid InspectionCollectionGuid { get; }

        IEnumerable<IGCInspectionDesignCriterion> InspectionCollection { get; }

        Dictionary<Guid, NLSmartString> AllInspectionCollections { get; }

        void UpdateDesignPtLocation(NLLocation loc);
    }
}
