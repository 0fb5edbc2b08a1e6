/*
 * Presents one design point on a utility line polyline as an IGCCheckPoint. Identity and
 * inspection data (project, object and inspection collection GUIDs, criteria) come from the line.
 * Name and Location come from the design point, and Slope, SlopeTolerance and MinimumSlope are
 * read live from the line on every access. One constructor is for a design-only check point, with
 * no measured point and empty sync and issue ids. The other takes a measured point and both ids.
 * UpdateDesignPtLocation moves the design point itself, so Name and Location reflect the new
 * position right away.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.DataModel
{
    public class LinePtCheckPoint : IGCCheckPoint
    {
        #region Members
        private readonly IGCUtilityLinePolyline m_line;
        private readonly IGCPoint m_designPoint;
        private readonly IGCPoint m_measuredPoint;
        private readonly Guid m_syncId = Guid.Empty;
        private readonly Guid m_issueId = Guid.Empty;
        #endregion

        public LinePtCheckPoint(IGCUtilityLinePolyline line, IGCPoint designPoint)
        {
            m_line = line;
            m_designPoint = designPoint;
            // The two-argument form is for a point not yet measured: MeasuredPoint stays null and
            // both ids are Guid.Empty.
            m_measuredPoint = null;
            m_syncId = Guid.Empty;
            m_issueId = Guid.Empty;
        }

        public LinePtCheckPoint(IGCUtilityLinePolyline line, IGCPoint designPoint, IGCPoint measuredPoint, Guid syncId, Guid issueId)
        {
            m_line = line;
            m_designPoint = designPoint;
            m_measuredPoint = measuredPoint;
            m_syncId = syncId;
            m_issueId = issueId;
        }

        #region Properties
        /// <summary>
        /// The line, not the design point, is the original object, so every GUID and inspection
        /// property below describes the line.
        /// </summary>
        public IGCUtilityObject OriginalObject
        {
            get { return m_line; }
        }

        public IGCPoint DesignPoint
        {
            get { return m_designPoint; }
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

        public double Slope
        {
            get { return m_line.Slope; }
        }

        public double? SlopeTolerance
        {
            get { return m_line.SlopeTolerance; }
        }

        public double? MinimumSlope
        {
            get { return m_line.MinimumSlope; }
        }
        #endregion

        public void UpdateDesignPtLocation(NLLocation loc)
        {
            // Sets Location on the shared design point object, so anything else holding that point
            // also sees the move.
            m_designPoint.Location = loc;
        }
    }
}
