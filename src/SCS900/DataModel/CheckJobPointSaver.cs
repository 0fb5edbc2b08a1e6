/*
 * Records a surveyed inspection as a job point in the shape object database, optionally with
 * pass/fail results and a separate design point. A caller builds the object around a check point,
 * sets the properties, then calls SavePoint. SavePoint creates the point at MeasuredLocation
 * inside a batched map update and fills one attribute map with identifiers, record type, optional
 * results, operator, design references, raw GPS and design coordinates, writing it once at the
 * end. The check point must be non-null, because its ProjectGuid, ObjectGuid and Location are read
 * unconditionally. SaveInspectionResults may generate a SyncID and store it back on this object.
 */
using System;
using System.Linq;
using System.Text;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using System.Diagnostics;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Used to save a job point with inspection results and/or linked with a design point
    /// </summary>
    public class CheckJobPointSaver
    {
        public string CheckedPointName { get; set; }
        public string CheckedPointDescription { get; set; }
        public string CheckDesignPointName { get; set; }
        public jobPointRecType MeasuredPointRecType { get; set; }
        public jobPointSubType MeasuredPointSubType { get; set; }

        /// <summary>
        /// a flag to indicate whether the test result is pass or fail
        /// </summary>
        public bool ReportPassed { get; set; }

        /// <summary>
        /// user entered notes for the inspection
        /// </summary>
        public string UserNotes { get; set; }

        /// <summary>
        /// Sometimes this point can also contain custom raw data gathered from a question in a CheckList
        /// </summary>
        public CustomRawGpsData CustomRawGpsData { get; set; }

        /// <summary>
        /// Notes start with UserNotes, then each photo path wrapped in [Photo] markers, while
        /// photos lists each path followed by a semicolon. For example, UserNotes "ok" with
        /// PhotoFiles {"a.jpg","b.jpg"} gives notes "ok\r\n[Photo]a.jpg[Photo][Photo]b.jpg[Photo]"
        /// and photos "a.jpg;b.jpg;". Null or empty PhotoFiles gives empty photos and notes equal
        /// to UserNotes or "".
        /// </summary>
        public void GeneratedNotesAndPhotos(out string notes, out string photos)
        {
            StringBuilder notesBuilder = new StringBuilder(), photoBuilder = new StringBuilder();
            if (!string.IsNullOrEmpty(this.UserNotes))
                notesBuilder.Append(UserNotes);
            if (this.PhotoFiles != null)
            {
                // The line break is added whenever at least one photo exists, even when UserNotes
                // is empty, so notes can then begin with "\r\n".
                if (this.PhotoFiles.Length > 0)
                    notesBuilder.Append("\r\n");
                for (int i = 0; i < this.PhotoFiles.Length; ++i)
                {
                    string photoFilePath = this.PhotoFiles[i];
                    notesBuilder.Append("[Photo]");
                    notesBuilder.Append(photoFilePath);
                    notesBuilder.Append("[Photo]");
                    photoBuilder.Append(photoFilePath + ";");
                }
            }
            notes = notesBuilder.ToString();
            photos = photoBuilder.ToString();
        }

        public string[] PhotoFiles { get; set; }

        public IGCInspectionDesignCriterion[] DesignCriteria { get; set; }

        public string OperatorName { get; set; }

        public Brimeto.Notelib.NLLocation MeasuredLocation { get; set; }

        public IDeviceData MeasuredLocationRawData { get; set; }

        /// <summary>
        /// decides whether we need to store inspection results
        /// </summary>
        public bool ShouldStoreInspectionResults { get; set; }

        /// <summary>
        /// if set then sync id will be taken from this variable
        /// </summary>
        public Guid? SyncID { get; set; }

        /// <summary>
        /// if provided the result id will come from outside this class
        /// </summary>
        public Guid ResultId { get; set; }

        /// <summary>
        /// use this if you need to add the inspection pass/fail to an existing issue in this feature
        /// </summary>
        public Guid? IssueId { get; set; }

        public IGCCheckPoint CheckPoint { get; set; }

        public Guid CheckReportType { get; set; }

        public bool ShouldCreateCheckDesignPoint { get; set; }

        public Brimeto.Notelib.NLLocation CheckDesignPointLocation { get; set; }

        public FEATURE_TYPE FeatureType { get; set; }

        public IGCPoint DesignPointToLinkTo { get; set; }

        public IGCPoint PreviousInspectionPoint { get; set; }

        public jobInspectionMeasureType MeasurementType { get; set; }

        public string RunName { get; set; }

        public string NetworkName { get; set; }

        public string StructureName { get; set; }

        public string StructureType { get; set; }

        public string AdditionalData { get; set; }

        /// <summary>
        /// Only the check point is taken here; every other value is set through properties before
        /// SavePoint is called.
        /// </summary>
        public CheckJobPointSaver(IGCCheckPoint checkPoint)
        {
            this.CheckPoint = checkPoint;
        }

        /// <summary>
        /// saves all the inspection stuff
        /// </summary>
        private void SaveInspectionResults(IShapeAttributeMap attributes)
        {
            // hasSyncId records whether the caller supplied a non-empty id before one is
            // generated, and the generated Guid is written back to SyncID so later reads see the
            // same value.
            bool hasSyncId = this.SyncID != null && this.SyncID.Value != Guid.Empty;
            if (!hasSyncId)
                this.SyncID = Guid.NewGuid();
            JOB_INSPECTION_RESULT_GROUP inspGroup = new JOB_INSPECTION_RESULT_GROUP();
            inspGroup.gSyncId = this.SyncID.Value;
            inspGroup.eInspectionResult = this.ReportPassed ? jobInspectionResultType.jobInspectionResultTypePass : jobInspectionResultType.jobInspectionResultTypeFail;
            GeneratedNotesAndPhotos(out inspGroup.wzNote, out inspGroup.wzPhotos);
            // An issue record is attached only when the caller supplied the sync id and IssueId is
            // non-empty; a freshly generated sync id never produces an issue, even if IssueId is
            // set.
            if (hasSyncId && this.IssueId != null && this.IssueId != Guid.Empty)
            {
                var issue = new JOB_INSPECTION_RESULT_ISSUE();
                issue.gIssueId = this.IssueId.Value;
                issue.issueDateTime = new SYSTEMTIME(DateTime.Now);
                issue.bSentToServer = false;
                attributes[PointAttributes.InspectionResultIssue] = issue;
            }
            attributes[PointAttributes.InspectionResultGroup] = inspGroup;
            // Criteria results go into the same attribute map, after the group and any issue
            // record.
            SaveInspectionCriteriaResults(attributes);
        }

        private void SaveInspectionCriteriaResults(IShapeAttributeMap attributes)
        {
            // With no criteria, no collection is registered in the database and no criteria
            // attribute is written.
            if (this.DesignCriteria == null || this.DesignCriteria.Length == 0)
                return;
            Debug.Assert(CheckPoint != null);
            JOB_VCL_OBJ_REF vclObjRef = new JOB_VCL_OBJ_REF();
            vclObjRef.gProject = CheckPoint.ProjectGuid;
            vclObjRef.gObject = this.CheckReportType;
            // One collection is registered per call, keyed by the project guid and
            // CheckReportType, with the object and network type strings converted to US English;
            // each criterion below is registered under this collection id.
            uint collectionId = Data.DataManagement.SCS900ShapeObjectDB.Instance.AddInspectionCriteriaCollection(vclObjRef, CheckPoint.OriginalObject.DisplayObjectTypeString.ToUSEnglish(), CheckPoint.OriginalObject.NetworkTypeString.ToUSEnglish());
            // The results array is parallel to DesignCriteria: entry i holds the database ids and
            // pass/fail of criterion i.
            JOB_INSPECTION_RESULT[] results = new JOB_INSPECTION_RESULT[this.DesignCriteria.Length];
            for (int i = 0; i < this.DesignCriteria.Length; i++)
            {
                IGCInspectionDesignCriterion c = this.DesignCriteria[i];
                uint criterionId = Data.DataManagement.SCS900ShapeObjectDB.Instance.AddInspectionCriterion(collectionId, c.CriteriaGuid, c.CriteriaQuestion.ToString());
                JOB_INSPECTION_RESULT inspResult = new JOB_INSPECTION_RESULT();
                inspResult.iCollectionId = collectionId;
                inspResult.iCriterionId = criterionId;
                inspResult.eInspectionResult = c.PassedInspection ? jobInspectionResultType.jobInspectionResultTypePass : jobInspectionResultType.jobInspectionResultTypeFail;
                results[i] = inspResult;
            }
            attributes[PointAttributes.InspectionCritieraResults] = results;
        }

        public void SaveVclObjRef(IShapeAttributeMap attributes, Guid projectId, Guid objectId)
        {
            var vclObjRef = new JOB_VCL_OBJ_REF();
            vclObjRef.gProject = projectId;
            vclObjRef.gObject = objectId;
            attributes[PointAttributes.VclDesignRef] = vclObjRef;
        }

        public void SaveVclObjProps(IShapeAttributeMap attributes, string networkName, string structureName, string structureType, string additionalData, string runName)
        {
            JOB_VCL_OBJ_PROPS vclObjProps = new JOB_VCL_OBJ_PROPS();
            vclObjProps.wzNetworkName = networkName;
            vclObjProps.wzStructureName = structureName;
            vclObjProps.wzStructureType = structureType;
            vclObjProps.wzAdditionalData = additionalData;
            vclObjProps.wzRunName = runName;
            attributes[PointAttributes.VclDesignProps] = vclObjProps;
        }

        public void SaveOperatorName(IShapeAttributeMap attributes, string operatorName)
        {
            // A null or empty name writes nothing; when written, the operator level is always
            // expert.
            if (!string.IsNullOrEmpty(operatorName))
            {
                var operatorInfo = new JOB_OPERATOR_INFO();
                operatorInfo.eLevel = jobOperatorLevels.jobOperatorExpert;
                operatorInfo.wzName = operatorName;
                attributes[PointAttributes.OperatorInfo] = operatorInfo;
            }
        }

        public void SaveRawAndDeviceDetails(IShapeAttributeMap attributes, IDeviceData rawPos, MEASUREMODE measureMode, CustomRawGpsData customRawGpsData)
        {
            // When no device data is given, the device data of the custom checklist GPS data is
            // used instead; with neither present nothing is saved.
            if (rawPos == null)
            {
                if (customRawGpsData != null)
                    rawPos = customRawGpsData.DeviceData;
            }
            if (rawPos == null)
                return;
            // The pole height comes from the document manager for the given measure mode, and the
            // custom geodetic location is passed only when custom data exists.
            AddPointToDBWorkflow.SaveRawData(rawPos, attributes, GCDocumentManager.Instance.GetCurrentPoleHeight(measureMode), (null != customRawGpsData) ? customRawGpsData.GeodeticLocation : null);
            AddPointToDBWorkflow.SaveDeviceDetails(rawPos, attributes);
        }

        public void SaveDesignPointInfo(IShapeAttributeMap attributes, NLLocation designPtLoc, string designPointName)
        {
            // The design coordinates are copied as easting from x, northing from y and elevation
            // from z.
            var designPt = new JOB_DESIGN_POINT();
            designPt.wzDesignPointName = designPointName;
            designPt.dDesignE = designPtLoc.x;
            designPt.dDesignN = designPtLoc.y;
            designPt.dDesignElv = designPtLoc.z;
            attributes[PointAttributes.DesignPoint] = designPt;
        }

        /// <summary>
        /// Creates a second job point at loc with its own fresh inspection id, the same VCL
        /// reference and properties as the measured point, and a LinkedResultID pointing to
        /// resultId. Its data group depends on ShouldStoreInspectionResults. Attributes are written
        /// before returning so SavePoint can read the inspection id back from the point.
        /// </summary>
        protected IGCPoint CreateCheckDesignPoint(string name, jobPointSubType subType, NLLocation loc, Guid resultId)
        {
            var designPt = SCS900ShapeObjectDB.Instance.CreateJobPoint(loc, name);
            IShapeAttributeMap attrs = SCS900ShapeObjectDB.Instance.CreateAttributeMap(designPt);
            attrs[PointAttributes.DataGroup] = this.ShouldStoreInspectionResults ? jobDataGroup.jobDataDesignInspectionPointGroup : jobDataGroup.jobDataGeneralInspectionPointGroup;
            var inspID = new JOB_INSPECTION_ID();
            inspID.gInspectionID = Guid.NewGuid();
            attrs[PointAttributes.InspectionID] = inspID;
            this.SaveVclObjRef(attrs, this.CheckPoint.ProjectGuid, this.CheckPoint.ObjectGuid);
            this.SaveVclObjProps(attrs, this.NetworkName, this.StructureName, this.StructureType, this.AdditionalData, this.RunName);
            var linkedResultId = new JOB_LINKED_RESULT_ID();
            linkedResultId.gInspectionID = resultId;
            attrs[PointAttributes.LinkedResultID] = linkedResultId;
            attrs[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.vclArcInspectionPointRecType, subType, jobPrecisionType.vclprecOrded);
            SCS900ShapeObjectDB.Instance.SetAttributeValues(designPt, attrs);
            return designPt;
        }

        public IGCPoint SavePoint(IGCUIFactory uiFactory, IGCMapManager mapManager)
        {
            IGCPoint newPoint = null;
            // The sound plays before any database work starts.
            uiFactory.Application.SoundManager.PlayAsyncSound(SoundType.SoundTypeMovedToNextPoint);
            using (IGCMapBatchedUpdateDrawing batch = mapManager.GetPlanMap().CreateJobUpdator())
            {
                // All point creation and attribute writes happen between StartUpdateDrawing and
                // FinishUpdateDrawing so the plan map redraws once; the using block disposes the
                // batch afterwards.
                batch.StartUpdateDrawing(null);
                newPoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(this.MeasuredLocation, this.CheckedPointName);
                IShapeAttributeMap attributes = SCS900ShapeObjectDB.Instance.CreateAttributeMap(newPoint);
                attributes[PointAttributes.DataGroup] = jobDataGroup.jobDataInspectionPointGroup;
                var inspID = new JOB_INSPECTION_ID();
                // When results are stored, the point's inspection id is the caller's ResultId;
                // otherwise it gets a new Guid and ResultId serves only as a link below.
                Guid resultId = this.ShouldStoreInspectionResults ? this.ResultId : Guid.NewGuid();
                inspID.gInspectionID = resultId;
                attributes[PointAttributes.InspectionID] = inspID;
                if (!string.IsNullOrEmpty(this.CheckedPointDescription))
                    attributes[PointAttributes.Description] = this.CheckedPointDescription;
                // The precision part of the record type is derived from the raw device data of the
                // measurement.
                attributes[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(
                    this.MeasuredPointRecType, this.MeasuredPointSubType, AddPointToDBWorkflow.GetPrecisionType(this.MeasuredLocationRawData));
                if (this.ShouldStoreInspectionResults)
                {
                    SaveInspectionResults(attributes);
                }
                if (!string.IsNullOrEmpty(this.OperatorName))
                {
                    var operatorInfo = new JOB_OPERATOR_INFO();
                    operatorInfo.eLevel = jobOperatorLevels.jobOperatorExpert;
                    operatorInfo.wzName = this.OperatorName;
                    attributes[PointAttributes.OperatorInfo] = operatorInfo;
                }
                SaveVclObjRef(attributes, this.CheckPoint.ProjectGuid, this.CheckPoint.ObjectGuid);
                SaveVclObjProps(attributes, this.NetworkName, this.StructureName, this.StructureType, this.AdditionalData, this.RunName);
                // The measure mode is fixed to NED when looking up the pole height.
                SaveRawAndDeviceDetails(attributes, this.MeasuredLocationRawData, MEASUREMODE.NED, this.CustomRawGpsData);
                // The design point info uses the check point's location, not
                // CheckDesignPointLocation.
                SaveDesignPointInfo(attributes, this.CheckPoint.Location, this.CheckDesignPointName);
                AddPointToDBWorkflow.SaveWorkOrderAttributes(attributes);
                // Either a new design point is created and linked, or the measured point is tied
                // directly to the check point's design object.
                if (this.ShouldCreateCheckDesignPoint)
                {
                    IGCPoint designPt = CreateCheckDesignPoint(this.CheckDesignPointName, this.MeasuredPointSubType, this.CheckDesignPointLocation, this.ResultId);
                    // When results are stored, the measured point already carries ResultId as its
                    // own inspection id and the new design point links to it; otherwise the
                    // measured point links to ResultId itself.
                    if (!this.ShouldStoreInspectionResults)
                    {
                        var linkedResultId = new JOB_LINKED_RESULT_ID();
                        linkedResultId.gInspectionID = this.ResultId;
                        attributes[PointAttributes.LinkedResultID] = linkedResultId;
                    }
                    // The design point's freshly generated inspection id is read back so the
                    // measured point's inspection info refers to the design point just created.
                    var inspId = (JOB_INSPECTION_ID)designPt[PointAttributes.InspectionID];
                    var inspInfo = new JOB_INSPECTION_INFO();
                    inspInfo.gInspectionDesignPointID = inspId.gInspectionID;
                    inspInfo.eInspectionMeasurementType = this.MeasurementType;
                    attributes[PointAttributes.InspectionInfo] = inspInfo;
                }
                else
                {
                    // Without a design point to link to, a LinkedResultID is written only when
                    // ResultId is non-empty.
                    if (this.DesignPointToLinkTo == null)
                    {
                        if (ResultId != Guid.Empty)
                        {
                            var linkedResultId = new JOB_LINKED_RESULT_ID();
                            linkedResultId.gInspectionID = this.ResultId;
                            attributes[PointAttributes.LinkedResultID] = linkedResultId;
                        }
                    }
                    // Design info is derived from FeatureType before the inspection info is added.
                    AddPointToDBWorkflow.SaveDesignInfo(attributes, this.FeatureType);
                    var inspInfo = new JOB_INSPECTION_INFO();
                    // The design object's guid: a node's own, or the pipe's for a point on a pipe.
                    inspInfo.gInspectionDesignPointID = this.CheckPoint.ObjectGuid;
                    attributes[PointAttributes.InspectionInfo] = inspInfo;
                }
                // The map only collects values until here; this single call stores every attribute
                // set above on the new point.
                SCS900ShapeObjectDB.Instance.SetAttributeValues(newPoint, attributes);
                batch.FinishUpdateDrawing();
            }
            return newPoint;
        }
    }
}
