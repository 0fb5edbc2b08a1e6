using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Base model of stakeout model classes based on road features (offset mode or non offset mode).
    /// </summary>
    public abstract class BaseRoadStakeFeatureObjModel : BaseRoadStakeObjModel, IStakeoutRoadFeatureModel
    {
        // Missing value marker used by the stake marking computations
        private const double MISSING_VALUE = NLConstants.NL_MISSING_DOUBLE;

        private IGCPoint m_FeaturePoint = null;

        #region IStakeoutRoadFeatureModel Members

        /// <summary>
        /// Gets the road staking feature method (selection of road staking features)of this model.
        /// </summary>
        /// <value>
        /// The road staking feature method.
        /// </value>
        public abstract StakeoutRoadSettingWorkflowArgs.StakeRoadFeatureMethod StakeRoadFeatureMethod { get; }

        /// <summary>
        /// Gets or sets the center feature.
        /// </summary>
        /// <value>
        /// The center feature.
        /// </value>
        public IGCPoint FeaturePoint
        {
            get { return m_FeaturePoint; }
            set { SetFeaturePoint(value); }
        }

        /// <summary>
        /// Gets the offset object.
        /// </summary>
        /// <value>
        /// The offset object.
        /// </value>
        public RoadStakeOffsetObject OffsetObj { get; private set; }

        // Flag to turn on the naming of the feature point with the offset cross section information
        protected bool ShouldShowSubgradeOffsetOnNodeName { get; set; }

        // Retrieve the map name for a feature point, does the inclusion of the cross section offsets depend on the model type
        private String GetFeatureMapPointName(String strNodeName) => (ShouldShowSubgradeOffsetOnNodeName                              // TRUE SHOWS SUBGRADE INFORMATION
                ? Formatters.Instance.GetStringFormatter(StringFormatTypes.FileListName).ToString(
                    NLSmartString.FromFixedText(strNodeName)).ToString()
                : strNodeName);                                                                                                 // WE ONLY WANT THE NODE NAME

        // Allows the diagram to draw a subgrade offset of the feature point along the cross section, with a subgrade line drawn to the ptFeature location
        private MapPoint CreatePointSubgradeOffset(NLLocation ptFeature, String strNodeName, Color nodeMapColor, bool bMapSelection, IGCUIFactory UIFactory)
        {
            return CreatePointObject(ptFeature, GetFeatureMapPointName(strNodeName), nodeMapColor, bMapSelection,
                                    UIFactory.GetMapPenWidth(UIMapPenWidth.RoadNodePointNormal),
                                    UIFactory.GetMapPenWidth(UIMapPenWidth.RoadNodePointSelected));
        }

        private MapPoint CreateOffsetXSectionMapPointObject(NLLocation ptFeature, String strNodeName, System.Drawing.Icon icon, bool bMapSelection, IGCUIFactory UIFactory)
        {
            return CreateXSectionMapPointObject(ptFeature, GetFeatureMapPointName(strNodeName), icon, bMapSelection, UIFactory);
        }

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseRoadStakeFeatureObjModel"/> class.
        /// </summary>
        /// <param name="xsection">The initial XSECT.</param>
        public BaseRoadStakeFeatureObjModel(IGCXSection xsection)
            : base(xsection)
        {
            ShouldShowSubgradeOffsetOnNodeName = true;
        }

        /// <summary>
        /// Sets the center feature.
        /// </summary>
        /// <param name="point">The point.</param>
        protected virtual void SetFeaturePoint(IGCPoint point)
        {
            m_FeaturePoint = point;
        }

        /// <summary>
        /// Applies the offset.
        /// </summary>
        /// <param name="offsetObject">The offset object.</param>
        public void ApplyOffset(RoadStakeOffsetObject offsetObject)
        {
            OffsetObj = offsetObject;
        }

        #region Shape and Map Object Creation Functions

        /// <summary>
        /// Creates the map objects.
        /// </summary>
        /// <param name="gpsLoc">The GPS loc.</param>
        /// <param name="UI">The UI.</param>
        /// <param name="bSelection">if set to <c>true</c> [b selection].</param>
        /// <returns></returns>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            List<IMapObject> mapObjs = base.CreateMapObjects(gpsLoc, UI, bSelection);

            NLLocation ptFeature = GetFeatureStakeoutLocation(gpsLoc, bSelection);
            if (!ptFeature.IsValid())
            {
                return mapObjs;
            }

            // Add stakeout point
            MapPoint stakePoint = CreatePlanMapPointObject(ptFeature, Color.LightGreen, true, UI);
            mapObjs.Add(stakePoint);

            // Add feature point
            MapPoint nodePoint = CreatePlanMapPointObject(FeaturePoint.Location, Color.Red, false, UI);
            mapObjs.Add(nodePoint);

            return mapObjs;
        }

        /// <summary>
        /// Creates the map objects.
        /// </summary>
        /// <param name="gpsLoc">The GPS loc.</param>
        /// <param name="xsection">The xsection.</param>
        /// <param name="UI">The UI.</param>
        /// <returns></returns>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCXSection xsection, IGCUIFactory UI)
        {
            return new List<IMapObject>();
        }

        /// <summary>
        /// Creates the cross-section objects of this object: the feature point, the stakeout point and the
        /// offset guide lines and markers.
        /// </summary>
        /// <param name="gpsLoc">The gps location.</param>
        /// <param name="UI">The current UI object.</param>
        /// <param name="bSelection">if set to <c>true</c> [b selection].</param>
        /// <returns></returns>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            List<IMapObject> xsecObjs = new List<IMapObject>();

            if (FeaturePoint == null)
            {
                return xsecObjs;
            }

            // Add feature point on the cross section plane
            NLLocation xNode;
            WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out xNode);
            MapPoint featurePoint = CreatePointSubgradeOffset(xNode, FeaturePoint.Name, Color.Red, bSelection, UI);
            xsecObjs.Add(featurePoint);

            NLLocation projectedStakeLoc;
            NLLocation ptFeatureLoc = GetFeatureStakeoutLocation(gpsLoc, bSelection);
            WorkingXSection.XSectionPlane.MapPointOntoXSection(ptFeatureLoc, out projectedStakeLoc);

            if (projectedStakeLoc.IsValid())
            {
                MapPoint stakeoutPoint;
                if (bSelection)
                {
                    stakeoutPoint = CreateXSectionMapPointObject(projectedStakeLoc, Color.Red, false, UI.GetMapPenWidth(UIMapPenWidth.StakePointMarkerNormal), UI);
                }
                else
                {
                    stakeoutPoint = CreateXSectionMapPointObject(projectedStakeLoc, Color.LightGreen, true, UI);
                }
                xsecObjs.Add(stakeoutPoint);
            }

            if (OffsetObj == null)
            {
                // draw a line between the feature point and the projection of the feature point
                if (projectedStakeLoc.IsValid())
                {
                    MapLine mapOffsetLine = CreateMapLineObject(xNode, projectedStakeLoc, Color.Red, false, UI.GetMapPenWidth(UIMapPenWidth.RoadNodeVLineNormal));
                    xsecObjs.Add(mapOffsetLine);
                }
                return xsecObjs;
            }

            // add offset marker if fixed horizontal offset method was used
            if (OffsetObj.StakeOffsetPoint != null && OffsetObj.HorizontalOffsetType == StakeHorizontalOffset.Fixed && bSelection)
            {
                NLLocation xOffsetLoc;
                if (WorkingXSection.XSectionPlane.MapPointOntoXSection(OffsetObj.StakeOffsetPoint.Location, out xOffsetLoc))
                {
                    MapPoint offsetPoint = CreateOffsetXSectionMapPointObject(xOffsetLoc, OffsetObj.StakeOffsetPoint.Name, UI.GetRoadFeatureStakeOffsetIcon(), false, UI);
                    xsecObjs.Add(offsetPoint);
                }
            }

            // if offset object is slope based, draw cross section guide line
            if (OffsetObj.OffsetType == RoadStakeOffsetType.Slope && projectedStakeLoc.IsValid())
            {
                MapLine slopeGuideLine = CreateMapLineObject(xNode, projectedStakeLoc, Color.Red, false, UI.GetMapPenWidth(UIMapPenWidth.RoadNodeHLine));
                xsecObjs.Add(slopeGuideLine);
            }

            return xsecObjs;
        }

        // update the map objects list of this object
        /// <summary>
        /// Updates the selected objects.
        /// </summary>
        /// <param name="newXSection">The new XSECT.</param>
        protected override void UpdateSelectedObjects(IGCXSection newXSection)
        {
            FeaturePoint = newXSection.GetSimilarPoint(FeaturePoint, WorkingXSection);

            if (OffsetObj == null)
            {
                return;
            }

            switch (OffsetObj.OffsetType)
            {
                case RoadStakeOffsetType.Slope:  
                    break;
                case RoadStakeOffsetType.Adjacent:
                case RoadStakeOffsetType.Dual:
                    IGCSegment offsetSeg = newXSection.GetSimilarSegment(
                        ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment, WorkingXSection);
                    ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).SetAdjacentSegment(offsetSeg,
                        ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjPreviousSegment);
                    if (OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
                    {
                        offsetSeg = newXSection.GetSimilarSegment(((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).ReferenceSegment, WorkingXSection);
                        ((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).ReferenceSegment = offsetSeg;
                    }
                    break;
            }
        }

        // update to a different cross section
        /// <summary>
        /// Creates the road objects.
        /// </summary>
        /// <param name="newXSection">The new XSECT.</param>
        /// <param name="Model">The model.</param>
        /// <returns></returns>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel Model)
        {
            if (Model == null || !(Model is BaseRoadStakeFeatureObjModel))
            {
                return false;
            }

            IGCPoint ptNewCenter = newXSection.GetSimilarPoint(FeaturePoint, WorkingXSection);
            if (ptNewCenter == null)
            {
                return false;
            }

            if (OffsetObj == null)
            {
                ((BaseRoadStakeFeatureObjModel)Model).FeaturePoint = ptNewCenter;
                ((BaseStakeoutModel)Model).CopyAttributeMap(this);
                return true;
            }

            RoadStakeOffsetObject offsetObj = null;

            // Offset computations ,, do we have an offset point (random or fixed)
            IGCPoint offsetPoint = null;
            if (OffsetObj.StakeOffsetPoint != null)
            {
                offsetPoint = newXSection.GetSimilarPoint(OffsetObj.StakeOffsetPoint, WorkingXSection);
            }

            // Compose depending on the type of offeset we create off the current working cross section
            switch (OffsetObj.OffsetType)
            {
                case RoadStakeOffsetType.Slope:
                    offsetObj = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(OffsetObj.HorizontalOffsetType, OffsetObj.HorizontalOffset.FixedHorizontalOffset))
                    {
                        Slope = ((SlopeBasedRoadStakeOffsetObject)OffsetObj).Slope
                    };
                    break;
                
                // adjacent or dual reference segment
                case RoadStakeOffsetType.Adjacent:
                case RoadStakeOffsetType.Dual:
                    IGCSegment adjacentSeg = null;
                    // Does the adjacent segment exist in the current cross section
                    if(((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment != null)
                    {
                        IGCPoint segPoint = (((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjPreviousSegment)
                            ? ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment.Point2
                            : ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment.Point1;
                        IGCPoint segPt = newXSection.GetSimilarPoint(segPoint, WorkingXSection);
                        adjacentSeg = (((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjPreviousSegment)
                            ? GetPreviousSegment(segPt, newXSection)
                            : GetNextSegment(segPt, newXSection);
                    }
                    if (OffsetObj.OffsetType == RoadStakeOffsetType.Adjacent)
                    {
                        offsetObj = new AdjacentSegmentBasedRoadFeatureOffsetObject(new HorizontalOffset(OffsetObj.HorizontalOffsetType, OffsetObj.HorizontalOffset.FixedHorizontalOffset));
                        ((AdjacentSegmentBasedRoadFeatureOffsetObject)offsetObj).SetAdjacentSegment(adjacentSeg, ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjPreviousSegment);
                    }
                    else
                    {
                        IGCSegment refSeg = null;
                        if (((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).ReferenceSegment != null)
                        {
                            refSeg = newXSection.GetSimilarSegment(((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).ReferenceSegment, WorkingXSection);
                        }

                        offsetObj = new DualSegmentsBasedRoadFeatureOffsetObject(new HorizontalOffset(OffsetObj.HorizontalOffsetType, OffsetObj.HorizontalOffset.FixedHorizontalOffset))
                        {
                            SegmentOffsetType = ((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).SegmentOffsetType,
                            ReferenceSegment = refSeg
                        };
                        ((AdjacentSegmentBasedRoadFeatureOffsetObject)offsetObj).SetAdjacentSegment(adjacentSeg, ((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).AdjPreviousSegment);
                        ((DualSegmentsBasedRoadFeatureOffsetObject)offsetObj).SegmentOffset = ((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).SegmentOffset;
                    }
                    break;
                default:
                    return false;
            }

            offsetObj.SetStakeOffsetPoint(offsetPoint);
            ((BaseRoadStakeFeatureObjModel)Model).ApplyOffset(offsetObj);
            ((BaseRoadStakeFeatureObjModel)Model).FeaturePoint = ptNewCenter;
            ((BaseStakeoutModel)Model).CopyAttributeMap(this);

            return true;
        }

        #endregion

        #region Report Functions
        /// <summary>
        /// Generates the stake type specific attributes.
        /// </summary>
        /// <param name="stkPoint">The point to generate the attributes in</param>
        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {
            base.GenerateStakePtAttributes(stkPoint);

            // Retrieve the design surface info from the first measured point of this stakeout operation and store it in this stake point
            var designSurfaceInfo = stkPoint[PointAttributes.DesignSurfaceInfo];
            if (designSurfaceInfo != null)
            {
                SetStakedPtAttribute(PointAttributes.DesignSurfaceInfo, designSurfaceInfo);
            }

            // retrive the road feature info from the measured point
            object roadFeatureObject = stkPoint[PointAttributes.RoadFeature];
            if (roadFeatureObject == null)
            {
                return;
            }

            JOB_ROADWAY_FEATURE roadFeature = (JOB_ROADWAY_FEATURE)roadFeatureObject;

            // a valid projection slope means a slope based offset was used
            if (roadFeature.dFeatureProjSlope != MISSING_VALUE)
            {
                SlopeBasedRoadStakeOffsetObject offset = new SlopeBasedRoadStakeOffsetObject(new HorizontalOffset(StakeHorizontalOffset.Fixed, roadFeature.dHorzOffset));
                offset.Slope = roadFeature.dFeatureProjSlope;

                // update the offset object used in the stake operation
                ApplyOffset(offset);
            }

            NLLocation featureLoc = new NLLocation(roadFeature.dFeatureE, roadFeature.dFeatureN, roadFeature.dFeatureElv);
            IGCPoint featurePoint = new LocationPoint(featureLoc)
            {
                Name = roadFeature.wzFeatureName
            };

            // assign the feature point for stake operation only 
            SetFeaturePoint(featurePoint);
            // keep track of the road feature info attribute as this will be used in the station offset calculation
            SetStakedPtAttribute(PointAttributes.RoadFeature, roadFeature);
        }

        /// <summary>
        /// Gets the horizontal and vertical offsets of the feature for the specified measured loc.
        /// </summary>
        /// <param name="measuredLoc">The measured loc.</param>
        /// <param name="dHorzOffset">The d horz offset.</param>
        /// <param name="dVertOffset">The d vert offset.</param>
        /// <returns></returns>
        public bool GetHorzAndVertOffsets(NLLocation measuredLoc, out double dHorzOffset, out double dVertOffset)
        {
            var roadFeature = GetRoadFeatureStakePtAttribute(measuredLoc, GetStakeoutLoc(measuredLoc));

            dHorzOffset = roadFeature.dHorzOffset;

            // the vertical offset follows the projection slope of the feature
            dVertOffset = Math.Abs(roadFeature.dHorzOffset) * roadFeature.dFeatureProjSlope;

            // if given point does not exist in this cross section, keep the offsets as they are
            NLLocation ptNode;
            if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out ptNode))
            {
                return true;
            }

            // Left handed side of cross section
            if (ptNode.x < 0d)
            {
                dHorzOffset *= -1;
            }

            return true;
        }

        /// <summary>
        /// Generates the stake type specific pt attributes.
        /// </summary>
        /// <param name="measuredLoc">The measured loc.</param>
        /// <param name="stakeLoc">The stake loc.</param>
        protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLoc)
        {
            // call the base class for generic fields
            base.GenerateStakePtAttributes(measuredLoc, stakeLoc);

            if (FeaturePoint != null)
            {
                StakePtCode = Formatters.Instance.GetStringFormatter(StringFormatTypes.FileListName).ToString(NLSmartString.FromFixedText(FeaturePoint.Name));
                SetStakedPtAttribute(PointAttributes.Description, FeaturePoint.Name);

                // Let's retrieve the horizontal/vertical offset from the feature
                var roadFeature = GetRoadFeatureStakePtAttribute(measuredLoc, stakeLoc);

                // keep track of the road feature info attribute as this will be used in the station offset calculation
                SetStakedPtAttribute(PointAttributes.RoadFeature, roadFeature);
            }

            // Retrieving the current station / Offset
            JOB_STATIONOFFSET stationOffset = new JOB_STATIONOFFSET();
            stationOffset.dStation = WorkingStation.Station;
            stationOffset.dOffset = MISSING_VALUE;

            var projectedStake = GetProjectedStakeLoc(measuredLoc, false);
            if (projectedStake.IsValid())
            {
                stationOffset.dOffset = projectedStake.x;
            }

            SetStakedPtAttribute(PointAttributes.DesignStationOffset, stationOffset);

            // when no subgrade offset is used, no design surface info is stored
            if (StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue == 0d)
            {
                return;
            }

            IDesignSurface designSurface = SCS900ShapeObjectDB.Instance.GetDesignSurface();
            if (designSurface == null || string.IsNullOrEmpty(designSurface.GetDesignName()))
            {
                return;
            }

            JOB_DESIGN_SURFACE_INFO designSurfaceInfo = new JOB_DESIGN_SURFACE_INFO();
            designSurfaceInfo.wzDesignName = designSurface.GetDesignName();
            designSurfaceInfo.dDesignOffset = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            designSurfaceInfo.eDesignOffsetType = (StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == (int)ShapeOffsetType.VERTICAL
                ? jobDesignOffsetType.JOB_OFFSET_TYPE_VERTICAL
                : jobDesignOffsetType.JOB_OFFSET_TYPE_PERPENDICULAR);
            SetStakedPtAttribute(PointAttributes.DesignSurfaceInfo, designSurfaceInfo);
        }

        // protected virtual methods for the report composition
        /// <summary>
        /// Retrieves the road feature stake pt attribute.
        /// </summary>
        /// <param name="measuredLoc">The measured loc.</param>
        /// <param name="stakeLoc">The stake loc.</param>
        /// <returns></returns>
        protected virtual JOB_ROADWAY_FEATURE GetRoadFeatureStakePtAttribute(NLLocation measuredLoc, NLLocation stakeLoc)
        {
            NLLocation ptNode;
            double dHorzOffset, dSlopeOffset, dSlopeDistance;
            WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out ptNode);

            dHorzOffset = GetHorzOffset(measuredLoc);
            dSlopeOffset = 0.0;
            dSlopeDistance = 0.0;

            //  If offset type is slope based , then get the slope
            //  otherwise we must compute from the adjacent segment of the cross section
            if (OffsetObj != null)
            {
                stakeLoc.SlopeDistance(FeaturePoint.Location, out dSlopeDistance);

                if (OffsetObj.OffsetType == RoadStakeOffsetType.Slope)
                {
                    dSlopeOffset = ((SlopeBasedRoadStakeOffsetObject)OffsetObj).Slope;
                }
                else
                {
                    var adjacentSegment = ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment;
                    dSlopeOffset = WorkingXSection.GetSegmentSlope(adjacentSegment, 0d, out var dfUnused);
                }
            }

            // now create a road feature point and store all the vales in it
            JOB_ROADWAY_FEATURE roadwayFeature = new JOB_ROADWAY_FEATURE();

            roadwayFeature.dSlopeDistance = dSlopeDistance;
            roadwayFeature.bIsCenterNode = NLMath.IsZeroDistance(ptNode.x);
            roadwayFeature.dVertOffset = StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.DoubleValue;
            // Create the road feature point
            roadwayFeature.dHorzOffset = dHorzOffset;
            roadwayFeature.dFeatureProjSlope = dSlopeOffset;
            roadwayFeature.dFeatureN = FeaturePoint.Location.y;
            roadwayFeature.dFeatureElv = FeaturePoint.Location.z;
            roadwayFeature.dFeatureE = FeaturePoint.Location.x;
            roadwayFeature.bIsSelectedFeature = true;
            roadwayFeature.wzFeatureName = FeaturePoint.Name;
            return roadwayFeature;
        }

        /// <summary>
        /// Creates report groups for this model.
        /// </summary>
        /// <param name="measuredLoc">The measured loc.</param>
        /// <returns></returns>
        protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
        {
            ReportGroupItem pointGroup;
            JOB_DESIGN_POINT desPoint;
            JOB_STATIONOFFSET stationOffset;
            JOB_ROADWAY_FEATURE roadFeature;

            List<ReportGroupItem> results = new List<ReportGroupItem>();

            var isInTolerance =
                ((JOB_CUTFILL_TOLERANCE)GetStakedPtAttribute(PointAttributes.CutFillTolerances)).eTolerance ==
                jobReportTolerance.STAKEOUT_IN;
            desPoint = (JOB_DESIGN_POINT)GetStakedPtAttribute(PointAttributes.DesignPoint);
            stationOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.DesignStationOffset);
            roadFeature = (JOB_ROADWAY_FEATURE)GetStakedPtAttribute(PointAttributes.RoadFeature);

            // add stake location in tolerance group item
            pointGroup = new ReportGroupDataItem<bool>(
                (uint)StakeReportType.StakeLocationInTolerance,
                isInTolerance ? SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance,
                (NLSmartString)null, isInTolerance);

            results.Add(pointGroup);

            // Stake name and descriptions
            var name = (GetStakedPtAttribute(PointAttributes.Name) != null)
                    ? NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Name).ToString())
                    : null;
            var description = (GetStakedPtAttribute(PointAttributes.Description) != null)
                                  ? NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Description).ToString())
                                  : null;
            var pointGroupNameDescription = BaseStakeoutModel.CreateStakedPointNameGroupItem(name, description);
            results.Add(pointGroupNameDescription);

            // Stake data group
            ReportGroupItem stakeDataGroup = new ReportGroupItem((uint)StakeReportType.StakeData, SCS900Strings.Lbl_StakeData, (NLSmartString)null);
            stakeDataGroup.AddItem(SCS900Strings.Lbl_Station, FormatStation(stationOffset.dStation));

            IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LengthPrecise5Digit);
            if (roadFeature.dHorzOffset != 0d)
            {
                stakeDataGroup.AddItem(SCS900Strings.Offset_Prompt, df.ToString(roadFeature.dHorzOffset));
            }
            if (roadFeature.dVertOffset != 0d)
            {
                stakeDataGroup.AddItem(SCS900Strings.Lbl_GuideLineOffset, df.ToString(roadFeature.dVertOffset));
            }

            df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
            if (GetStakedPtAttribute(PointAttributes.DesignSurfaceInfo) != null)
            {
                JOB_DESIGN_SURFACE_INFO designSurfaceInfo = (JOB_DESIGN_SURFACE_INFO)GetStakedPtAttribute(PointAttributes.DesignSurfaceInfo);
                if (designSurfaceInfo.dDesignOffset != 0d)
                {
                    stakeDataGroup.AddItem(SCS900Strings.Lbl_SubgradeOffset, df.ToString(designSurfaceInfo.dDesignOffset));
                }
            }

            NLSmartString elevLbl = (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)
                ? SCS900Strings.Lbl_MeasuredElev
                : SCS900Strings.Lbl_GroundElev;
            stakeDataGroup.AddItem(elevLbl, df.ToString(measuredLoc.z));

            if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
            {
                JOB_TOPOFSTAKE_ELV topOfStake = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                stakeDataGroup.AddItem(SCS900Strings.TopOfStake, df.ToString(topOfStake.dTopOfStkElv));
            }

            if (FeaturePoint != null)
            {
                GetFeatureGroupReport(ref stakeDataGroup, new NLLocation(desPoint.dDesignE, desPoint.dDesignN, desPoint.dDesignElv), measuredLoc);
            }
            results.Add(stakeDataGroup);

            // Retrive the measured station and offset
            if (GetStakedPtAttribute(PointAttributes.MeasuredStationOffset) != null)
            {
                JOB_STATIONOFFSET measuredStationOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.MeasuredStationOffset);

                ReportGroupItem station_offsetGroup;

                station_offsetGroup = new ReportGroupItem((uint)StakeReportType.StakeStationOffset, (NLSmartString)null, (NLSmartString)null);
                station_offsetGroup.AddItem(SCS900Strings.Lbl_StakedStation, FormatStation(measuredStationOffset.dStation));

                df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LengthPrecise5Digit);
                station_offsetGroup.AddItem(SCS900Strings.Lbl_StakedOffset, df.ToString(measuredStationOffset.dOffset));
                results.Add(station_offsetGroup);
            }

            if (FeaturePoint == null || WorkingXSection == null)
            {
                return results;
            }

            results.Add(GetStoryBoardReport(FeaturePoint, NLSmartString.FromFixedText(FeaturePoint.Name),
                                            (uint)StakeReportType.StakeFeatureSBReport));

            // The staked point name group is used for the story board 
            LocationPoint sbPoint = new LocationPoint(measuredLoc);
            sbPoint.Name = SCS900Strings.Lbl_StakedPoint_Abbr.ToString();
            results.Add(GetStoryBoardReport(sbPoint, SCS900Strings.Lbl_StakedPoint_Abbr, (uint)StakeReportType.StakedPointSBReport));

            return results;
        }

        /// <summary>
        /// Adds the feature specific items (feature, slope, elevations and cut/fill) to the report group.
        /// </summary>
        /// <param name="featureGroup">The report group to add the items to.</param>
        /// <param name="stakeLoc">The stake loc.</param>
        /// <param name="measuredLoc">The measured loc.</param>
        protected virtual void GetFeatureGroupReport(ref ReportGroupItem featureGroup, NLLocation stakeLoc, NLLocation measuredLoc)
        {
            JOB_ROADWAY_FEATURE roadFeature = (JOB_ROADWAY_FEATURE)GetStakedPtAttribute(PointAttributes.RoadFeature);
            double dOffset = MISSING_VALUE;
            double dGuideLineElv = MISSING_VALUE;
            double dMarkingValue = MISSING_VALUE;
            bool bCut = false;
            double dGuideLineOffset = roadFeature.dVertOffset;

            double dTOS = MISSING_VALUE;
            if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
            {
                dTOS = ((JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv)).dTopOfStkElv;
            }

            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, stakeLoc.z + dGuideLineOffset, dTOS,
                                                            ref dOffset, ref dGuideLineElv, ref bCut, ref dMarkingValue);

            IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
            bool bDualMode = (OffsetObj != null && OffsetObj.OffsetType == RoadStakeOffsetType.Dual);

            // feature name
            NLSmartString label = SCS900Strings.Lbl_RoadStaking_Feature;
            if (bDualMode)
            {
                label = SCS900Strings.Lbl_RoadStaking_Feature_DualFormat(NLSmartString.From(1));
            }
            NLSmartString featureName = Formatters.Instance.GetStringFormatter(StringFormatTypes.FileListName).ToString(NLSmartString.FromFixedText(FeaturePoint.Name));
            if (featureName.IsEmpty())
            {
                featureName = NLConstants.NL_MISSING_SMARTSTRING;
            }
            featureGroup.AddItem(label, featureName);

            // slope distance and offset slope
            if (OffsetObj != null && (OffsetObj.FixedHorizontalOffset != 0d || OffsetObj.StakeOffsetPoint != null))
            {
                double dSlopeDistance;
                if (stakeLoc.SlopeDistance(FeaturePoint.Location, out dSlopeDistance))
                {
                    label = SCS900Strings.Lbl_SlopeDistance;
                    if (OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
                    {
                        label = SCS900Strings.Lbl_RoadStaking_SlopeDist_DualFormat(NLSmartString.From(1));
                    }
                    df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LengthPrecise5Digit);
                    featureGroup.AddItem(label, df.ToString(dSlopeDistance));
                }

                double dOffsetSlope;
                if (OffsetObj.OffsetType == RoadStakeOffsetType.Slope)
                {
                    dOffsetSlope = ((SlopeBasedRoadStakeOffsetObject)OffsetObj).Slope;
                }
                else
                {
                    dOffsetSlope = WorkingXSection.GetSegmentSlope(((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment, 0d, out double dSlopeUnused);
                }
                label = SCS900Strings.Lbl_RoadStaking_OffsetSlope;
                if (OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
                {
                    label = SCS900Strings.Lbl_RoadStaking_OffsetSlope_DualFormat(NLSmartString.From(1));
                }
                df = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dOffsetSlope));
                featureGroup.AddItem(label, df.ToString(dOffsetSlope));
            }

            // feature and projected elevations
            df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
            label = SCS900Strings.Lbl_RoadStaking_FeatureElev;
            if (bDualMode)
            {
                label = SCS900Strings.Lbl_RoadStaking_FeatureElev_DualFormat(NLSmartString.From(1));
            }
            featureGroup.AddItem(label, df.ToString(FeaturePoint.Location.z));

            label = SCS900Strings.Lbl_RoadStaking_ProjectedElv;
            if (bDualMode)
            {
                label = SCS900Strings.Lbl_RoadStaking_ProjElev_DualFormat(NLSmartString.From(1));
            }
            featureGroup.AddItem(label, df.ToString(stakeLoc.z));

            // marked or guide line elevation
            if (StakeoutSettingArgs.StakePlacement.IntValue != (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)
            {
                if (bDualMode)
                {
                    if (dGuideLineOffset == 0d)
                    {
                        label = SCS900Strings.Lbl_RoadStaking_MrkElv_DualFormat(NLSmartString.From(1));
                    }
                    else
                    {
                        label = SCS900Strings.Lbl_RoadStaking_GuideLineElv_dualFormat(NLSmartString.From(1));
                    }
                }
                else
                {
                    label = (dGuideLineOffset == 0d) ? SCS900Strings.Lbl_RoadStaking_MarkedElev : SCS900Strings.Lbl_RoadStaking_GuideLineElv;
                }
                featureGroup.AddItem(label, df.ToString(dMarkingValue));
            }

            // cut / fill
            double dCutFill = NLMath.ComputeCutFill(stakeLoc.z, measuredLoc.z);
            if (bDualMode)
            {
                if (NLMath.IsCut(dCutFill))
                {
                    label = SCS900Strings.Lbl_RoadStaking_Cut_DualFormat(NLSmartString.From(1));
                }
                else
                {
                    label = SCS900Strings.Lbl_RoadStaking_Fill_DualFormat(NLSmartString.From(1));
                }
            }
            else
            {
                label = NLMath.IsCut(dCutFill) ? SCS900Strings.Lbl_Cut : SCS900Strings.Lbl_Fill;
            }
            featureGroup.AddItem(label, df.ToString(NLMath.Abs(dCutFill)));

            // a dual offset whose reference segment is not in this section has no second projection
            if (!bDualMode || ((DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj).ReferenceSegment == null)
            {
                return;
            }

            // second (reference segment) projection of the dual mode
            NLLocation dualStakeLoc = GetDualProjStakeoutLoc(measuredLoc);
            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, dualStakeLoc.z + dGuideLineOffset, dTOS,
                                                            ref dOffset, ref dGuideLineElv, ref bCut, ref dMarkingValue);

            DualSegmentsBasedRoadFeatureOffsetObject dualOffsetObj = (DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj;
            NLLocation xFeatureLoc, xRefLoc1, xRefLoc2;
            WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out xFeatureLoc);
            WorkingXSection.XSectionPlane.MapPointOntoXSection(dualOffsetObj.ReferenceSegment.Point1.Location, out xRefLoc1);
            WorkingXSection.XSectionPlane.MapPointOntoXSection(dualOffsetObj.ReferenceSegment.Point2.Location, out xRefLoc2);

            // the reference feature is the end of the reference segment farthest from the feature point
            IGCPoint refPoint = (xRefLoc1.Inverse(xFeatureLoc) > xRefLoc2.Inverse(xFeatureLoc))
                ? dualOffsetObj.ReferenceSegment.Point1
                : dualOffsetObj.ReferenceSegment.Point2;

            NLSmartString refName = Formatters.Instance.GetStringFormatter(StringFormatTypes.FileListName).ToString(NLSmartString.FromFixedText(refPoint.Name));
            if (refName.IsEmpty())
            {
                refName = NLConstants.NL_MISSING_SMARTSTRING;
            }
            label = SCS900Strings.Lbl_RoadStaking_Feature_DualFormat(NLSmartString.From(2));
            featureGroup.AddItem(label, refName);

            if (OffsetObj.FixedHorizontalOffset != 0d)
            {
                double dRefSlopeDistance;
                if (dualStakeLoc.SlopeDistance(refPoint.Location, out dRefSlopeDistance))
                {
                    df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LengthPrecise5Digit);
                    label = SCS900Strings.Lbl_RoadStaking_SlopeDist_DualFormat(NLSmartString.From(2));
                    featureGroup.AddItem(label, df.ToString(dRefSlopeDistance));
                }
            }

            double dRefSlope = WorkingXSection.GetSegmentSlope(dualOffsetObj.ReferenceSegment, 0d, out double dRefSlopeUnused);
            df = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dRefSlope));
            label = SCS900Strings.Lbl_RoadStaking_ProjSlope_DualFormat(NLSmartString.From(2));
            featureGroup.AddItem(label, df.ToString(dRefSlope));

            df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
            label = SCS900Strings.Lbl_RoadStaking_FeatureElev_DualFormat(NLSmartString.From(2));
            featureGroup.AddItem(label, df.ToString(refPoint.Location.z));
            label = SCS900Strings.Lbl_RoadStaking_ProjElev_DualFormat(NLSmartString.From(2));
            featureGroup.AddItem(label, df.ToString(dualStakeLoc.z));

            if (StakeoutSettingArgs.StakePlacement.IntValue != (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)
            {
                if (dGuideLineOffset == 0d)
                {
                    label = SCS900Strings.Lbl_RoadStaking_MrkElv_DualFormat(NLSmartString.From(2));
                }
                else
                {
                    label = SCS900Strings.Lbl_RoadStaking_GuideLineElv_dualFormat(NLSmartString.From(2));
                }
                featureGroup.AddItem(label, df.ToString(dMarkingValue));
            }

            dCutFill = NLMath.ComputeCutFill(dualStakeLoc.z, measuredLoc.z);
            if (NLMath.IsCut(dCutFill))
            {
                label = SCS900Strings.Lbl_RoadStaking_Cut_DualFormat(NLSmartString.From(2));
            }
            else
            {
                label = SCS900Strings.Lbl_RoadStaking_Fill_DualFormat(NLSmartString.From(2));
            }
            featureGroup.AddItem(label, df.ToString(NLMath.Abs(dCutFill)));
        }

        /// <summary>
        /// Generates the cross-section report diagram.
        /// </summary>
        /// <param name="report">The report.</param>
        /// <param name="measuredLoc">The measured loc.</param>
        protected override void GenerateReportDiagram(Report report, NLLocation measuredLoc)
        {
            double dOffset, dGuideLineElv, dCutFill;
            bool bCut;
            double dTOS;
            NLSmartString designLbl;

            ReportGroupItem fLbl;

            //  Slope and Adjacent projections only use the feature vertical offset
            if (OffsetObj == null || OffsetObj.OffsetType != RoadStakeOffsetType.Dual)
            {
                JOB_ROADWAY_FEATURE roadFeature = (JOB_ROADWAY_FEATURE)GetStakedPtAttribute(PointAttributes.RoadFeature);

                // without a guide line offset the default diagram is used
                if (roadFeature.dVertOffset == 0d)
                {
                    base.GenerateReportDiagram(report, measuredLoc);
                    return;
                }

                dOffset = MISSING_VALUE;
                dGuideLineElv = MISSING_VALUE;
                dCutFill = MISSING_VALUE;
                bCut = false;
                JOB_DESIGN_POINT desPoint = (JOB_DESIGN_POINT)GetStakedPtAttribute(PointAttributes.DesignPoint);
                JOB_CUTFILL cutFill = (JOB_CUTFILL)GetStakedPtAttribute(PointAttributes.CutFill);

                dTOS = MISSING_VALUE;
                if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                {
                    dTOS = ((JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv)).dTopOfStkElv;
                }

                StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, desPoint.dDesignElv + roadFeature.dVertOffset, dTOS,
                                                                ref dOffset, ref dGuideLineElv, ref bCut, ref dCutFill);

                if (dOffset == 0d && StakeReportCalculation.IsStakeMarkOffsetValid(dGuideLineElv, !NLConstants.IsMissingValue(dTOS)))
                {
                    dOffset = roadFeature.dVertOffset;
                    bCut = NLMath.IsCut(dOffset);
                }

                // Retrieve the stake placement configuration for this report, a defined top of stake always reports as guide line
                StakeoutSettingArgs.StakeMarkingTypes configStakePlacemnts = (dTOS != MISSING_VALUE)
                    ? StakeoutSettingArgs.StakeMarkingTypes.StakeLine
                    : (StakeoutSettingArgs.StakeMarkingTypes)StakeoutSettingArgs.StakePlacement.IntValue;

                IDoubleFormatter df = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);

                if (configStakePlacemnts == StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt ||
                    (configStakePlacemnts == StakeoutSettingArgs.StakeMarkingTypes.StakeLine && NLConstants.IsMissingValue(dTOS)))
                {
                    GetReportBitmapHandler measuredPtFind = delegate
                    {
                        return
                            (SCS900Bitmaps.stakemark_measuredpoint(cutFill.dCutFill < 0d ? SCS900Strings.Lbl_Fill_Abbr : SCS900Strings.Lbl_Cut_Abbr,
                                                                  df.ToString(NLMath.Abs(cutFill.dCutFill), false, false)));
                    };
                    report.AddDiagram(measuredPtFind);
                    return;
                }

                designLbl = bCut ? SCS900Strings.Lbl_Cut_Abbr : SCS900Strings.Lbl_Fill_Abbr;
                NLSmartString offsetText = df.ToString(dOffset);
                NLSmartString guideLineElvText = df.ToString(dGuideLineElv);

                fLbl = new ReportGroupItem((uint)StakeReportType.StakeGuideLineAttributes,
                                        SCS900Strings.Lbl_StakeMarking,
                                        SCS900Strings.Log_StakeMarkInfoFormat(guideLineElvText,
                                                                              NLSmartString.FromFixedText("", designLbl, offsetText)));
                report.AddGroupItem(fLbl);

                // a top of stake is defined
                if (dTOS != MISSING_VALUE)
                {
                    GetReportBitmapHandler stktosfind;

                    if (bCut)
                    {
                        stktosfind = delegate
                        {
                            return (SCS900Bitmaps.stakemark_top_cut(guideLineElvText, designLbl, offsetText));
                        };
                    }
                    else
                    {
                        stktosfind = delegate
                        {
                            return (SCS900Bitmaps.stakemark_top_fill(guideLineElvText, designLbl, offsetText));
                        };
                    }

                    report.AddDiagram(stktosfind);
                    return;
                }

                GetReportBitmapHandler stkfind;

                if (bCut)
                {
                    stkfind = delegate
                    {
                        return (SCS900Bitmaps.stakemark_cut(guideLineElvText, designLbl, offsetText));
                    };
                }
                else
                {
                    stkfind = delegate
                    {
                        return (SCS900Bitmaps.stakemark_fill(guideLineElvText, designLbl, offsetText));
                    };
                }
                report.AddDiagram(stkfind);
                return;
            }

            // Dual mode
            dOffset = MISSING_VALUE;
            dGuideLineElv = MISSING_VALUE;
            dCutFill = MISSING_VALUE;
            bCut = false;
            JOB_DESIGN_POINT adjDesPoint = (JOB_DESIGN_POINT)GetStakedPtAttribute(PointAttributes.DesignPoint);
            JOB_ROADWAY_FEATURE adjRoadFeature = (JOB_ROADWAY_FEATURE)GetStakedPtAttribute(PointAttributes.RoadFeature);

            dTOS = MISSING_VALUE;
            if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
            {
                dTOS = ((JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv)).dTopOfStkElv;
            }

            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, adjDesPoint.dDesignElv + adjRoadFeature.dVertOffset, dTOS,
                                                            ref dOffset, ref dGuideLineElv, ref bCut, ref dCutFill);

            if (dOffset == 0d && StakeReportCalculation.IsStakeMarkOffsetValid(dGuideLineElv, !NLConstants.IsMissingValue(dTOS)))
            {
                dOffset = adjRoadFeature.dVertOffset;
                bCut = NLMath.IsCut(dOffset);
            }

            var stakeMarkingType = (StakeoutSettingArgs.StakeMarkingTypes)StakeoutSettingArgs.StakePlacement.IntValue;
            IDoubleFormatter dflt = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
            if (stakeMarkingType == StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)
            {
                return;
            }

            designLbl = (bCut) ? SCS900Strings.Lbl_Cut_Abbr : SCS900Strings.Lbl_Fill_Abbr;
            NLSmartString elevOffset = dflt.ToString(dOffset);
            NLSmartString guideLineElv = dflt.ToString(dGuideLineElv);

            fLbl = new ReportGroupItem((uint)StakeReportType.StakeGuideLineAttributes,
                                    SCS900Strings.Lbl_StakeMarking,
                                    SCS900Strings.Log_StakeMarkInfoFormat(guideLineElv,
                                                                          NLSmartString.FromFixedText("", designLbl, elevOffset)));
            report.AddGroupItem(fLbl);

            // projection onto the reference segment
            double dProjOffset = MISSING_VALUE;
            double dProjElv = MISSING_VALUE;
            dCutFill = MISSING_VALUE;
            bool bProjCut = false;

            var stakeloc = GetDualProjStakeoutLoc(measuredLoc);
            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, stakeloc.z + adjRoadFeature.dVertOffset, dTOS,
                                                            ref dProjOffset, ref dProjElv, ref bProjCut, ref dCutFill);

            if (dProjOffset == 0d && StakeReportCalculation.IsStakeMarkOffsetValid(dProjElv, !NLConstants.IsMissingValue(dTOS)))
            {
                dProjOffset = adjRoadFeature.dVertOffset;
                bProjCut = NLMath.IsCut(dProjOffset);
            }

            NLSmartString projLbl = (bProjCut) ? SCS900Strings.Lbl_Cut_Abbr : SCS900Strings.Lbl_Fill_Abbr;
            NLSmartString slopeOffset = dflt.ToString(dProjOffset);
            NLSmartString projElv = dflt.ToString(dProjElv);

            GetReportBitmapHandler diagram;

            if (dTOS != MISSING_VALUE)
            {
                // we have a TOS
                if (bCut)
                {
                    if (bProjCut)
                    {
                        diagram = delegate
                        {
                            return (SCS900Bitmaps.stakemark_near_far_projection_TopOfStake_cc(guideLineElv, designLbl, elevOffset,
                                                                                             projElv, projLbl, slopeOffset));
                        };
                    }
                    else
                    {
                        diagram = delegate
                        {
                            return (SCS900Bitmaps.stakemark_near_far_projection_TopOfStake_cf(guideLineElv, designLbl, elevOffset,
                                                                                             projElv, projLbl, slopeOffset));
                        };
                    }
                }
                else
                {
                    if (bProjCut)
                    {
                        diagram = delegate
                        {
                            return (SCS900Bitmaps.stakemark_near_far_projection_TopOfStake_fc(guideLineElv, designLbl, elevOffset,
                                                                                             projElv, projLbl, slopeOffset));
                        };
                    }
                    else
                    {
                        diagram = delegate
                        {
                            return (SCS900Bitmaps.stakemark_near_far_projection_TopOfStake_ff(guideLineElv, designLbl, elevOffset,
                                                                                             projElv, projLbl, slopeOffset));
                        };
                    }
                }
                report.AddDiagram(diagram);
                return;
            }

            if (bCut)
            {
                if (bProjCut)
                {
                    diagram = delegate
                    {
                        return (SCS900Bitmaps.stakemark_near_far_projection_cc(designLbl, elevOffset, guideLineElv,
                                                                              projLbl, slopeOffset, projElv));
                    };
                }
                else
                {
                    diagram = delegate
                    {
                        return (SCS900Bitmaps.stakemark_near_far_projection_cf(designLbl, elevOffset, guideLineElv,
                                                                              projLbl, slopeOffset, projElv));
                    };
                }
            }
            else
            {
                if (bProjCut)
                {
                    diagram = delegate
                    {
                        return (SCS900Bitmaps.stakemark_near_far_projection_fc(designLbl, elevOffset, guideLineElv,
                                                                              projLbl, slopeOffset, projElv));
                    };
                }
                else
                {
                    diagram = delegate
                    {
                        return (SCS900Bitmaps.stakemark_near_far_projection_ff(designLbl, elevOffset, guideLineElv,
                                                                              projLbl, slopeOffset, projElv));
                    };
                }
            }
            report.AddDiagram(diagram);
        }

        #endregion

        #region Model interface functions
        /// <summary>
        /// Gets the selectable pt list.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="selectedPt">The selected pt.</param>
        /// <param name="bUseBasePolyline">if set to <c>true</c> [b use base polyline].</param>
        /// <returns></returns>
        public override List<IGCPoint> GetSelectablePointList(SelectionRoadObjType type, ref IGCPoint selectedPt, bool bUseBasePolyline)
        {
            List<IGCPoint> objList = base.GetSelectablePointList(type, ref selectedPt, bUseBasePolyline);
            if (objList.Count == 0)
            {
                return objList;
            }

            if (type != SelectionRoadObjType.Segment)
            {
                selectedPt = FeaturePoint;
            }

            return objList;
        }

        /// <summary>
        /// Sets the selected point from the selection list.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="type">The type.</param>
        public override void SetSelectedPointFromList(IGCPoint point, SelectionRoadObjType type)
        {
            if (type == SelectionRoadObjType.Segment)
            {
                return;
            }

            if (point != null)
            {
                FeaturePoint = point;
            }
        }

        /// <summary>
        /// Selects the object on new mouse position.
        /// </summary>
        /// <param name="loc">The loc.</param>
        /// <param name="type">The type.</param>
        /// <param name="dSearchRadius">The d search radius.</param>
        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
            if (type == SelectionRoadObjType.Segment)
            {
                return;
            }

            IGCPoint selPt = GetClosestPoint(loc, dSearchRadius, false);
            if (selPt != null)
            {
                FeaturePoint = selPt;
            }
        }

        /// <summary>
        /// Selects the previous selected object.
        /// </summary>
        /// <param name="type">The object type to select.</param>
        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
            if (type != SelectionRoadObjType.Segment)
            {
                FeaturePoint = GetPreviousPoint(FeaturePoint, false);
            }
        }

        /// <summary>
        /// Selects the next selected object.
        /// </summary>
        /// <param name="type">The object type to select.</param>
        public override void SelectNextObject(SelectionRoadObjType type)
        {
            if (type != SelectionRoadObjType.Segment)
            {
                FeaturePoint = GetNextPoint(FeaturePoint, false);
            }
        }

        /// <summary>
        /// Determines whether the specified type is valid.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            return (type != SelectionRoadObjType.Segment && FeaturePoint != null);
        }

        /// <summary>
        /// Determines whether this instance is object valid.
        /// </summary>
        /// <returns></returns>
        public override bool IsObjectValid()
        {
            return (FeaturePoint != null);
        }

        /// <summary>
        /// Determines whether the model contains valid offsets diffeent from the passed model object
        /// </summary>
        /// <param name="newModel"></param>
        /// <returns></returns>
        public virtual bool WasOffsetCreated(IStakeoutRoadFeatureModel newModel)
        {
            if (newModel == null)
            {
                return false;
            }
            if (OffsetObj == null)
            {
                return false;
            }
            if (OffsetObj != null)
            {
                if ((((BaseRoadStakeFeatureObjModel)newModel).OffsetObj == null))
                {
                    return false;
                }
            }

            if (OffsetObj.OffsetType != ((BaseRoadStakeFeatureObjModel)newModel).OffsetObj.OffsetType)
            {
                return false;
            }
            
            if ((OffsetObj.StakeOffsetPoint != null))
            {
                if ((((BaseRoadStakeFeatureObjModel)newModel).OffsetObj.StakeOffsetPoint == null))
                { return false; }
            }

            return true;
        }


        /// <summary>
        /// Sets the offset slope of the selected segment
        /// </summary>
        /// <param name="dOffset"></param>
        public virtual void SetSelectedSegmentOffset(double dOffset)
        {
        }

        /// <summary>
        /// Sets the slope type of the selected segmetn
        /// </summary>
        /// <param name="eType"></param>
        public virtual void SetSelectedSegmentOffsetType(ShapeOffsetType eType)
        {
        }
        #endregion

        #region GetStakeoutLoc
        /// <summary>
        /// Gets the projected stake location on the cross section plane, including the horizontal offset.
        /// </summary>
        /// <param name="gpsLoc">The GPS loc.</param>
        /// <param name="bSelection">if set to <c>true</c> [b selection].</param>
        /// <returns></returns>
        private NLLocation GetProjectedStakeLoc(NLLocation gpsLoc, bool bSelection)
        {
            if (FeaturePoint == null)
            {
                return NLLocation.GetInvalidLoc();
            }

            NLLocation nodeLoc;
            if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out nodeLoc))
            {
                return NLLocation.GetInvalidLoc();
            }

            if (OffsetObj == null)
            {
                return nodeLoc;
            }

            // random offset: the stake follows the gps position projected onto the cross section
            if (OffsetObj.HorizontalOffsetType == StakeHorizontalOffset.Random)
            {
                if (bSelection)
                {
                    return nodeLoc;
                }

                NLLocation gpsXLoc;
                if (gpsLoc != null && gpsLoc.IsValid() && WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out gpsXLoc))
                {
                    return gpsXLoc;
                }

                return NLLocation.GetInvalidLoc();
            }

            NLLocation stakeXLoc = nodeLoc;
            if (OffsetObj.StakeOffsetPoint != null)
            {
                NLLocation offsetXLoc;
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(OffsetObj.StakeOffsetPoint.Location, out offsetXLoc))
                {
                    return NLLocation.GetInvalidLoc();
                }
                stakeXLoc = offsetXLoc;
            }

            if (OffsetObj.FixedHorizontalOffset == 0d)
            {
                return stakeXLoc;
            }

            // the offset is applied away from the center line
            double dHorzOffset = OffsetObj.FixedHorizontalOffset;
            if (!NLMath.IsZeroDistance(stakeXLoc.x) && stakeXLoc.x < 0d)
            {
                dHorzOffset *= -1d;
            }

            return stakeXLoc.Traverse2D(0d, dHorzOffset);
        }

        /// <summary>
        /// Gets the horizontal offset between the feature point and the stake (fixed offset) or measured (random offset) location.
        /// </summary>
        /// <param name="measuredLoc">The measured loc.</param>
        /// <returns></returns>
        private double GetHorzOffset(NLLocation measuredLoc)
        {
            double dHorzOffset = 0d;

            if (OffsetObj == null)
            {
                return dHorzOffset;
            }

            NLLocation xFeatureLoc;

            if (OffsetObj.HorizontalOffsetType == StakeHorizontalOffset.Fixed)
            {
                if (OffsetObj.StakeOffsetPoint == null)
                {
                    return OffsetObj.FixedHorizontalOffset;
                }

                NLLocation xStakeLoc;
                WorkingXSection.XSectionPlane.MapPointOntoXSection(GetStakeoutLoc(measuredLoc), out xStakeLoc);
                WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out xFeatureLoc);

                dHorzOffset = Math.Abs(xFeatureLoc.x - xStakeLoc.x);
                // negative when the stake lies towards the center line
                if (xFeatureLoc.x < 0d)
                {
                    if (xStakeLoc.x > xFeatureLoc.x)
                    {
                        dHorzOffset = -dHorzOffset;
                    }
                }
                else if (xStakeLoc.x < xFeatureLoc.x)
                {
                    dHorzOffset = -dHorzOffset;
                }

                return dHorzOffset;
            }

            NLLocation xMeasuredLoc;
            WorkingXSection.XSectionPlane.MapPointOntoXSection(measuredLoc, out xMeasuredLoc);
            WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out xFeatureLoc);

            dHorzOffset = Math.Abs(xFeatureLoc.x - xMeasuredLoc.x);
            // negative when the measured location lies towards the center line
            if (xFeatureLoc.x < 0d)
            {
                if (xMeasuredLoc.x > xFeatureLoc.x)
                {
                    dHorzOffset = -dHorzOffset;
                }
            }
            else if (xMeasuredLoc.x < xFeatureLoc.x)
            {
                dHorzOffset = -dHorzOffset;
            }

            return dHorzOffset;
        }

        /// <summary>
        /// Gets the feature stakeout loc.
        /// </summary>
        /// <param name="gpsLoc">The GPS loc.</param>
        /// <param name="bSelection">if set to <c>true</c> [b selection].</param>
        /// <returns></returns>
        protected NLLocation GetFeatureStakeoutLocation(NLLocation gpsLoc, bool bSelection)
        {
            if (FeaturePoint == null)
            {
                return NLLocation.GetInvalidLoc();
            }

            NLLocation descLoc = FeaturePoint.Location;

            // if feature point is not visible on cross section plan, then return an invalid location
            NLLocation nodeLoc;
            if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(FeaturePoint.Location, out nodeLoc))
            {
                return NLLocation.GetInvalidLoc();
            }

            // get the projected location of the gpsLoc, if stake locator is not active, the projected location is pt location
            NLLocation projectLoc = GetProjectedStakeLoc(gpsLoc, bSelection);

            // if there is no projected location, return pt location
            if (!projectLoc.IsValid())
            {
                return descLoc;
            }

            // If there is no offset applied then return pt location
            if (OffsetObj == null)
            {
                return descLoc;
            }


            // ok, we do have an offset based roadwayobject, so let's retrieve the additional offset pt/slope/offset distance
            switch (OffsetObj.OffsetType)
            {
                case RoadStakeOffsetType.Slope:
                    {
                        double dOffsetSlope = ((SlopeBasedRoadStakeOffsetObject)OffsetObj).Slope;

                        if (!NLMath.IsZeroDistance(nodeLoc.x) && (nodeLoc.x < 0))
                        {
                            dOffsetSlope = -dOffsetSlope;
                        }

                        // intersect the slope line from the feature with the vertical through the projected location
                        NLLocation projectOffsetLoc;
                        if (!NLMath.LineXLine(nodeLoc, NLMath.SlopeToRad(dOffsetSlope), projectLoc, Math.PI * 0.5, out projectOffsetLoc))
                        {
                            return NLLocation.GetInvalidLoc();
                        }

                        if (WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(projectOffsetLoc, out descLoc) == false)
                        {
                            return NLLocation.GetInvalidLoc();
                        }

                        return descLoc;
                    }
                default: // other offset types 
                    var adjacentSeg = ((AdjacentSegmentBasedRoadFeatureOffsetObject)OffsetObj).AdjacentSegment;
                    if (adjacentSeg != null && OffsetObj.OffsetType == RoadStakeOffsetType.Dual)
                    {
                        var dualOffsetObj = (DualSegmentsBasedRoadFeatureOffsetObject)OffsetObj;
                        if (dualOffsetObj.SegmentOffset != 0d)
                        {
                            adjacentSeg = WorkingXSection.OffsetXSectionSegment(adjacentSeg, dualOffsetObj.SegmentOffset,
                                                                                dualOffsetObj.SegmentOffsetType);
                            if (adjacentSeg == null)
                            {
                                return NLLocation.GetInvalidLoc();
                            }
                        }
                    }
                    return GetAdjacentOffsetLocation(adjacentSeg, projectLoc);
            }
        }

        /// <summary>
        /// Gets the dual segment feature stakeout loc.
        /// </summary>
        /// <param name="gpsLoc">The GPS loc.</param>
        /// <param name="bSelection">if set to <c>true</c> [b selection].</param>
        /// <returns></returns>
        protected NLLocation GetDualSegmentFeatureStakeoutLocation(NLLocation gpsLoc, bool bSelection)
        {
            if (FeaturePoint == null)
            {
                return NLLocation.GetInvalidLoc();
            }

            var offsetObj = OffsetObj as DualSegmentsBasedRoadFeatureOffsetObject;
            if (offsetObj == null || OffsetObj.OffsetType != RoadStakeOffsetType.Dual)
            {
                return NLLocation.GetInvalidLoc();
            }

            NLLocation descLoc = GetProjectedStakeLoc(gpsLoc, bSelection);
            if (!descLoc.IsValid())
            {
                return NLLocation.GetInvalidLoc();
            }

            var refSeg = offsetObj.ReferenceSegment;
            if (refSeg == null)
            {
                return NLLocation.GetInvalidLoc();
            }

            if (offsetObj.SegmentOffset != 0d)
            {
                refSeg = WorkingXSection.OffsetXSectionSegment(refSeg, offsetObj.SegmentOffset,
                                                                        offsetObj.SegmentOffsetType);
                if (refSeg == null)
                {
                    return NLLocation.GetInvalidLoc();
                }
            }

            // find the projected locations of the two segments, pt1 and pt2
            descLoc = GetIntersectXSectionLocation(refSeg.Point1.Location,
                                                       refSeg.Point2.Location, descLoc,
                                                       Math.PI * 0.5);
            return descLoc;
        }

        /// <summary>
        /// Gets the intersect x section location.
        /// </summary>
        /// <param name="segP1">The seg P1.</param>
        /// <param name="segP2">The seg P2.</param>
        /// <param name="xLoc">The x loc.</param>
        /// <param name="dXLocAngle">The d X loc angle.</param>
        /// <returns></returns>
        protected NLLocation GetIntersectXSectionLocation(NLLocation segP1, NLLocation segP2, NLLocation xLoc, double dXLocAngle)
        {
            if (xLoc == null || !xLoc.IsValid())
            {
                return NLLocation.GetInvalidLoc();
            }

            if (segP1 == null || !segP1.IsValid() || segP2 == null || !segP2.IsValid())
            {
                return NLLocation.GetInvalidLoc();
            }

            NLLocation x2d_pt1, x2d_pt2;
            if (!this.WorkingXSection.XSectionPlane.MapPointOntoXSection(segP1, out x2d_pt1))
            {
                return NLLocation.GetInvalidLoc();
            }

            if (!this.WorkingXSection.XSectionPlane.MapPointOntoXSection(segP2, out x2d_pt2))
            {
                return NLLocation.GetInvalidLoc();
            }

            double dXLocBrng;
            x2d_pt1.Inverse(x2d_pt2, out dXLocBrng);

            NLLocation x2d_pt3;
            if (!NLMath.LineXLine(x2d_pt1, dXLocBrng, xLoc, dXLocAngle, out x2d_pt3))
            {
                return NLLocation.GetInvalidLoc();
            }

            NLLocation locOut;
            if (!WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(x2d_pt3, out locOut))
            {
                return NLLocation.GetInvalidLoc();
            }

            return locOut;
        }

        /// <summary>
        /// Gets the adjacent offset location.
        /// </summary>
        /// <param name="adjacentSeg">The adjacent seg.</param>
        /// <param name="xHorizOffsetLoc">The x horiz offset loc.</param>
        /// <returns></returns>
        protected virtual NLLocation GetAdjacentOffsetLocation(IGCSegment adjacentSeg, NLLocation xHorizOffsetLoc)
        {
            if (adjacentSeg == null)
            { // shouldn't happen really
                return NLLocation.GetInvalidLoc();
            }

            NLLocation faceLoc = GetIntersectXSectionLocation(adjacentSeg.Point1.Location,
                                                              adjacentSeg.Point2.Location, xHorizOffsetLoc,
                                                              Math.PI * 0.5);
            return faceLoc;
        }
        #endregion

        #region Get Offset Methods
        /// <summary>
        /// The horizontal offset type,,,, fixed or random or gui.......
        /// </summary>
        public StakeHorizontalOffset HorizontalOffsetType => OffsetObj?.HorizontalOffsetType ?? StakeHorizontalOffset.Fixed;

        /// <summary>
        /// Returns the staked coordinates of the road staking feature.
        /// </summary>
        /// <param name="gpsLoc">The dv containing the gps xyz position stored</param>
        /// <returns></returns>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            return GetFeatureStakeoutLocation(gpsLoc, false);
        }

        /// <summary>
        /// Gets the stakeout loc projected onto the reference segment of the dual segment offset.
        /// </summary>
        /// <param name="gpsLoc">The GPS loc.</param>
        /// <returns></returns>
        public virtual NLLocation GetDualProjStakeoutLoc(NLLocation gpsLoc)
        {
            return GetDualSegmentFeatureStakeoutLocation(gpsLoc, false);
        }

        // Helper retrieval functions for the AddIn Support
        /// <summary>
        /// Determines whether [is random offset applied].
        /// </summary>
        /// <returns></returns>
        public bool IsRandomOffsetApplied()
        {
            return (OffsetObj != null && (OffsetObj.HorizontalOffsetType == StakeHorizontalOffset.Random));
        }

        /// <summary>
        /// Determines whether [is dual segment offset applied].
        /// </summary>
        /// <returns></returns>
        public bool IsDualSegmentOffsetApplied()
        {
            if (OffsetObj != null && (OffsetObj.OffsetType == RoadStakeOffsetType.Dual))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Determines whether the guideline offset (fixed from TOP) is valid in contrast with the current stake location, or if instead the stake mark is fixed
        /// and the guide line becomes TOS derrived from the stake mark elevation
        /// </summary>
        /// <param name="measuredLoc"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public virtual bool IsGuideLineOffsetValid(NLLocation measuredLoc, out NLSmartString errMsg)
        {
            errMsg = null;

            var stakeMarkingType = (StakeoutSettingArgs.StakeMarkingTypes)StakeoutSettingArgs.StakePlacement.IntValue;
            if (stakeMarkingType == StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt)
            {
                return true;
            }

            double dGuideLineOffset = StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.DoubleValue;
            double dOffset = MISSING_VALUE;
            double dGuideLineElv = MISSING_VALUE;
            double dCutFill = MISSING_VALUE;
            bool bCut = false;

            NLLocation stkloc = GetStakeoutLoc(measuredLoc);
            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, stkloc.z + dGuideLineOffset, this.TopOfStake,
                                                            ref dOffset, ref dGuideLineElv, ref bCut, ref dCutFill);
            if (!StakeReportCalculation.IsStakeMarkOffsetValid(dGuideLineElv, !(NLConstants.IsMissingValue(this.TopOfStake))))
            {
                errMsg = SCS900Strings.Err_GuideLineElvTallerThanStake;
                return false;
            }

            // have we applied a valid adjacent projection to the current production model
            // if so we need to check again the offset in the alternative dual segments based alignment
            // (none when its reference segment is not in this section)
            if (this.OffsetObj == null || this.OffsetObj.OffsetType != RoadStakeOffsetType.Dual
                || ((DualSegmentsBasedRoadFeatureOffsetObject)this.OffsetObj).ReferenceSegment == null)
            {
                return true;
            }

            stkloc = GetDualProjStakeoutLoc(measuredLoc);
            StakeReportCalculation.ComputeStakeMarkingValues(measuredLoc.z, stkloc.z + dGuideLineOffset, this.TopOfStake,
                                                            ref dOffset, ref dGuideLineElv, ref bCut, ref dCutFill);
            if (!StakeReportCalculation.IsStakeMarkOffsetValid(dGuideLineElv, !(NLConstants.IsMissingValue(this.TopOfStake))))
            {
                errMsg = SCS900Strings.Err_GuideLineElvTallerThanStake;
                return false;
            }

            return true;
        }
        #endregion
    }
}
