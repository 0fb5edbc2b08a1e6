/*
 * Computes cut, fill, net volume and surface area inside closed boundary polylines the user picks,
 * and turns the results into a report. The constructor caches a gray map polyline for each
 * polyline returned by the shape database. AddNewLine toggles polylines in and out of the selected
 * list, closing open ones with the user's consent. GenerateReport sets up the native earth
 * reporter on first use and calls CalculateVolume, which runs one native computation per selected
 * boundary and sums them. It then calls CalculateBaseAreaAndPerimeter. Design-surface overlap
 * checks can switch a measured-to-design computation to a stockpile computation for boundaries
 * that miss the design.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// The selected polylines and the cached map objects are kept separately, so a polyline stays
    /// in the gray cache while it is selected and is drawn in blue instead.
    /// </summary>
    public class ComputeVolumeModel : BaseCogoModel
    {
        /// <summary>
        /// Native result codes. A failed native call that reports VC_NO_ERROR leaves the error
        /// message null.
        /// </summary>
        private const int VC_NO_ERROR = 0;
        private const int VC_NOLAYER = 35;
        private const int VC_FAILEDCREATEBOUNDARY = 36;
        private const int VC_FAILEDCREATEMEASUREDSURFACE = 37;
        private const int VC_CANTADDBREAKLINE = 38;
        private const int VC_CANTADDPOINT = 39;
        private const int VC_FAILEDCREATECUTFILLSURFACE = 40;
        private const int VC_FAILEDVOLUME = 41;
        private const int VC_FAILEDAREACOMPUTATION = 42;
        private const int VC_FAILEDTRIANGULATION = 43;
        private const int VC_RESERVED = 44;
        private const int VC_FAILEDCREATETTMSURFACE = 45;
        private const int VC_FAILEDCREATEBOUNDARYSURFACE = 46;

        /// <summary>
        /// Lookup table for GetErrorFromCode. VC_NO_ERROR and VC_RESERVED have no entry, so they
        /// map to an empty message.
        /// </summary>
        private static ERRSTRUCT[] sm_errors =
        {

            new ERRSTRUCT{eError = VC_NOLAYER, strError = SCS900Strings.Err_VolNolayer},
            new ERRSTRUCT{eError = VC_FAILEDCREATEBOUNDARY, strError = SCS900Strings.Err_VolFailedCreateBoundary},
            new ERRSTRUCT{eError = VC_FAILEDCREATEMEASUREDSURFACE, strError = SCS900Strings.Err_VolFailedCreateMeasuredSurface},
            new ERRSTRUCT{eError = VC_CANTADDBREAKLINE, strError = SCS900Strings.Err_VolCantAddBreakline},
            new ERRSTRUCT{eError = VC_CANTADDPOINT, strError = SCS900Strings.Err_VolCantAddPoint},
            new ERRSTRUCT{eError = VC_FAILEDCREATECUTFILLSURFACE, strError = SCS900Strings.Err_VolFailedCreateCutfillSurface},
            new ERRSTRUCT{eError = VC_FAILEDVOLUME, strError = SCS900Strings.Err_VolFailedVolume},
            new ERRSTRUCT{eError = VC_FAILEDAREACOMPUTATION, strError = SCS900Strings.Err_FailedAreaComputation},
            new ERRSTRUCT{eError = VC_FAILEDTRIANGULATION, strError = SCS900Strings.Err_FailedTriangulation},
            new ERRSTRUCT{eError = VC_FAILEDCREATETTMSURFACE, strError = SCS900Strings.Err_VolFailedCreateTtmSurface},
            new ERRSTRUCT{eError = VC_FAILEDCREATEBOUNDARYSURFACE, strError = SCS900Strings.Err_FailedCreateBoundarySurface}
        };

        /// <summary>
        /// Native volume engine. It is initialized with the job file on the first GenerateReport
        /// and released by Dispose.
        /// </summary>
        SCS900SurfaceUnmanaged.NativeEarthReporter m_earthReporter;
        string m_strJobFile;
        /// <summary>
        /// Set once the reporter has been given the job file. Init is then not called again for
        /// this model.
        /// </summary>
        bool m_bInitialized;
        /// <summary>
        /// Set once a design TIN file has been passed to the reporter. After that, a changed
        /// DesignTTMFile is not passed on.
        /// </summary>
        bool m_bDesignTtmSet;
        /// <summary>
        /// Selected boundaries, in the order they were added. Undo removes from the end, while
        /// AddNewLine can remove from any position.
        /// </summary>
        List<IGCPolyline> m_lstPolylinesAdded;
        /// <summary>
        /// Gray map polylines keyed by polyline object, built by the constructor. CloseBoundary's
        /// indexer throws KeyNotFoundException for a polyline that is not a key here.
        /// </summary>
        Dictionary<IGCPolyline, MapPolyline> m_dictMapObjects;
        /// <summary>
        /// Message from the last failed GenerateReport. It stays null on success and on
        /// cancellation.
        /// </summary>
        NLSmartString m_strLastError;

        /// <summary>
        /// Asks the UI whether an open polyline may be closed. Returning false leaves the selection
        /// unchanged.
        /// </summary>
        public delegate bool CloseLineRequestHandler(NLSmartString strErrorMsg);
        public event CloseLineRequestHandler OnCloseLineRequest;

        public event Action OnBeforeCloseLine;
        public event Action OnAfterCloseLine;

        /// <summary>
        /// Raised when VerifyReportData falls back from measured-to-design to stockpile, so
        /// listeners can show the new type.
        /// </summary>
        public event Action OnUpdateVolumeType;

        /// <summary>
        /// Set by CancelReportGeneration and reset at the start of each GenerateReport. Its handle
        /// is passed to every native call so they can stop early.
        /// </summary>
        NLManualResetEvent m_evtOperationCanceled;

        VOLCOMP_TYPE m_eCurrentVolumeType;
        double m_dDesignVerticalOffset;
        double m_dElevation;
        /// <summary>
        /// Expansion (positive) or shrinkage (negative) fraction. Zero means the volumes are left
        /// unscaled.
        /// </summary>
        double m_dScaleFactor;
        string m_strDesignTTMFile;
        IDesignSurface m_surfDesign;
        /// <summary>
        /// Passed to the reporter on every GenerateReport. The constructor starts it at -1.
        /// </summary>
        int m_iRoadTMContext;

        /// <summary>
        /// Linear search of sm_errors. An unknown code gives NLSmartString.Empty rather than null,
        /// so callers always get a usable string.
        /// </summary>
        private NLSmartString GetErrorFromCode(uint error)
        {
            NLSmartString strError = null;

            foreach (ERRSTRUCT err in sm_errors)
            {
                if (error == err.eError)
                {
                    strError = err.strError;
                    break;
                }
            }

            if (strError == null)
                strError = NLSmartString.Empty;

            return strError;
        }

        public VOLCOMP_TYPE CurrentVolumeType 
        { 
            get { return m_eCurrentVolumeType; }
            set { m_eCurrentVolumeType = value; }
        }
        
        public double VerticalDesignOffset 
        {
            get { return m_dDesignVerticalOffset; }
            set { m_dDesignVerticalOffset = value; }
        }

        public double Elevation 
        { 
            get { return m_dElevation; }
            set { m_dElevation = value; }
        }

        public double ScaleFactor 
        { 
            get { return m_dScaleFactor; }
            set { m_dScaleFactor = value; }
        }

        public string DesignTTMFile
        {
            get { return m_strDesignTTMFile; }
            set { m_strDesignTTMFile = value; }
        }

        public IDesignSurface DesignSurface
        {
            get { return m_surfDesign; }
            set { m_surfDesign = value; }
        }

        public int RoadTMContext
        {
            get { return m_iRoadTMContext; }
            set { m_iRoadTMContext = value; }
        }

        /// <summary>
        /// Sets the default state: stockpile volume, no design, no scaling. It then builds gray map
        /// objects for every polyline the shape database returns for an empty extents object and
        /// the filter value 3u.
        /// </summary>
        public ComputeVolumeModel(string jobFile)
        {
            m_lstPolylinesAdded = new List<IGCPolyline>();
            m_dictMapObjects = new Dictionary<IGCPolyline, Brimeto.SCS900.Framework.Map.MapPolyline>();

            m_bInitialized = false;
            m_bDesignTtmSet = false;

            m_dElevation = 0.0;
            m_dScaleFactor = 0.0;
            m_eCurrentVolumeType = VOLCOMP_TYPE.VC_STOCKPILE;
            m_earthReporter = new SCS900SurfaceUnmanaged.NativeEarthReporter();
            m_evtOperationCanceled = new NLManualResetEvent(false);
            m_strLastError = null;
            m_iRoadTMContext = -1;

            m_dDesignVerticalOffset = 0.0;
            m_surfDesign = null;
            m_strDesignTTMFile = null;

            m_strJobFile = jobFile;

            // create map objects for the traversed polylines
            IGCPolyline polyline;

            // The enumerator is disposed by the using block below, even if building a map object
            // throws.
            IEnumerator<IGCPolyline> polyEnum = SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), 3u).GetEnumerator();

            List<NLLocation> points;

            using (polyEnum)
            {
                while (polyEnum.MoveNext())
                {
                    polyline = polyEnum.Current;

                    // generate the map object
                    points = new List<NLLocation>();
                    for (int i = 0; i < polyline.PointCount; ++i)
                        points.Add(polyline.GetPoint(i).Location);

                    // The indexer overwrites an existing entry, so a polyline returned twice keeps
                    // one map object.
                    m_dictMapObjects[polyline] = CreateMapPolylineObject(points, Color.Gray, true);
                }
            }

        }

        /// <summary>
        /// This function adds a polyline to the list of currently selected polylines used to define
        /// the volume computation zone, or removes it if it is already selected
        /// <param name="polyline">the polyline being added</param>
        /// <param name="errorMsg">error message (if an error has occurred)</param>
        /// <returns>true if the selection was updated - false if not</returns>
        /// </summary>
        public override bool AddNewLine(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            errorMsg = null;

            // Only closed polylines can bound a volume. An open one needs a subscriber to
            // OnCloseLineRequest that agrees and a successful CloseBoundary; otherwise the
            // selection is not changed.
            if (!IsClosedLine(polyline))
            {
                NLSmartString strCloseBoundaryMsg = SCS900Strings.Lbl_VolumeCloseBoundaryPrompt;
                if (OnCloseLineRequest == null)
                    return false;

                if (!OnCloseLineRequest(strCloseBoundaryMsg))
                    return false;

                if (!CloseBoundary(polyline, out errorMsg))
                    return false;
            }

            // Toggle behavior: selecting an already selected polyline deselects it, and the method
            // still returns true.
            if (m_lstPolylinesAdded.Contains(polyline))
                m_lstPolylinesAdded.Remove(polyline);
            else
                m_lstPolylinesAdded.Add(polyline);

            return true;
        }

        /// <summary>
        /// Needs at least three points. The first and last points are compared with ==, which on
        /// this interface type checks for the same point object, not equal coordinates.
        /// </summary>
        private bool IsClosedLine(IGCPolyline polyline)
        {
            if (polyline.PointCount < 3)
                return false;

            return polyline.GetPoint(0) == polyline.GetPoint(polyline.PointCount - 1);
        }

        /// <summary>
        /// Appends a segment from the last point back to the first point. It refuses if there are
        /// fewer than three points or if the shape database reports that the new segment crosses
        /// existing lines.
        /// </summary>
        private bool CloseBoundary(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            errorMsg = null;

            if (polyline.PointCount < 3)
            {
                errorMsg = SCS900Strings.Err_CannotCloseLineWithLessThan3Pts;
                return false;
            }

            IGCPoint startPoint = polyline.GetPoint(0);
            IGCPoint endPoint = polyline.GetPoint(polyline.PointCount - 1);

            if (SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(
                                                    startPoint.Location,
                                                    endPoint.Location))
            {
                errorMsg = SCS900Strings.Err_CannotCloseLine_CrossingSurface;
                return false;
            }

            // The before and after events bracket the only change made to the polyline itself.
            if (OnBeforeCloseLine != null)
                OnBeforeCloseLine();

            polyline.AddSegment(SCS900ShapeObjectDB.Instance.CreateLineSegment(
                                                polyline,
                                                endPoint,
                                                startPoint,
                                                true));

            if (OnAfterCloseLine != null)
                OnAfterCloseLine();

            // Keeps the cached gray outline in step with the new closing segment by repeating the
            // start location.
            m_dictMapObjects[polyline].AddPoint(startPoint.Location);

            // (re)genesis the workflow args to make sure the object is of type polyline and not area
            WorkflowArgsQuickModifier workflowArgs;
            // Marks the save workflow's object as a closed line so it is saved as a polyline and
            // not as an area.
            workflowArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            workflowArgs.SetBoolValue(SaveObjectWorkflowArgs.IsClosedLine, true);

            return true;
        }

        /// <summary>
        /// Clears the selection and the last error, but keeps the cached map objects and the
        /// reporter's initialized state.
        /// </summary>
        public override void Reset()
        {
            m_strLastError = null;

            m_lstPolylinesAdded.Clear();
        }

        /// <summary>
        /// Does nothing on an empty list. Otherwise it drops the last added polyline.
        /// </summary>
        public override void Undo()
        {
            if (m_lstPolylinesAdded.Count <= 0)
                return;

            m_lstPolylinesAdded.RemoveAt(m_lstPolylinesAdded.Count - 1);
        }

        /// <summary>
        /// Destroy releases the native reporter state before Dispose. The model cannot compute
        /// after this.
        /// </summary>
        public void Dispose()
        {
            m_earthReporter.Destroy();
            m_earthReporter.Dispose();
        }

        /// <summary>
        /// Removes a polyline from both the cache and the selection. Returns true only if it was in
        /// the cache, even when it was also removed from the selection.
        /// </summary>
        public bool RemoveBoundaryLine(IGCPolyline polyline)
        {
            if (polyline == null)
                return false;

            bool bFound = false;

            // The break right after Remove matters: continuing to enumerate Keys after changing
            // the dictionary would throw InvalidOperationException.
            foreach (IGCPolyline polylineAdded in m_dictMapObjects.Keys)
            {
                if (polylineAdded == polyline)
                {
                    m_dictMapObjects.Remove(polylineAdded);
                    bFound = true;
                    break;
                }
            }

            m_lstPolylinesAdded.Remove(polyline);

            return bFound;
        }

        /// <summary>
        /// Unselected polylines use their cached gray objects. Selected ones are rebuilt in blue on
        /// each call from their current points, so a just-closed boundary shows its new segment.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> mapObjects = new List<IMapObject>();
            foreach (IGCPolyline polyline in m_dictMapObjects.Keys)
            {
                if (m_lstPolylinesAdded.Contains(polyline))
                    continue;

                mapObjects.Add(m_dictMapObjects[polyline]);
            }

            foreach (IGCPolyline polyline in m_lstPolylinesAdded)
            {
                List<NLLocation> points = new List<NLLocation>();
                for (int i = 0; i < polyline.PointCount; ++i)
                    points.Add(polyline.GetPoint(i).Location);

                mapObjects.Add(CreateMapPolylineObject(points, Color.Blue, true));
            }

            return mapObjects;
        }

        /// <summary>
        /// Returns false only for a selected polyline with fewer than three points or a point
        /// lacking an elevation. Design-overlap problems return true but may leave a warning in
        /// errorMsg.
        /// </summary>
        public override bool VerifyReportData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            foreach (IGCPolyline polyline in m_lstPolylinesAdded)
            {
                if (VerifyNumPoints(polyline, out errorMsg) == false)
                    return false;

                // For measured-to-design, the first boundary that misses the design switches the
                // whole model to stockpile and ends the check. Boundaries after it are not
                // verified.
                if (CurrentVolumeType == VOLCOMP_TYPE.VC_MEASURED_DESIGN)
                {
                    bool allPointsInsideDesign = false;
                    if (!OverlapsDesignSurface(polyline, out allPointsInsideDesign))
                    {
                        // A warning is given only when a TIN design exists. With no design, or a
                        // non-TIN design, the switch to stockpile happens without a message.
                        if (DesignSurface != null && DesignSurface.IsTTM())
                        {
                            errorMsg = SCS900Strings.Err_VolumeBoundaryOutsideDesign;
                        }

                        CurrentVolumeType = VOLCOMP_TYPE.VC_STOCKPILE;
                        if (OnUpdateVolumeType != null)
                            OnUpdateVolumeType();
                        return true;
                    }
                    // The boundary overlaps the design but some vertices have no grade, so only
                    // part of the area has a design surface under it.
                    if(allPointsInsideDesign == false)
                    {
                        errorMsg = SCS900Strings.Err_VolumePartialSurface;
                    }
                }
            }

            return true;
        }

        public override NLSmartString GetLastReportErrorMsg()
        {
            return m_strLastError;
        }

        public override void CancelReportGeneration()
        {
            m_evtOperationCanceled.Set();
        }

        /// <summary>
        /// Runs the volume step, then the base area and perimeter step, and formats both into a
        /// report. Returns null on failure or cancellation. A failure message is stored only if the
        /// run was not cancelled.
        /// </summary>
        public override Report GenerateReport()
        {
            m_evtOperationCanceled.Reset();

            m_strLastError = null;

            if (m_bInitialized == false)
            {
                // Lazy, one-time setup. Later calls reuse the initialized reporter even if the job
                // file would differ.
                m_earthReporter.Init(m_strJobFile);
                m_bInitialized = true;
            }

            if (m_bDesignTtmSet == false)
            {
                if (DesignTTMFile != null)
                {
                    m_earthReporter.SetDesignTinFile(DesignTTMFile);
                    m_bDesignTtmSet = true;
                }
            }

            // Sent every time so a changed RoadTMContext takes effect on the next report.
            m_earthReporter.SetRoadTMContext(RoadTMContext);

            double cut, fill, sarea, total;

            NLSmartString msg;
            if (!CalculateVolume(out total, out cut, out fill, out sarea, out msg, m_evtOperationCanceled))
            {
                // WaitOne(0) only tests the event without blocking. A set event means the failure
                // came from cancellation, so no error text is shown.
                if (!m_evtOperationCanceled.WaitOne(0))
                {
                    m_strLastError = SCS900Strings.Err_UnableToComputeVolumeFormat(msg);
                }

                return null;
            }

            // Base area and perimeter always succeed, so a null report here can
            // only come from the volume step.
            double basearea, baseperimeter;
            if (!CalculateBaseAreaAndPerimeter(out basearea, out baseperimeter))
                return null;

            // make volume type string
            Report reportVolume = new Report(SCS900Strings.Lbl_ComputeVolume);

            ReportGroupItem volumeReport = new ReportGroupItem();

            switch (CurrentVolumeType)
            {
                case VOLCOMP_TYPE.VC_MEASURED_DESIGN:
                    volumeReport.AddItem(SCS900Strings.Lbl_VolumeType, SCS900Strings.Lbl_SurfacetoSurfaceVolume);
                    break;
                case VOLCOMP_TYPE.VC_MEASURED_ELEVATION:
                    volumeReport.AddItem(SCS900Strings.Lbl_VolumeType, SCS900Strings.Lbl_MeasuredSurfaceToElevation);
                    break;
                case VOLCOMP_TYPE.VC_STOCKPILE:
                    volumeReport.AddItem(SCS900Strings.Lbl_VolumeType, SCS900Strings.Lbl_StockpileVolume);
                    break;
            }
            reportVolume.AddGroupItem(volumeReport);

            ReportGroupItem group = new ReportGroupItem();
            // The sign of ScaleFactor picks the label and the absolute value is shown. For
            // example, -0.15 is reported as a shrinkage factor of 0.15.
            group.AddItem(ScaleFactor >= 0 ? SCS900Strings.Lbl_ExpansionFactor : SCS900Strings.Lbl_ShrinkageFactor, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_ScaleFactor).ToString(Math.Abs(ScaleFactor)));
            group.AddItem(SCS900Strings.Lbl_TotalCutVolume, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_Area_Volume).ToString(cut));
            group.AddItem(SCS900Strings.Lbl_TotalFillVolume, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_Area_Volume).ToString(fill));
            // CalculateVolume always returns a non-negative total. The label says which side is
            // larger, and equal cut and fill are shown as a cut balance.
            group.AddItem(fill > cut ? SCS900Strings.Lbl_NetFillBalance : SCS900Strings.Lbl_NetCutBalance, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_Area_Volume).ToString(total));
            reportVolume.AddGroupItem(group);

            group = new ReportGroupItem();
            group.AddItem(SCS900Strings.Lbl_BaseArea, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_XY_Area_s6_5).ToString(basearea));
            group.AddItem(SCS900Strings.Lbl_BasePerimeter, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_Distance_s6_5).ToString(baseperimeter));
            group.AddItem(SCS900Strings.Lbl_SurfaceArea, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_XY_Area_s6_5).ToString(sarea));
            foreach (IGCPolyline polyline in m_lstPolylinesAdded)
                group.AddItem(SCS900Strings.Lbl_BoundaryName, polyline.ToSmartString());

            // if there was an elevation entered, output it
            if (CurrentVolumeType == VOLCOMP_TYPE.VC_MEASURED_ELEVATION && Elevation != NLConstants.NL_MISSING_DOUBLE)
                group.AddItem(SCS900Strings.Lbl_EnteredElevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_Elevation_s4_6).ToString(Elevation));

            if (CurrentVolumeType == VOLCOMP_TYPE.VC_MEASURED_DESIGN)
            {
                if (VerticalDesignOffset != NLConstants.NL_MISSING_DOUBLE)
                {
                    // The base surface name and offset are shown only for a nonzero, non-missing
                    // offset. This path dereferences DesignSurface, so it needs a design to be
                    // set.
                    if (VerticalDesignOffset != 0.0)
                    {
                        group.AddItem(SCS900Strings.Lbl_BaseSurface, NLSmartString.FromFixedText(DesignSurface.GetDesignName()));
                        group.AddItem(SCS900Strings.Lbl_EnteredVerticalOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eDFT_Elevation_s4_6).ToString(VerticalDesignOffset));
                    }
                }
            }

            reportVolume.AddGroupItem(group);

            return reportVolume;
        }

        /// <summary>
        /// This function calculates the volumes enclosed by the selected boundary polylines.
        /// </summary>
        /// <param name="dTotalVolume">the net volume that has been calculated</param>
        /// <param name="dCutVolume">the cut volume that has been calculated</param>
        /// <param name="dFillVolume">the fill volume that has been calculated</param>
        /// <param name="dSurfaceArea">the surface area that has been calculated</param>
        /// <param name="errorMsg">error message (if an error has occurred)</param>
        /// <param name="cancelEvent">a manual reset event to signify that the user has canceled</param>
        /// <returns>true if the calculation was successful - false if not</returns>
        public bool CalculateVolume( out double dTotalVolume,
                                     out double dCutVolume, 
                                     out double dFillVolume, 
                                     out double dSurfaceArea,
                                     out NLSmartString errorMsg,
                                     NLManualResetEvent cancelEvent)
        {
            dTotalVolume = 0.0;

            // clear the current volumes to 0
            dCutVolume = 0.0;
            dFillVolume = 0.0;
            dSurfaceArea = 0.0;

            double boundaryCut = 0.0;
            double boundaryFill = 0.0;
            double boundarySrfArea = 0.0;
            uint error = 0;

            errorMsg = null;

            // With no selected polylines the loop does not run and every result is zero, with a
            // true return.
            foreach (IGCPolyline polyline in m_lstPolylinesAdded)
            {
                // create the boundary
                SCS900SurfaceUnmanaged.NativeTriVertices boundary = new SCS900SurfaceUnmanaged.NativeTriVertices();

                NLLocation location;
                int i;
                for (i = 0; i < polyline.PointCount; ++i)
                {
                    location = polyline.GetPoint(i).Location;
                    boundary.AddVertex(
                        location.x,
                        location.y,
                        location.z);
                }

                // The volume type is chosen per boundary, so one selection can mix design and
                // stockpile computations without changing CurrentVolumeType.
                VOLCOMP_TYPE eVolType = CurrentVolumeType;

                if (eVolType == VOLCOMP_TYPE.VC_MEASURED_DESIGN)
                {
                    bool isAllPointsInsideDesign;
                    if (!OverlapsDesignSurface(polyline, out isAllPointsInsideDesign))
                    {
                        eVolType = VOLCOMP_TYPE.VC_STOCKPILE;
                    }
                }

                bool bRC = false;

                switch (eVolType)
                {
                    case VOLCOMP_TYPE.VC_MEASURED_DESIGN:
                        //  Surface-to-Surface volume
                        bRC = m_earthReporter.GetEarthReportToDesignWithOffset(boundary, 
                                                  VerticalDesignOffset,

                                                  out boundaryFill,
                                                  out boundaryCut,
                                                  out boundarySrfArea,
                                                  out error,
                                                  cancelEvent.Handle);
                        break;

                    case VOLCOMP_TYPE.VC_MEASURED_ELEVATION:
                        //  Measured-to-specified Elevation volume
                        bRC = m_earthReporter.GetEarthReportToElevation(Elevation,
                                                boundary,

                                                out boundaryFill,
                                                out boundaryCut,
                                                out boundarySrfArea,
                                                out error,
                                                cancelEvent.Handle);
                        break;

                    case VOLCOMP_TYPE.VC_STOCKPILE:
                        //  Stockpile volume
                        bRC = m_earthReporter.GetEarthReportStockpile(
                                                boundary,

                                                out boundaryFill,
                                                out boundaryCut,
                                                out boundarySrfArea,
                                                out error,
                                                cancelEvent.Handle);
                        break;
                }

                // Cancellation is checked after the native call and before its result, so a
                // cancelled run returns false without an error message.
                if (cancelEvent.WaitOne(0))
                {
                    return false;
                }

                if (!bRC)
                {
                    // A failure with VC_NO_ERROR leaves errorMsg null, and GenerateReport passes
                    // that null into its format string.
                    if (error != VC_NO_ERROR)
                        errorMsg = GetErrorFromCode(error);

                    return false;
                }

                dCutVolume += boundaryCut;
                dFillVolume += boundaryFill;
                dSurfaceArea += boundarySrfArea;

            }

            // The net total is the absolute difference. Which side is larger is decided again in
            // GenerateReport when the label is chosen.
            if (dFillVolume > dCutVolume)
                dTotalVolume += (dFillVolume - dCutVolume);
            else
                dTotalVolume += (dCutVolume - dFillVolume);
         
            if (ScaleFactor != 0.0)
            {
                // For example, ScaleFactor 0.2 multiplies by 1.2 (expansion) and -0.2 multiplies
                // by 0.8 (shrinkage).
                double dSF = 1.0 + ScaleFactor;

                dFillVolume *= dSF;
                dCutVolume *= dSF;
                dTotalVolume *= dSF;
            }

            return true;
        }

        /// <summary>
        /// This function calculates the area and perimeter of all the selected polylines in the current job.
        /// </summary>
        /// <param name="dTotalBaseArea">variable used to return total area</param>
        /// <param name="dTotalBasePerimeter">variable used to return total perimeter</param>
        /// <returns>true if the calculation was successful - false if not</returns>
        public bool CalculateBaseAreaAndPerimeter(out double dTotalBaseArea, out double dTotalBasePerimeter)
        {
            dTotalBaseArea = 0.0;
            dTotalBasePerimeter = 0.0;

            SCS900Polyline plObject = null;
            double dLength;
            double dPerimeter;

            foreach (IGCPolyline polyline in m_lstPolylinesAdded)
            {
                plObject = polyline.ConvertToPolySeg();

                plObject.LengthAndPerimeter(out dLength, out dPerimeter);

                dTotalBaseArea += plObject.GetArea();

                dTotalBasePerimeter += dPerimeter;
            }

            return true;
        }

        /// <summary>
        /// A null polyline fails with no message. Otherwise a boundary needs at least three points,
        /// all with elevations.
        /// </summary>
        private bool VerifyNumPoints(IGCPolyline polyline, out NLSmartString errorMsg)
        {
            errorMsg = null;

            if (polyline == null)
                return false;

            if (polyline.PointCount < 3)
            {
                errorMsg = SCS900Strings.Err_NeedMoreBoundaryPointsForVolume;
                return false;
            }

            if (all3DPoints(polyline) == false)
            {
                errorMsg = SCS900Strings.Err_2DBoundaryForVolume;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if a polyline overlaps the design surface
        /// </summary>
        /// <param name="polyline">polyline or boundary to verify</param>
        /// <param name="allPointsInsideDesign">true if all points of the polyline lie on the design surface</param>
        /// <returns>true if inside, false if outside</returns>
        bool OverlapsDesignSurface(IGCPolyline polyline, out bool allPointsInsideDesign)
        {
            allPointsInsideDesign = false;

            if (DesignSurface == null)
            {
                return false;
            }

            if (DesignSurface.IsTTM() == false)
            {
                return false;
            }

            int nNumPointsInTIN = 0;
            double dGrade = NLConstants.NL_MISSING_DOUBLE;

            int nIdx = 0;

            NLExtents bbox = new NLExtents();

            // now examine how many boundary points are inside the tin area
            NLLocation lPoint;
            for (nIdx = 0; nIdx < polyline.PointCount; ++nIdx)
            {
                lPoint = polyline.GetPoint(nIdx).Location;

                bbox.AddPoint(lPoint);

                // dGrade is only a scratch output. Success of the lookup is what marks the vertex
                // as lying on the TIN.
                if (DesignSurface.GetGradeFromSurface(lPoint, ref dGrade))
                    ++nNumPointsInTIN;
            }

            if (nNumPointsInTIN == 0)
            {
                NLExtents tinExtents;
                DesignSurface.GetDesignExtents(out tinExtents);

                // Catches a boundary that surrounds the whole design without any vertex on it.
                // This is approximate, since it tests the design's extents center against the
                // boundary's bounding box and not the boundary shape.
                if(bbox.IsPointWithinExtents(new NLLocation((tinExtents.Right + tinExtents.Left)/2, (tinExtents.Top + tinExtents.Bottom)/2)))
                {
                    return true;
                }

                List<NLLocation> vecDesignBdy  = new List<NLLocation>();
                DesignSurface.GetDesignBoundary(vecDesignBdy);
                // Last case: no vertex on the TIN and the center test failed, so overlap exists
                // only if some boundary edge crosses the design's outline.
                return CrossesBoundary(polyline, vecDesignBdy);
            }

            allPointsInsideDesign = (nNumPointsInTIN == polyline.PointCount);
            return true;
        }

        /// <summary>
        /// An empty polyline passes. NL_MISSING_DOUBLE in z marks a 2D point.
        /// </summary>
        bool all3DPoints(IGCPolyline polyline)
        {
            int ndx = 0;
            while (ndx < polyline.PointCount)
            {
                if (polyline.GetPoint(ndx).Location.z == NLConstants.NL_MISSING_DOUBLE)
                    return false;
                ++ndx;
            }
            return true;
        }

        /// <summary>
        /// Tests every edge of the polyline against every edge of the boundary point list and
        /// returns true on the first intersection. Both lists need at least three points.
        /// </summary>
        bool CrossesBoundary(IGCPolyline polyline, List<NLLocation> vecBdyPoints)
        {
            if (polyline.PointCount < 3)
                return false;

            if (vecBdyPoints.Count < 3)
                return false;

            // Closure is detected by reference identity of the end locations, not equal
            // coordinates. For a list that is not closed this way, a wrap-around edge from last to
            // first is added.
            bool bPolylineClosed = ReferenceEquals(polyline.GetPoint(0).Location, polyline.GetPoint(polyline.PointCount - 1).Location);
            bool bBoundaryClosed = ReferenceEquals(vecBdyPoints[0], vecBdyPoints[vecBdyPoints.Count - 1]);

            NLLocation a1, a2, b1, b2;
            NLLocation intersectingPoint;

            for (int b = 0; b < polyline.PointCount; b++)
            {
                a1 = polyline.GetPoint(b).Location;

                if (b != polyline.PointCount - 1)
                {
                    a2 = polyline.GetPoint(b + 1).Location;
                }
                else
                {
                    // the polyline closing gap
                    if (bPolylineClosed)
                        break;

                    // For example, four points with distinct end objects give edges 0-1, 1-2, 2-3
                    // and 3-0.
                    a2 = polyline.GetPoint(0).Location;
                }

                for (int pointLinesCounter = 0; pointLinesCounter < vecBdyPoints.Count; ++pointLinesCounter)
                {
                    b1 = vecBdyPoints[pointLinesCounter];

                    if (pointLinesCounter != vecBdyPoints.Count - 1)
                    {
                        b2 = vecBdyPoints[pointLinesCounter + 1];
                    }
                    else
                    {
                        // the design closing gap
                        if (bBoundaryClosed)
                            break;

                        b2 = vecBdyPoints[0];
                    }

                    if (CalculateIntersection(a1, a2, b1, b2, out intersectingPoint) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /* Calculate whether the line segment a1-a2 intersects the line segment b1-b2 */
        bool CalculateIntersection(NLLocation a1, NLLocation a2, NLLocation b1, NLLocation b2, out NLLocation intersection)
        {
            intersection = null;

            // segments sharing an end point
            if ((a1.x == b1.x && a1.y == b1.y) || (a1.x == b2.x && a1.y == b2.y))
            {
                intersection = new NLLocation(a1.x, a1.y);
                return true;
            }

            if ((a2.x == b1.x && a2.y == b1.y) || (a2.x == b2.x && a2.y == b2.y))
            {
                intersection = new NLLocation(a2.x, a2.y);
                return true;
            }

            double denom = (a2.x - a1.x) * (b2.y - b1.y) - (a2.y - a1.y) * (b2.x - b1.x);

            // parallel lines
            if (denom == 0.0)
                return false;

            double mua = ((a1.y - b1.y) * (b2.x - b1.x) - (a1.x - b1.x) * (b2.y - b1.y)) / denom;
            double mub = ((a1.y - b1.y) * (a2.x - a1.x) - (a1.x - b1.x) * (a2.y - a1.y)) / denom;

            if (0.0 <= mua && mua <= 1.0 && 0.0 <= mub && mub <= 1.0)
            {
                intersection = new NLLocation(a1.x + mua * (a2.x - a1.x), a1.y + mua * (a2.y - a1.y));
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when nothing is selected, which IsReadyToSave inverts.
        /// </summary>
        public override bool IsIntialState
        {
            get { return (m_lstPolylinesAdded.Count == 0); }
        }

        public override bool IsReadyToSave
        {
            get { return (m_lstPolylinesAdded.Count > 0); }
        }

        public override bool IsCancellableReportGeneration
        {
            get { return true; }
        }

        public override NLSmartString ProgressMsg
        {
            get { return SCS900Strings.Lbl_ComputingVolume; }
        }
    }
}
