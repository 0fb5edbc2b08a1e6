/*
 * Abstract road stakeout feature model that holds a user-chosen start point and end point on a
 * cross section, plus a segment offset value and offset type. Changing the offset value, or
 * changing the offset type to a different value, calls the subclass's RefreshCustomSegment. The
 * mouse, list and previous/next selection methods only ever move the start or end point, and the
 * Segment selection type is ignored throughout. CreateRoadObjects carries the offset object, the
 * offset settings and both points onto a model built for a new cross section. The storyboard
 * report measures the feature point against the center line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Model class hold all the XSection based data, and can be selected and  stake out.
    /// Other SectionBased sub-classs should derived from this class
    /// </summary>
    public abstract class BaseCustomRoadStakeFeatureObjModel : BaseRoadStakeFeatureObjModel
    {
        /// <summary>
        /// Value used for report values that could not be computed.
        /// </summary>
        private const double UndefinedReportValue = NLConstants.NL_MISSING_DOUBLE;

        /// <summary>
        /// Start and end points are set through the property setters, which call virtual hooks.
        /// CopyClassParam writes these fields directly.
        /// </summary>
        private IGCPoint _customStartPoint;
        private IGCPoint _customEndPoint;
        /// <summary>
        /// Setting the offset value through its property always triggers RefreshCustomSegment, even
        /// when the value is unchanged. The offset type triggers it only on a real change.
        /// </summary>
        private double _dSegmentOffset;
        private ShapeOffsetType _segmentOffsetType;

        /// <summary>
        /// The cross section is passed straight to the base model. All custom fields start at their
        /// defaults: null points, 0 offset and the default ShapeOffsetType.
        /// </summary>
        public BaseCustomRoadStakeFeatureObjModel(IGCXSection xsection) : base(xsection)
        {
        }

        #region Abstract Method

        /// <summary>
        /// RefreshCustomSegment is called when the start or end point change.
        /// </summary>
        protected abstract void RefreshCustomSegment();

        protected abstract void RefreshFeaturePoint(IGCXSection xsection);
        #endregion

        #region Properties

        /// <summary>
        /// Custom start location for this type of road stakeout feature.
        /// </summary>
        public IGCPoint CustomStartPoint
        {
            get
            {
                return _customStartPoint;
            }
            set
            {
                // Goes through the virtual SetCustomStartPoint, so a subclass override sees every
                // assignment, including those from the selection methods below.
                this.SetCustomStartPoint(value);
            }
        }

        /// <summary>
        /// Custom end location for this type of road stakeout feature.
        /// </summary>
        public IGCPoint CustomEndPoint
        {
            get
            {
                return _customEndPoint;
            }
            set
            {
                this.SetCustomEndPoint(value);
            }
        }

        /// <summary>
        /// Segment offset value for this type of road stakeout feature.
        /// </summary>
        public double CustomSegmentOffset
        {
            get
            {
                return _dSegmentOffset;
            }
            private set
            {
                _dSegmentOffset = value;
                // Runs after the field is stored, so the subclass rebuilds its segment from the
                // new offset.
                this.RefreshCustomSegment();
            }
        }

        public override void SetSelectedSegmentOffset(double dOffset)
        {
            CustomSegmentOffset = dOffset;
        }
        
        /// <summary>
        /// Segment offset type for this type of road stakeout feature.
        /// </summary>
        public ShapeOffsetType CustomSegmentOffsetType
        {
            get
            {
                return _segmentOffsetType;
            }
            private set
            {
                // The equality check means that assigning the current type again does not rebuild
                // the segment.
                if (_segmentOffsetType != value)
                {
                    _segmentOffsetType = value;
                    this.RefreshCustomSegment();
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Copy derived class param. 
        /// This method is called after RoadStakeOffsetObject.CopyClassParam().
        /// The sub class need to call this method in its implementation.
        /// </summary>
        protected void CopyClassParam(ShapeOffsetType segOffType, double dSegOff, IGCPoint startPt, IGCPoint endPt)
        {
            // Assigns the fields directly, bypassing the property setters. No RefreshCustomSegment
            // call and no SetCustomStartPoint or SetCustomEndPoint override runs here.
            this._segmentOffsetType = segOffType;
            this._dSegmentOffset = dSegOff;
            this._customStartPoint = startPt;
            this._customEndPoint = endPt;
        }

        /// <summary>
        /// Set Selected Segment Offset By Type
        /// </summary>
        public override void SetSelectedSegmentOffsetType(ShapeOffsetType eType)
        {
            CustomSegmentOffsetType = eType;
        }

        /// <summary>
        /// Set selected custom start point. This method is called when user select stake out offset type.
        /// </summary>
        protected virtual void SetCustomStartPoint(IGCPoint customStartPoint)
        {
            // The base version only stores the point. Overrides can add work, and they also run
            // for assignments from the selection methods and UpdateSelectedObjects.
            this._customStartPoint = customStartPoint;
        }

        /// <summary>
        /// Set selected custom end point. This method is called when user select stake out offset type.
        /// </summary>
        protected virtual void SetCustomEndPoint(IGCPoint customEndPoint)
        {
            this._customEndPoint = customEndPoint;
        }
        #endregion

        #region Private and protected Methods

        protected override void UpdateSelectedObjects(IGCXSection newXSection)
        {
            //Update selected start/end points
            this.CustomStartPoint = newXSection.GetSimilarPoint(this.CustomStartPoint, this.WorkingXSection);
            this.CustomEndPoint = newXSection.GetSimilarPoint(this.CustomEndPoint, this.WorkingXSection);
        }

        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel Model)
        {
            //Create road segment based SO feature
            BaseCustomRoadStakeFeatureObjModel newBaseSOModel = Model as BaseCustomRoadStakeFeatureObjModel;
            // The target must be a model of this family, because CopyClassParam below is only
            // reachable on this type. Any other model fails the copy.
            if (newBaseSOModel == null)
            {
                return false;
            }
            #region New offset object with new offset type

            if (null != this.OffsetObj)
            {
                // The first switch builds a fresh offset object of the same kind, carrying the
                // horizontal offset type and fixed horizontal offset. An unknown kind returns
                // false before the new model is touched.
                RoadStakeOffsetType type = this.OffsetObj.OffsetType;


                //Set stake out offset for selected oject
                RoadStakeOffsetObject offSetObj = null;
                switch (type)
                {
                    case RoadStakeOffsetType.Simple:
                        offSetObj = new RoadStakeOffsetObject(
                            new HorizontalOffset(OffsetObj.HorizontalOffsetType,
                                OffsetObj.HorizontalOffset.FixedHorizontalOffset));
                        break;

                    case RoadStakeOffsetType.Slope:
                        offSetObj = new SlopeBasedRoadStakeOffsetObject(
                            new HorizontalOffset(OffsetObj.HorizontalOffsetType,
                                OffsetObj.HorizontalOffset.FixedHorizontalOffset));
                        break;

                    case RoadStakeOffsetType.Adjacent:
                        offSetObj = new AdjacentSegmentBasedRoadFeatureOffsetObject(
                            new HorizontalOffset(OffsetObj.HorizontalOffsetType,
                            OffsetObj.HorizontalOffset.FixedHorizontalOffset));
                        break;

                    default:
                        return false;
                }

            
                // The second switch copies the kind-specific state. Simple needs nothing more.
                // Slope copies the slope and the stake offset point. Adjacent copies the stake
                // offset point and the previous adjacent segment, passing null as the first
                // argument.
                switch (type)
                {
                    case RoadStakeOffsetType.Simple:
                        break;

                    case RoadStakeOffsetType.Slope:
                        ((SlopeBasedRoadStakeOffsetObject) offSetObj).Slope =
                            ((SlopeBasedRoadStakeOffsetObject) OffsetObj).Slope;
                        offSetObj.SetStakeOffsetPoint(OffsetObj.StakeOffsetPoint);
                        break;

                    case RoadStakeOffsetType.Adjacent:
                        offSetObj.SetStakeOffsetPoint(OffsetObj.StakeOffsetPoint);
                        ((AdjacentSegmentBasedRoadFeatureOffsetObject) offSetObj).SetAdjacentSegment(null,
                            ((AdjacentSegmentBasedRoadFeatureOffsetObject) OffsetObj).AdjPreviousSegment);
                        break;
                }

                // The offset is applied before the points are mapped. If a point mapping below
                // fails, the new model keeps this offset even though false is returned.
                newBaseSOModel.ApplyOffset(offSetObj);

            }
           
            #endregion
            //Set selected start/end points
            IGCPoint startPt = newXSection.GetSimilarPoint(this.CustomStartPoint, this.WorkingXSection);
            // Either point failing to map to the new section fails the whole copy, and the offset
            // settings are then not copied.
            if (null == startPt)
            {
                return false;
            }
            IGCPoint endPt = newXSection.GetSimilarPoint(this.CustomEndPoint, this.WorkingXSection);
            if (null == endPt)
            {
                return false;
            }
            // The offset type and value are copied unchanged, while the points are the versions
            // mapped onto the new section.
            newBaseSOModel.CopyClassParam(this.CustomSegmentOffsetType, this.CustomSegmentOffset, startPt, endPt);

            newBaseSOModel.CopyAttributeMap(this);
            return true;
        }

        protected override ReportGroupItem GetStoryBoardReport(IGCPoint startPoint, NLSmartString startPtDisplayName,
            uint displayOp)
        {
            ReportGroupItem reportItem =
                new ReportGroupItem(displayOp, SCS900Strings.Lbl_FeatureMeasurement);

            // For any other display option, the group is returned with only its label and no
            // measured items.
            if (displayOp != (uint)StakeReportType.StakeFeatureSBReport)
            {
                return reportItem;
            }

            // The caller's start point and display name are replaced, so this report always
            // measures from the feature point.
            startPoint = this.FeaturePoint;
            startPtDisplayName = NLSmartString.FromFixedText(this.FeaturePoint.Name);

            IGCXSection workingSection = this.WorkingXSection;
            NLLocation centerLineLoc = workingSection.GetCenterLineLocation();
            NLLocation stakeLoc = startPoint.Location;

            double dSOLocVertOffset = UndefinedReportValue;
            double dInverseOut1, dInverseOut2, dInverseOut3, dHeightDiff;

            //Get SO location relative to the center line
            double dSOLocHoriOffset = stakeLoc.Inverse(centerLineLoc, out dInverseOut1, out dInverseOut2,
                out dInverseOut3, out dHeightDiff);

            //The vertical offset is only known if both the point and the center line are 3D.
            if (stakeLoc.Is3d() && centerLineLoc.Is3d())
                dSOLocVertOffset = dHeightDiff;

            NLLocation xCenterLineLoc;
            // The center line and the stake location are both projected onto the cross section
            // plane, so the slope is measured within the section.
            workingSection.XSectionPlane.MapPointOntoXSection(centerLineLoc, out xCenterLineLoc);

            //Stake location projecting to xsection.
            NLLocation poleLoc;
            workingSection.XSectionPlane.MapPointOntoXSection(stakeLoc, out poleLoc);

            // The last argument is true when the projected stake point has a negative x. For
            // example, x = -3.2 passes true and x = 1.5 passes false.
            double dSOLocSlope = NLMath.SlopeBetweenXSectionLoc(poleLoc, xCenterLineLoc, poleLoc.x < 0d);

            NLSmartString displayCLName = SCS900Strings.Item_CenterLine;

            ReportGroupItem cLReportItem = new ReportGroupItem(0,
                SCS900Strings.Value_PtToPtFormat(startPtDisplayName, displayCLName));
            // If either location is not 3D, the vertical offset stays NL_MISSING_DOUBLE. It is
            // still passed to the formatter like a normal value.
            cLReportItem.AddItem(SCS900Strings.Column_HorizOffset,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizOffset).ToString(dSOLocHoriOffset));
            cLReportItem.AddItem(SCS900Strings.Lbl_VOffset,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VertOffsetVOffset).ToString(dSOLocVertOffset));
            // The grade formatter type is chosen from the slope value itself before that value is
            // formatted.
            cLReportItem.AddItem(SCS900Strings.Slope_Prompt,
                Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dSOLocSlope)).ToString(dSOLocSlope));
            reportItem.AddItem(cLReportItem);

            return reportItem;
        }

        /// <summary>
        /// Handles picking by mouse. Any type other than Point_Start or Segment is treated as the
        /// end point.
        /// </summary>
        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
            //no segment to be selected
            if (type == SelectionRoadObjType.Segment)
                return;

            // Finds the point nearest the location within the search radius. The false argument
            // matches the other point lookups in this class.
            IGCPoint ipt = GetClosestPoint(loc, dSearchRadius, false);

            //not find, return
            if (ipt == null)
                return;

            switch (type)
            {
                case SelectionRoadObjType.Point_Start:
                    CustomStartPoint = ipt;
                    break;

                default:
                    CustomEndPoint = ipt;
                    break;
            }
        }
        
        public override void SetSelectedPointFromList(IGCPoint point, SelectionRoadObjType type)
        {
            //no segment to be selected
            if (type == SelectionRoadObjType.Segment)
                return;

            // A null point from the list is ignored, so the existing selection is kept rather than
            // cleared.
            if (point == null)
                return;

            switch (type)
            {
                case SelectionRoadObjType.Point_Start:
                    CustomStartPoint = point;
                    break;

                default:
                    CustomEndPoint = point;
                    break;
            }
        }

        public override List<IGCPoint> GetSelectablePointList(SelectionRoadObjType type, ref IGCPoint selectedPt, bool bUseBasePolyline)
        {
            // The base class supplies the candidate points. This override only replaces which
            // point is reported as selected.
            List<IGCPoint> lst = base.GetSelectablePointList(type, ref selectedPt, bUseBasePolyline);

            // there is no list, return the empty list
            if (lst.Count == 0)
                return lst;

            switch (type)
            {
                case SelectionRoadObjType.Point_Start:
                    // Reports the current start or end point as selected, even when it is null.
                    selectedPt = CustomStartPoint;
                    break;

                default:
                    selectedPt = CustomEndPoint;
                    break;
            }
            return lst;
        }

        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
            switch (type)
            {
                case SelectionRoadObjType.Segment:
                    //no segment to be selected
                    break;

                case SelectionRoadObjType.Point_Start:
                    // The previous point is assigned without a null check, so whatever
                    // GetPreviousPoint returns, including null, becomes the selection.
                    this.CustomStartPoint = this.GetPreviousPoint(this.CustomStartPoint, false);
                    break;

                default:
                    this.CustomEndPoint = this.GetPreviousPoint(this.CustomEndPoint, false);
                    break;
            }
        }

        public override void SelectNextObject(SelectionRoadObjType type)
        {
            switch (type)
            {
                case SelectionRoadObjType.Segment:
                    //no segment to be selected
                    break;

                case SelectionRoadObjType.Point_Start:
                    // This mirrors SelectPreviousObject and steps the start or end point forward
                    // with GetNextPoint.
                    this.CustomStartPoint = this.GetNextPoint(this.CustomStartPoint, false);
                    break;

                default:
                    this.CustomEndPoint = this.GetNextPoint(this.CustomEndPoint, false);
                    break;
            }
        }

        /// <summary>
        /// Segment is never a valid selection here. A point type is valid only when that point has
        /// been set.
        /// </summary>
        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            switch (type)
            {
                case SelectionRoadObjType.Segment:
                    return false;

                case SelectionRoadObjType.Point_Start:
                    return this.CustomStartPoint != null;

                default:
                    return this.CustomEndPoint != null;
            }
        }

        #endregion

        #region Override BaseSOModel methods

        /// <summary>
        /// Overrides parent class implementation- Checks if SO model exists
        /// </summary>
        public override bool WasOffsetCreated(IStakeoutRoadFeatureModel newModel)
        {
            // The result is the same as the base check. This override adds no condition of its
            // own.
            if (base.WasOffsetCreated(newModel) == true)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
