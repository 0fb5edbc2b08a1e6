/*
 * Computes where to stake one point on a road cross-section and reports on it. The stake location
 * is either a fixed horizontal offset or the measured position projected onto the working
 * cross-section, and an entered elevation can replace its height. That location feeds the plan and
 * cross-section map objects, the staked-point attributes and the report. GenerateReport sets the
 * staked-point attributes first, then builds report groups that read those attributes back, then
 * adds the diagram. Models for a new cross-section are built with this model's defined offset and
 * elevation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.DataModel
{
    public class RoadStakeSurfaceObjModel: BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutRoadSurfaceModel
    {
        #region Fields

        /// <summary>
        /// Sentinel for an offset with no value. The report compares against it to decide whether
        /// to print the offset line.
        /// </summary>
        private const double INVALID_VALUE = NLConstants.NL_MISSING_DOUBLE;

        /// <summary>
        /// Set once in the constructor and may be null. GetStakeoutLoc and
        /// GenerateStakePtAttributes both check it for null before use.
        /// </summary>
        private readonly RoadStakeOffsetObject m_definedOffset;
        /// <summary>
        /// May be null. Its elevation only replaces the stake height when its Entered flag is set.
        /// </summary>
        private readonly RoadElevationObject m_definedElevation;

        #endregion

        #region Properties

        public RoadStakeOffsetObject DefinedOffset
        {
            get
            {
                return m_definedOffset;
            }
        }

        public RoadElevationObject DefinedElevation
        {
            get
            {
                return m_definedElevation;
            }
        }

        #endregion

        #region Ctors

        public RoadStakeSurfaceObjModel(RoadElevationObject elevObj, RoadStakeOffsetObject offsetObj, IGCXSection xsection)
            : base(xsection)
        {
            m_definedElevation = elevObj;
            m_definedOffset = offsetObj;
        }

        #endregion

        #region IAttrObjEventHandler interface methods

        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
        }

        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
        }

        public override void SelectNextObject(SelectionRoadObjType type)
        {
        }

        /// <summary>
        /// Without a working cross-section, GetStakeoutLoc returns an invalid location, so the
        /// model counts as invalid.
        /// </summary>
        public override bool IsObjectValid()
        {
            return WorkingXSection != null;
        }

        /// <summary>
        /// Accepts every selection type, since this model has no per-object selection.
        /// </summary>
        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            return true;
        }
        #endregion

        #region Create roadmodel helper methods

        /// <summary>
        /// Fails, and so makes CreateRoadModel return null, when the new model is not this type.
        /// Otherwise it copies this model's attribute map into the new model.
        /// </summary>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel model)
        {
            if ((model is RoadStakeSurfaceObjModel) == false)
            {
                return false;
            }

            ((RoadStakeSurfaceObjModel)model).CopyAttributeMap(this);
            return true;
        }

        /// <summary>
        /// Only checks the model's type and does not call CopyAttributeMap, unlike
        /// CreateRoadObjects.
        /// </summary>
        protected virtual bool CreateRoadSurfaceObjects(IGCXSection newXSection, ref IStakeoutRoadModel Model)
        {
            if ((Model is RoadStakeSurfaceObjModel) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The new model gets this model's defined elevation and offset and the new cross-section.
        /// </summary>
        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            IStakeoutRoadModel model = new RoadStakeSurfaceObjModel(DefinedElevation, DefinedOffset, newXSection);

            if (!CreateRoadObjects(newXSection, ref model))
                return null;

            return model;
        }

        /// <summary>
        /// Used by CreateNewStakeoutSurfaceRoadModel. Returns null when CreateRoadSurfaceObjects
        /// rejects the model.
        /// </summary>
        protected virtual IStakeoutRoadModel CreateRoadSurfaceModel(IGCXSection newXSection)
        {
            IStakeoutRoadModel model = new RoadStakeSurfaceObjModel(DefinedElevation, DefinedOffset, newXSection);

            if (!CreateRoadSurfaceObjects(newXSection, ref model))
                return null;

            return model;
        }

        protected override void UpdateSelectedObjects(IGCXSection newXSection)
        {
        }
        #endregion

        #region CreateMapObjects

        /// <summary>
        /// The selection flag is not used. Forwarding with StakeoutInterval means the plan view
        /// shows the stake at the fixed offset.
        /// </summary>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            return CreateMapObjects(gpsLoc, UI, StakeIntervalMode.StakeoutInterval);
        }

        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            return CreateXSecObjects(gpsLoc, UI, StakeIntervalMode.StakeoutInterval);
        }

        /// <summary>
        /// Starts from the base plan objects, built with selection off, and adds one light-green
        /// point at the stake location for the given mode.
        /// </summary>
        protected virtual List<IMapObject> CreateMapObjects(
            NLLocation gpsLoc, IGCUIFactory UI, StakeIntervalMode eMode)
        {
            List<IMapObject> objectList = base.CreateMapObjects(gpsLoc, UI, false);

            NLLocation stkLoc = GetStakeoutLoc(gpsLoc, eMode);

            objectList.Add(CreatePlanMapPointObject(stkLoc, Color.LightGreen, true, UI));
            return objectList;
        }

        /// <summary>
        /// Each failed check returns the list as built so far. The stake point is added only after
        /// both the stake location and the GPS position have been projected onto the section. The
        /// red segment and green line are added only when a section segment is found under the
        /// projected GPS offset.
        /// </summary>
        protected virtual List<IMapObject> CreateXSecObjects(
            NLLocation gpsLoc, IGCUIFactory UI, StakeIntervalMode eMode)
        {
            List<IMapObject> objectList = new List<IMapObject>();

            NLLocation stkLoc = GetStakeoutLoc(gpsLoc, eMode);

            if (null == stkLoc || !stkLoc.Is3d())
                return objectList;

            if (null == gpsLoc || false == gpsLoc.Is3d())
                return objectList;

            NLLocation mapProjStk;
            // Projects the stake location into cross-section coordinates, where x is used as the
            // offset across the section.
            if (false == WorkingXSection.XSectionPlane.MapPointOntoXSection(stkLoc, out mapProjStk))
                return objectList;

            NLLocation projLoc;
            if (false == WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out projLoc))
                return objectList;

            objectList.Add(CreateXSectionMapPointObject(mapProjStk, Color.LightGreen, true, UI));

            NLLocation locStart, locEnd;

            // Finds the section segment that spans the projected GPS position's x.
            if (false == WorkingXSection.GetXSectionSegmentLoc(projLoc.x, out locStart, out locEnd))
                return objectList;

            MapLine mapLineProjLine = CreateMapLineObject(locStart, locEnd, Color.Red, false,
                UI.GetMapPenWidth(UIMapPenWidth.normal));

            objectList.Add(mapLineProjLine);

            double dir;
            // Inverse returns the direction of the segment from its start to its end. That
            // direction defines the segment's line for the intersection below.
            locStart.Inverse(locEnd, out dir);

            NLLocation intersection;
            // Intersects a line through the projected GPS position at angle π/2 with the segment's
            // line. The green line drawn from the projected position to that intersection links
            // the measurement to the section surface.
            NLMath.LineXLine(projLoc, Math.PI / 2, locStart, dir, out intersection);

            mapLineProjLine = CreateMapLineObject(projLoc, intersection, Color.LightGreen, false,
                UI.GetMapPenWidth(UIMapPenWidth.normal));

            objectList.Add(mapLineProjLine);

            return objectList;
        }

        /// <summary>
        /// Same drawing as the mode-based overload, but for the given cross-section rather than the
        /// working one, and with no stake point. It therefore needs no stake location or defined
        /// offset.
        /// </summary>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCXSection xsection, IGCUIFactory UI)
        {
            List<IMapObject> objectList = new List<IMapObject>();

            if (null == gpsLoc || false == gpsLoc.Is3d())
                return objectList;

            NLLocation projLoc;

            if(false == xsection.XSectionPlane.MapPointOntoXSection(gpsLoc, out projLoc))
                return objectList;

            NLLocation locStart, locEnd;

            if (false == xsection.GetXSectionSegmentLoc(projLoc.x, out locStart, out locEnd))
                return objectList;

            MapLine mapLineProjLine = CreateMapLineObject(locStart, locEnd, Color.Red, false,
                                        UI.GetMapPenWidth(UIMapPenWidth.normal));

            objectList.Add(mapLineProjLine);

            double dir;
            locStart.Inverse(locEnd, out dir);

            NLLocation intersection;
            NLMath.LineXLine(projLoc, Math.PI / 2, locStart, dir, out intersection);

            mapLineProjLine = CreateMapLineObject(projLoc, intersection, Color.LightGreen, false,
                                        UI.GetMapPenWidth(UIMapPenWidth.normal));

            objectList.Add(mapLineProjLine);

            return objectList;
        }

        #endregion

        #region Report

        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {
            // The base attributes are set first. Design surface info is then carried over from the
            // supplied point only when that point has it.
            base.GenerateStakePtAttributes(stkPoint);

            //pass the road outputs on the stake point to output files

            if (stkPoint[PointAttributes.DesignSurfaceInfo] != null)
            {
                SetStakedPtAttribute(PointAttributes.DesignSurfaceInfo,
                                     stkPoint[PointAttributes.DesignSurfaceInfo]);
            }
        }

        /// <summary>
        /// Station always comes from the working station. The offset is the measured station offset
        /// in StakeoutGPSLoc mode; otherwise it is the fixed offset. When no offset is defined it
        /// is INVALID_VALUE, so the report later omits the offset line.
        /// </summary>
        protected virtual void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLoc, StakeIntervalMode eMode)
        {
            base.GenerateStakePtAttributes(measuredLoc, stakeLoc);
            JOB_STATIONOFFSET stkOffsetObj = new JOB_STATIONOFFSET();

            stkOffsetObj.dStation = WorkingStation.Station;

            if (eMode == StakeIntervalMode.StakeoutGPSLoc)
            {
                stkOffsetObj.dOffset = MeasuredStationOffset;
            }
            else
            {
                stkOffsetObj.dOffset = (DefinedOffset != null) ? DefinedOffset.FixedHorizontalOffset : INVALID_VALUE;
            }
            SetStakedPtAttribute(PointAttributes.DesignStationOffset, stkOffsetObj);

            // Design surface info is written only when the subgrade setting is non-zero and a
            // design surface with a non-empty name exists. Otherwise this method leaves that
            // attribute as it was.
            if (StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue != 0.0)
            {
                IDesignSurface RoadSurface = SCS900ShapeObjectDB.Instance.GetDesignSurface();

                if (RoadSurface != null && !string.IsNullOrEmpty(RoadSurface.GetDesignName()))
                {
                    JOB_DESIGN_SURFACE_INFO designSurInfoObj = new JOB_DESIGN_SURFACE_INFO();

                    designSurInfoObj.wzDesignName = RoadSurface.GetDesignName();

                    designSurInfoObj.dDesignOffset = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
                    // The setting holds a ShapeOffsetType: vertical, else square to the surface.
                    designSurInfoObj.eDesignOffsetType = 
                        StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == (int)ShapeOffsetType.VERTICAL ? 
                        jobDesignOffsetType.JOB_OFFSET_TYPE_VERTICAL : jobDesignOffsetType.JOB_OFFSET_TYPE_PERPENDICULAR;

                    SetStakedPtAttribute(PointAttributes.DesignSurfaceInfo, designSurInfoObj);
                }
            }

        }

        /// <summary>
        /// Callers without a mode get StakeoutInterval, so the offset written is the fixed one.
        /// </summary>
        protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLoc)
        {
            GenerateStakePtAttributes(measuredLoc, stakeLoc, StakeIntervalMode.StakeoutInterval);
        }

        protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
        {
            return CreateReportGroupItems(measuredLoc, StakeIntervalMode.StakeoutInterval);
        }

        /// <summary>
        /// The casts below read attributes that must already be on the staked point: tolerances,
        /// design point, station offset and cut/fill. GenerateReport ensures this by calling
        /// GenerateStakePtAttributes first.
        /// </summary>
        protected virtual List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc, StakeIntervalMode eMode)
        {
            var reportGroupItems = new List<ReportGroupItem>();
            // Only the STAKEOUT_IN tolerance result counts as in tolerance. The message and the
            // boolean item both follow it.
            bool bInTolerance =
                ((JOB_CUTFILL_TOLERANCE)GetStakedPtAttribute(PointAttributes.CutFillTolerances))
                    .eTolerance == jobReportTolerance.STAKEOUT_IN;

            var outOfToleranceItem = new ReportGroupDataItem<bool>
            ((uint)StakeReportType.StakeLocationInTolerance, (bInTolerance) ? SCS900Strings.Msg_StakeLocationInTolerance :
                SCS900Strings.Msg_StakeLocationOutOfTolerance, null, bInTolerance);

            reportGroupItems.Add(outOfToleranceItem);

            JOB_DESIGN_POINT designPtObj;

            designPtObj = (JOB_DESIGN_POINT)GetStakedPtAttribute(PointAttributes.DesignPoint);

            JOB_STATIONOFFSET stakedOffsetObj;

            stakedOffsetObj = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.DesignStationOffset);
            JOB_CUTFILL cutfillObj;

            cutfillObj = (JOB_CUTFILL)GetStakedPtAttribute(PointAttributes.CutFill);

            // Name and description become null when the attribute is absent, and both are passed
            // on to CreateStakedPointNameGroupItem.
            NLSmartString stakeName = (GetStakedPtAttribute(PointAttributes.Name) != null) ?
                NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Name).ToString()) : null;
            NLSmartString stakeDescription = (GetStakedPtAttribute(PointAttributes.Description) != null) ?
                NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Description).ToString()) : null;

            var stakePointNameItem = CreateStakedPointNameGroupItem(stakeName, stakeDescription);
            reportGroupItems.Add(stakePointNameItem);

            // Groups are added in this order: tolerance, point name, stake data, deviation from
            // design, then the optional measured station/offset group.
            var roadGroupItem = new ReportGroupItem((uint)StakeReportType.StakeData, SCS900Strings.Lbl_StakeData, null);

            roadGroupItem.AddItem(SCS900Strings.Lbl_Station,
                FormatStation(stakedOffsetObj.dStation));

            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);

            // With no defined offset, dOffset holds INVALID_VALUE and no offset line is written.
            if (stakedOffsetObj.dOffset != INVALID_VALUE)
                roadGroupItem.AddItem(SCS900Strings.Offset_Prompt, formatter.ToString(stakedOffsetObj.dOffset));

            formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NEHNumber);
            // With the measured point as placement the label reads as measured elevation. With any
            // other placement it reads as ground elevation. Either way the value is measuredLoc.z.
            NLSmartString measuredElevLabel = StakeoutSettingArgs.StakePlacement.IntValue ==
                    (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt ? SCS900Strings.Lbl_MeasuredElev : SCS900Strings.Lbl_GroundElev;
            // The NEH formatter set above also formats the top-of-stake and design elevations,
            // until the distance formatter replaces it for the deviation group.
            roadGroupItem.AddItem(measuredElevLabel, formatter.ToString(measuredLoc.z));

            // Top of stake appears only when that attribute was set on the staked point.
            if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
            {
                var topOfStake = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                roadGroupItem.AddItem(SCS900Strings.TopOfStake, formatter.ToString(topOfStake.dTopOfStkElv));
            }

            roadGroupItem.AddItem(SCS900Strings.Lbl_DesignElev, formatter.ToString(designPtObj.dDesignElv));

            formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);
            var designSurfaceGroupItem = new ReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_HORZ_AND_VERT_DEVIATION,
                SCS900Strings.Lbl_DeviationFromDesign, null);

            designSurfaceGroupItem.AddItem(SCS900Strings.Lbl_HorzDist,
                formatter.ToString(cutfillObj.dHorzDeviation));

            // The cut/fill value is added to the deviation group by AddReportItemForCutFill rather
            // than formatted here.
            AddReportItemForCutFill(designSurfaceGroupItem, cutfillObj.dCutFill);

            reportGroupItems.Add(roadGroupItem);
            reportGroupItems.Add(designSurfaceGroupItem);

            // The measured station/offset group is added only when the attribute exists and at
            // least one of its station or offset is not INVALID_VALUE.
            if (GetStakedPtAttribute(PointAttributes.MeasuredStationOffset) != null)
            {
                stakedOffsetObj = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.MeasuredStationOffset);

                // create report data
                if (stakedOffsetObj.dStation != INVALID_VALUE ||
                    stakedOffsetObj.dOffset != INVALID_VALUE)
                {
                    var stkOffsetRoadGroupItem = new ReportGroupItem((uint)StakeReportType.StakeStationOffset, null, null);

                    stkOffsetRoadGroupItem.AddItem(SCS900Strings.Lbl_StakedStation, FormatStation(stakedOffsetObj.dStation));

                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance);
                    stkOffsetRoadGroupItem.AddItem(SCS900Strings.Lbl_StakedOffset, formatter.ToString(stakedOffsetObj.dOffset));

                    reportGroupItems.Add(stkOffsetRoadGroupItem);
                }
            }

            return reportGroupItems;
        }

        protected override void GenerateReportDiagram(Report report, NLLocation measuredLoc)
        {
            base.GenerateReportDiagram(report, measuredLoc);
        }

        #endregion

        #region IStakeoutRoadSurfaceModel

        /// <summary>
        /// Interface callers get StakeoutInterval, so the fixed offset is used whenever one is
        /// defined.
        /// </summary>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            return GetStakeoutLoc(gpsLoc, StakeIntervalMode.StakeoutInterval);
        }

        /// <summary>
        /// Returns an invalid location when there is no working section. With no defined offset,
        /// the stake is at offset 0.0 in every mode. In StakeoutInterval mode, or when gpsLoc is
        /// null, it is at the fixed offset; for example, a fixed offset of 3.5 gives
        /// GetOffsetLoc(3.5). In any other mode the GPS position is projected onto the section; for
        /// example, a projected x of 2.1 gives GetOffsetLoc(2.1). A failed projection gives an
        /// invalid location.
        /// </summary>
        public virtual NLLocation GetStakeoutLoc(NLLocation gpsLoc, StakeIntervalMode eMode)
        {
            if (WorkingXSection == null)
                return NLLocation.GetInvalidLoc();

            RoadStakeOffsetObject offsetObj = DefinedOffset;

            NLLocation stkLoc;

            if (offsetObj == null)
            {
                stkLoc = WorkingXSection.GetOffsetLoc(0.0);
            }
            else
            {
                if (eMode != StakeIntervalMode.StakeoutInterval && gpsLoc != null)
                {
                    NLLocation locOnXSection;

                    if (false == WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out locOnXSection))
                        return NLLocation.GetInvalidLoc();

                    stkLoc = WorkingXSection.GetOffsetLoc(locOnXSection.x);
                }
                else
                {
                    stkLoc = WorkingXSection.GetOffsetLoc(DefinedOffset.FixedHorizontalOffset);
                }
            }

            // An entered elevation keeps the section location's x and y but replaces its z.
            // Without one, the height comes from the cross-section.
            if (DefinedElevation != null)
            {
                if (DefinedElevation.Entered)
                    stkLoc = new NLLocation(stkLoc.x, stkLoc.y, DefinedElevation.Elevation);
            }

            return stkLoc;
        }

        #endregion

        #region IStakeoutRoadModel Members

        /// <summary>
        /// Being an iterator, CreateMapObjects runs only when the result is first enumerated, not
        /// when this method is called.
        /// </summary>
        public IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, StakeIntervalMode eMode)
        {
            foreach (var pMapObj in CreateMapObjects(gpsLoc, UI, eMode))
                yield return pMapObj;
        }

        /// <summary>
        /// Deferred in the same way: the cross-section objects are built on first enumeration.
        /// </summary>
        public IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI,
                                                                                StakeIntervalMode eMode)
        {
            foreach (var pMapObj in CreateXSecObjects(gpsLoc, UI, eMode))
                yield return pMapObj;
        }



        #endregion

        #region IStakeOutRoadModel
        /// <summary>
        /// The measured location also serves as the GPS position for finding the stake location.
        /// Attributes must be generated before CreateReportGroupItems, which reads them back.
        /// </summary>
        public Report GenerateReport(NLLocation measuredLoc, StakeIntervalMode eMode)
        {
            GenerateStakePtAttributes(measuredLoc, GetStakeoutLoc(measuredLoc, eMode), eMode);
            var report = new Report();

            foreach (ReportGroupItem item in CreateReportGroupItems(measuredLoc, eMode))
                report.AddGroupItem(item);

            GenerateReportDiagram(report, measuredLoc);
            return report;
        }


        #endregion

        #region IStakeOutRoadSurfaceModel

        /// <summary>
        /// A null cross-section returns null without building anything. Otherwise the result comes
        /// from CreateRoadSurfaceModel and can still be null if its type check fails.
        /// </summary>
        public IStakeoutRoadModel CreateNewStakeoutSurfaceRoadModel(IGCXSection xsection)
        {
            if (xsection == null)
                return null;

            return CreateRoadSurfaceModel(xsection);
        }

        #endregion

    }
}
