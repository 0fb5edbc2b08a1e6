/*
 * Presents a utility node point as an IGCCheckPoint. The node serves as both the original object
 * and the design point, so identity, inspection data, Name and Location all come from the same
 * object. The measured point and the sync and issue ids are fixed at construction and exposed
 * read-only.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    public class NodeCheckPoint : IGCCheckPoint
    {
        #region Members
        private readonly IGCUtilityNodePoint m_nodePoint;
        private readonly IGCPoint m_measuredPoint;
        private readonly Guid m_syncId = Guid.Empty;
        private readonly Guid m_issueId = Guid.Empty;
        #endregion

        public NodeCheckPoint(IGCUtilityNodePoint point, IGCPoint measuredPoint, Guid syncId, Guid issueId)
        {
            m_nodePoint = point;
            m_measuredPoint = measuredPoint;
            m_syncId = syncId;
            m_issueId = issueId;
        }

        #region Properties
        /// <summary>
        /// The same node instance is returned here and by DesignPoint, so ProjectGuid and Location
        /// both come from one object.
        /// </summary>
        public IGCUtilityObject OriginalObject
        {
            get { return m_nodePoint; }
        }

        public IGCPoint DesignPoint
        {
            get { return m_nodePoint; }
        }

        public IGCPoint MeasuredPoint
        {
            get { return m_measuredPoint; }
        }

        public Guid SyncId
        {
            get { return m_syncId; }
        }

        public Guid IssueId
        {
            get { return m_issueId; }
        }

        public string Name
        {
            get { return DesignPoint.Name; }
        }

        public NLLocation Location
        {
            get { return DesignPoint.Location; }
        }

        public Guid ProjectGuid
        {
            get { return OriginalObject.ProjectGuid; }
        }

        public Guid ObjectGuid
        {
            get { return OriginalObject.ObjectGuid; }
        }

        public Guid InspectionCollectionGuid
        {
            get { return OriginalObject.InspectionCollectionGuid; }
        }

        public IEnumerable<IGCInspectionDesignCriterion> InspectionCollection
        {
            get { return OriginalObject.InspectionCollection; }
        }

        public Dictionary<Guid, NLSmartString> AllInspectionCollections
        {
            get { return OriginalObject.AllInspectionCollections; }
        }
        #endregion

        public void UpdateDesignPtLocation(NLLocation loc)
        {
        }
    }
}
