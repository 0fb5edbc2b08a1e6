using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;
using IXSectionSlope = Brimeto.SCS900.Framework.Data.IXSectionSlope;


namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Road Catch Point Data Model
    /// </summary>
    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel
    {
        /// <summary>
        /// Construct the Road Catch Point model
        /// </summary>
        /// <param name="xsection">The xsection used</param>
        public RoadStakeCatchPointObjModel(IGCXSection xsection)
            : base(xsection)
        {
        }

        #region Road Tie/Catch Data Logic

        protected IXSectionSlope m_WorkingSlope;
        protected List<IXSectionSlope> m_UserDefinedSlopes;

        /// <summary>
        /// A property that holds the working slope.
        /// This can change as new slope is selected to be working.
        /// </summary>
        public IXSectionSlope WorkingSlope
        {
            get
            {
                return m_WorkingSlope;
            }
        } //end WorkingSlope Property

        /// <summary>
        /// A method to clear working slope
        /// </summary>
        public void ClearWorkingSlope()
        {
            this.m_WorkingSlope = null;
        }

        /// <summary>
        /// A method to check if custom tie is the working slope
        /// </summary>
        /// <returns>True if custom tie is the working slope</returns>
        public virtual bool CustomTieIsWorkingSlope()
        {
            return false;
        } //end CustomTieIsWorkingSlope method

        /// <summary>
        /// A method clear the custom tie slope
        /// </summary>
        public virtual void ClearCustomTieSlope()
        {
        } //end ClearCustomTieSlope method

        /// <summary>
        /// A method that returns the avaialble slopes for selection
        /// </summary>
        public virtual IEnumerable<IXSectionSlope> GetSlopes()
        {
            SlopeType[] slopeTypeArray =
            {
                SlopeType.DESIGN_AND_TIE,
                SlopeType.USER_DEFINED_TIE,
                SlopeType.USER_DEFINED_SURVEY
            };

            // While user defined tie slopes exist they replace the design/tie slopes completely,
            // so list indexes and stepping follow that list instead.
            if (m_UserDefinedSlopes != null)
            {
                //User defined slopes
                foreach (IXSectionSlope slope in m_UserDefinedSlopes)
                    yield return slope;
            }
            else
            {
                //Design/tie slopes
                if (WorkingXSection != null)
                {
                    // Slopes come out in the order of this array, so list indexes and
                    // previous/next stepping depend on it.
                    foreach (SlopeType slopeType in slopeTypeArray)
                    {
                        IEnumerable<IXSectionSlope> workingSlopes = WorkingXSection.GetSlopes((uint)slopeType);
                        foreach (IXSectionSlope slope in workingSlopes)
                        {
                            yield return slope;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Slope used determines the working slope to determine in/out.
        /// returns the distance of from MapPointConverted to the working slope.
        /// A negative value in returned if the MapPointConverted is outside the slope.
        /// </summary>
        /// <param name="gpsLoc">The gps location of the data collector</param>
        public double SlopeUsed(NLLocation gpsLoc)
        {
            // Sentinel returned when there is no working slope, no cross-section, the point cannot
            // be mapped onto the section plane, or the slope does not cross the ground; callers
            // must test for it rather than treat it as a distance.
            double dReturnValue = -9.99e+27;

            if (m_WorkingSlope != null && WorkingXSection != null)
            {
                SlopeType nType = SlopeType.None;
                NLLocation mapPoint;

                /// Add pole height properties
                double dPoleHeightOffset = 0.0;

                /// Map Gps Location onto the XSection plane.
                bool bValidPoint = WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out mapPoint);
                if (!bValidPoint)
                    return dReturnValue;

                // A stake method of None leaves the offset at zero; dual-nail and any other
                // non-single method use the dual offset setting.
                if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                {
                    if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle)
                        dPoleHeightOffset = StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue;
                    else
                        dPoleHeightOffset = StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                }

                // With a nail offset the mapped point is raised by the offset before intersecting,
                // so the reported distance is measured from the nail height rather than the GPS
                // height.
                if (dPoleHeightOffset != 0)
                {
                    // add the pole height to the gps height change working slope in functions return value in the end
                    NLLocation pt2 = new NLLocation(mapPoint.x, mapPoint.y + dPoleHeightOffset);
                    if (m_WorkingSlope.SlopeXGround(pt2, out NLLocation intPt) == true)
                    {
                        m_WorkingSlope.IntersectingSlope(intPt, out dReturnValue, out nType, out _);
                        // The magnitude from IntersectingSlope is kept and only the sign is
                        // forced: negative when the point lies outside the slope, positive
                        // otherwise.
                        dReturnValue = nType == SlopeType.OUT ? -Math.Abs(dReturnValue) : Math.Abs(dReturnValue);
                    }
                }
                else if (m_WorkingSlope.SlopeXGround(mapPoint, out NLLocation intersectPt) == true)
                {
                    m_WorkingSlope.IntersectingSlope(intersectPt, out dReturnValue, out nType, out _);
                    dReturnValue = nType == SlopeType.OUT ? -Math.Abs(dReturnValue) : Math.Abs(dReturnValue);
                }
            }
            return dReturnValue;
        } //end SlopeUsed method

        /// <summary>
        /// SelectObjectOnNewMousePosition is an interface function to select an object on map.
        /// </summary>
        /// <param name="loc">The location used to select object</param>
        /// <param name="type">The type of the object to select</param>
        /// <param name="dSearchRadius">The selecting radius</param>
        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
            if (WorkingXSection != null)
            {
                IXSectionSlope selectedSlope = null;

                /// First find the the nearest road object.
                double dSelectedDistance = Double.MaxValue;

                /// Next object projected distance.
                double dDistanceNext = Double.MaxValue;

                foreach (IXSectionSlope xSectionSlope in GetSlopes())
                {
                    dDistanceNext = GetDistanceToSlope(xSectionSlope, loc);

                    /// Check if the slope is near enough and is closer than last line.
                    if (dDistanceNext <= dSearchRadius && dDistanceNext < dSelectedDistance)
                    {
                        dSelectedDistance = dDistanceNext;
                        selectedSlope = xSectionSlope;
                    }
                }

                if (selectedSlope != null)
                {
                    m_WorkingSlope = selectedSlope;
                }
                else
                {
                    m_WorkingSlope = null;
                }
            }
        } //end SelectObjectOnNewMousePosition method

        /// <summary>
        /// SelectObjectFromList is an interface function to select an object from a list.
        /// </summary>
        /// <param name="nSelectedIndex">The index of the selected object</param>
        public virtual void SelectObjectFromList(int nSelectedIndex)
        {
            // Loop through the available/Potential nodes.
            int index = 0;

            // An index past the end or negative leaves the working slope unchanged.
            foreach (IXSectionSlope slope in GetSlopes())
            {
                if (nSelectedIndex == index)
                {
                    m_WorkingSlope = slope;
                    break;
                }
                index++;
            }
        } //end SelectObjectFromList method

        /// <summary>
        /// This method selects the previous object
        /// </summary>
        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
            // With no working slope, "previous" starts at the first slope while "next" starts at
            // the last, so one step from empty lands on an end of the list.
            if (m_WorkingSlope == null)
            {
                /// Select the first slope.
                m_WorkingSlope = GetSlopes().FirstOrDefault();
            }
            else
            {
                /// Get the first slope
                if (GetSlopes().FirstOrDefault() != m_WorkingSlope)
                {
                    IXSectionSlope prevSlope = null;

                    foreach (IXSectionSlope slope in GetSlopes())
                    {
                        // The prevSlope check skips the first element; the first slope is handled
                        // by the wrap-around branch.
                        if (prevSlope != null && m_WorkingSlope == slope)
                        {
                            m_WorkingSlope = prevSlope;
                            return;
                        }

                        prevSlope = slope;
                    }

                    /// The working slope is no longer available
                    m_WorkingSlope = null;
                }
                else
                {
                    //Wrap around, select the last one
                    m_WorkingSlope = GetSlopes().LastOrDefault();
                }
            }
        } //end SelectPreviousObject method

        /// <summary>
        /// This method selects the next object base on type.
        /// </summary>
        public override void SelectNextObject(SelectionRoadObjType type)
        {
            if (m_WorkingSlope == null)
            {
                m_WorkingSlope = GetSlopes().LastOrDefault();
            }
            else
            {
                // Stepping past the last slope wraps to the first, as previous wraps from the
                // first to the last.
                if (GetSlopes().LastOrDefault() != m_WorkingSlope)
                {
                    Boolean bFoundNext = false;
                    foreach (IXSectionSlope slope in GetSlopes())
                    {
                        if (bFoundNext)
                        {
                            m_WorkingSlope = slope;
                            return;
                        }

                        if (m_WorkingSlope == slope)
                        {
                            bFoundNext = true;
                        }
                    }

                    /// The working slope is no longer available
                    m_WorkingSlope = null;
                }
                else
                {
                    /// Last one is wrapped around to first
                    m_WorkingSlope = GetSlopes().FirstOrDefault();
                }
            }
        } //end SelectNextObject method

        public override bool IsObjectValid()
        {
            return (WorkingSlope != null);
        }

        public override bool IsObjectValid(SelectionRoadObjType type)
        {
            return (WorkingSlope != null);
        }

        /// <summary>
        /// This method creates the tie/catch slope based on xsection and slope type.
        /// </summary>
        /// <param name="newXSection">The xsection used to create tie/catch slope</param>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel Model)
        {
            // Model must be a RoadStakeCatchPointObjModel because the working slope is written
            // straight into its field below.
            if (Model == null || Model as RoadStakeCatchPointObjModel == null)
            {
                return false;
            }

            if (newXSection == null)
            {
                return false;
            }

            BaseStakeoutModel baseModel = (BaseStakeoutModel)Model;
            baseModel.CopyAttributeMap(this);

            // With outer segments treated as ties, the slope is matched by name among the left and
            // right outer grades; otherwise a similar slope is asked of the new cross-section.
            if (StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
            {
                bool bNewObject = false;

                int iOuterGradeIndex = 0;
                foreach (IGCPolyline grade in newXSection.GetBasePolylines(2))
                {
                    // Left slope
                    IXSectionSlope slope = CreateXSectionNode(grade, newXSection, SlopeDirectionType.Left, iOuterGradeIndex);

                    // This branch dereferences m_WorkingSlope, so it relies on a working slope
                    // being set before a model is made for a new cross-section.
                    if (slope != null)
                    {
                        /// Find the same named slope.
                        if (m_WorkingSlope.Name.Equals(slope.Name))
                        {
                            ((RoadStakeCatchPointObjModel)Model).m_WorkingSlope = slope;
                            bNewObject = true;
                            // A left match ends the search; a right match returns at once, so left
                            // is preferred when both sides share the name.
                            break;
                        }
                    }

                    // Right slope
                    slope = CreateXSectionNode(grade, newXSection, SlopeDirectionType.Right, iOuterGradeIndex);
                    if (slope != null)
                    {
                        /// Find the same named slope.
                        if (m_WorkingSlope.Name.Equals(slope.Name))
                        {
                            ((RoadStakeCatchPointObjModel)Model).m_WorkingSlope = slope;
                            return (true);
                        }
                    }
                    iOuterGradeIndex++;
                }

                if (bNewObject == true)
                    return (true);

                return (false);
            }

            // A null result means no counterpart slope in the new section, and CreateRoadModel
            // then returns null.
            IXSectionSlope outerSlope = newXSection.GetSimilarSlope(m_WorkingSlope, WorkingXSection);
            if (outerSlope != null)
            {
                ((RoadStakeCatchPointObjModel)Model).m_WorkingSlope = outerSlope;
                return true;
            }

            return false;
        } //end CreateRoadObjects method

        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            IStakeoutRoadModel newRoadModel = new RoadStakeCatchPointObjModel(newXSection);

            // No model is returned unless the working slope was carried over, so a new model
            // always starts with a working slope.
            if (CreateRoadObjects(newXSection, ref newRoadModel) == false)
                return null;

            return newRoadModel;
        } //end CreateRoadModel method

        protected override void UpdateSelectedObjects(IGCXSection newXSection)
        {
        } //end UpdateSelectedObjects method

        /// <summary>
        /// Create user defined tie slopes. They are the previous available slopes before
        /// offseting, expanding/shrinking and creating custom tie. Once close the optional
        /// dialog it removes all user defined tie slopes.
        /// </summary>
        /// <param name="bCreate">Where user defined tie slopes to be created</param>
        public void CreateUserDefinedTieSlopes(bool bCreate)
        {
            if (WorkingXSection == null)
                return;

            if (bCreate == true)
            {
                // The list is reused and emptied rather than appended to, so calling with true
                // twice does not duplicate slopes.
                if (m_UserDefinedSlopes == null)
                    m_UserDefinedSlopes = new List<IXSectionSlope>();
                else
                    m_UserDefinedSlopes.Clear();

                int iOuterGradeIndex = 0;
                // Left then right for each outer grade, which fixes the order of the user defined
                // list used for selection.
                foreach (IGCPolyline grade in WorkingXSection.GetBasePolylines(2))
                {
                    IXSectionSlope slope = CreateXSectionNode(grade, WorkingXSection, SlopeDirectionType.Left, iOuterGradeIndex);
                    if (slope != null)
                        m_UserDefinedSlopes.Add(slope);

                    slope = CreateXSectionNode(grade, WorkingXSection, SlopeDirectionType.Right, iOuterGradeIndex);
                    if (slope != null)
                        m_UserDefinedSlopes.Add(slope);
                    iOuterGradeIndex++;
                }
            }
            else
            {
                if (m_UserDefinedSlopes != null)
                    m_UserDefinedSlopes.Clear();

                // Setting the list to null, not just empty, makes GetSlopes go back to the
                // design/tie slopes.
                m_UserDefinedSlopes = null;
            }
        }

        #endregion

        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            // When the outer segment is staked as the tie, only the cross-section polylines are
            // drawn and the base plan objects are replaced, not added to.
            if (StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
            {
                List<IMapObject> listMapObject = new List<IMapObject>();
                if (WorkingXSection != null)
                    foreach (IGCPolyline poly in WorkingXSection.GetPolylines(uint.MaxValue))
                        for (int i = 2; i < poly.PointCount - 1; i++)
                        {
                            NLLocation loc1 = poly.GetPoint(i - 1).Location;
                            NLLocation loc2 = poly.GetPoint(i).Location;
                            MapLine drawLine = CreateMapLineObject(loc1, loc2, Color.DarkMagenta, true, UI.GetMapPenWidth(UIMapPenWidth.normal));
                            if (drawLine != null)
                                listMapObject.Add(drawLine);
                            // The start point is placed only once, on the first segment drawn.
                            // Each later segment adds only its end point, so shared vertices are
                            // not marked twice.
                            if (i == 2)
                            { 
                                //the start point of the tie
                                MapPoint startPt = CreatePlanMapPointObject(loc1, Color.DarkMagenta, false, UI);
                                if (startPt != null)
                                    listMapObject.Add(startPt);
                            }
                            //the end point of the tie
                            MapPoint endPt = CreatePlanMapPointObject(loc2, Color.DarkMagenta, false, UI);
                            if (endPt != null)
                                listMapObject.Add(endPt);
                        }                    
                return listMapObject;
            }            
            else
                return base.CreateMapObjects(gpsLoc, UI, bSelection);
        }

        protected virtual List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, bool bShowCatch)
        {
            List<IMapObject> listMapObject = CreateMapObjects(gpsLoc, UI, bSelection);
            if (bShowCatch)
            {
                SlopeType s;
                NLLocation gpsIIOutLoc = GetStakeoutLoc(gpsLoc, out s);
                NLLocation iiLoc = gpsIIOutLoc;              
                if (iiLoc.IsValid())
                {
                    MapPoint mapGPSIIC = CreatePlanMapPointObject(iiLoc, Color.LightGreen, true, UI);
                    listMapObject.Add(mapGPSIIC);
                    // A vertical slope gets no hinge-to-catch line. The line colour tells fixed
                    // slopes (red) from others (blue).
                    if (s != SlopeType.OUT)
                    {
                        NLLocation hingeLoc;
                        if (WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(WorkingSlope.HingePoint.xHingeLoc, out hingeLoc) && hingeLoc.IsValid())
                        {
                            MapLine line = CreateMapLineObject(hingeLoc, iiLoc,
                                s == SlopeType.CutSlope ? Color.Red : Color.Blue, true, UI.GetMapPenWidth(UIMapPenWidth.normal));
                            listMapObject.Add(line);
                        } 
                    }
                }
            }
            else if ((WorkingXSection != null)&&(WorkingSlope!=null))
            {
                NLLocation iiLocOfDes;
                if (WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(WorkingSlope.HingePoint.xHingeLoc, out iiLocOfDes) && iiLocOfDes.IsValid())
                {
                    MapPoint mapLinePt = CreatePlanMapPointObject(iiLocOfDes, Color.LightGreen, true, UI);
                    listMapObject.Add(mapLinePt);
                }
            }
            return listMapObject;
        }

        protected virtual List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, NLLocation locTangent)
        {
            List<IMapObject> listMapObject = CreateMapObjects(gpsLoc, UI, bSelection);
            if (WorkingXSection != null)
            {
                if (locTangent.IsValid())
                {
                    MapPoint pt = CreatePlanMapPointObject(locTangent, Color.LightGreen, true, UI);
                    listMapObject.Add(pt);
                }
            }
            return listMapObject;
        }

        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            List<IMapObject> xsecMapObject = new List<IMapObject>();
            if (bSelection)
            {
                foreach (IXSectionSlope slope in GetSlopes())
                {
                    // Every slope except the working one is drawn as unselected. The working slope
                    // is matched by hinge location, not by reference, and is drawn last as
                    // selected so it sits on top.
                    if (m_WorkingSlope != null)
                    {
                        if (slope.HingePoint.xHingeLoc.IsEqual(m_WorkingSlope.HingePoint.xHingeLoc))
                            continue;
                        AddSlopeXSectionMapObject(slope, UI, false, ref xsecMapObject);
                    }
                    else
                    {
                        AddSlopeXSectionMapObject(slope, UI, false, ref xsecMapObject);
                    }
                }
            }
            if (m_WorkingSlope != null)
                AddSlopeXSectionMapObject(m_WorkingSlope, UI, true, ref xsecMapObject);

            // The catch point is drawn in the section only outside selection mode.
            if (!bSelection)
                AddXSecCatchPointObj(gpsLoc, UI, xsecMapObject);

            return xsecMapObject;
        }

        protected virtual void AddXSecCatchPointObj(NLLocation gpsLoc, IGCUIFactory UI, List<IMapObject> mapList)
        {
            NLLocation gpsIIOutLoc = GetStakeoutLoc(gpsLoc);
            // Both the stakeout location and the GPS position need 3D values to be mapped into the
            // section plane.
            if (gpsIIOutLoc.Is3d() && gpsLoc.Is3d())
            {
                NLLocation gpsIIOutPlan;
                WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out gpsIIOutPlan);
                // The catch is drawn only when the position projects onto the outward side of the
                // hinge for the slope's direction: at or below the hinge x for left, at or above
                // it for right.
                if ((m_WorkingSlope.IsLeftDirection() && gpsIIOutPlan.x <= WorkingSlope.HingePoint.xHingeLoc.x) ||
                    (m_WorkingSlope.IsRightDirection() && gpsIIOutPlan.x >= WorkingSlope.HingePoint.xHingeLoc.x))
                {
                    NLLocation nailLocOfXSec;
                    MapLine catchLine = null;
                    WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsIIOutLoc, out nailLocOfXSec);
                    if (Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod != Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                    {
                        // Single and dual nail methods keep separate offset settings. Any
                        // non-horizontal method other than single-offset uses the dual value.
                        double vOffset = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                            ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                            : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                        // A zero offset leaves no visible extension, so the nail line is skipped.
                        if (vOffset != 0)
                        { 
                            // Draw a line extends for the offset to nail mode
                            NLLocation nailOut = new NLLocation(nailLocOfXSec.x, nailLocOfXSec.y + vOffset);
                            MapLine offsetToNailLine = CreateMapLineObject(nailLocOfXSec, nailOut, Color.Gray, true, UI.GetMapPenWidth(UIMapPenWidth.thick));
                            mapList.Add(offsetToNailLine);
                        }
                    }

                    MapPoint endPt= CreateXSectionMapPointObject(nailLocOfXSec, Color.LightGreen, true, UI);
                    mapList.Add(endPt);
                    catchLine = CreateMapLineObject(nailLocOfXSec, gpsIIOutPlan, Color.LightGreen, true, UI.GetMapPenWidth(UIMapPenWidth.thick));
                    mapList.Add(catchLine);
                }
            }
        }

        public void GenerateStakePtAttributes(IStakeoutMultiStakeCatchpointModel model)
        {
            // Report-only models record no staked point attributes.
            if (model != null && !ReportOnlyModel)
            {
                JOB_STATIONOFFSET stationOffset = new JOB_STATIONOFFSET();

                // The measured catch location is passed twice: once as the measured point and once
                // through the stakeout mapping, which gives the design point paired with it.
                GenerateStakePtAttributes(model.MeasuredCatchPointLocation, GetStakeoutLoc(model.MeasuredCatchPointLocation));

                if(model is BatterRailStakeCatchPointModel)
                { 
                    // The offset is the plan distance from the working station point to the design
                    // rail location. It is negative for left slopes and positive for right or
                    // unknown slopes.
                    double dDistance = WorkingStation.Point.Inverse(((BatterRailStakeCatchPointModel)model).DesignRailLocation);
                    stationOffset.dStation = WorkingStation.Station;
                    stationOffset.dOffset = (WorkingSlope != null && WorkingSlope.SlopeDirection == Framework.Data.SlopeDirectionType.Left) ? -dDistance : dDistance;
                    SetStakedPtAttribute(PointAttributes.DesignStationOffset, stationOffset);
                }
            }
        }

      #region Protected Methods (5)

      /// <summary>
      /// Generates the stake point attributes.
      /// </summary>
      /// <param name="stkPoint">
      /// The stake point.
      /// </param>
      
      protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
      {
         base.GenerateStakePtAttributes(stkPoint);

         object                  hingepoint_att = stkPoint[PointAttributes.HingePoint]; 

         if (hingepoint_att != null) 
         {
            JOB_STAKEOUT_HINGEPT hingepoint = (JOB_STAKEOUT_HINGEPT)stkPoint[PointAttributes.HingePoint]; 

            SetStakedPtAttribute(PointAttributes.HingePoint, hingepoint); 

            NLLocation           hinge_loc = new NLLocation(hingepoint.dHingePtE, hingepoint.dHingePtN, hingepoint.dHingePtElv); 
            bool                 left_face = hingepoint.bLeft; 
            double               hslope = hingepoint.dSlope; 
               
            IGCXSection          working_xs = WorkingXSection; 

            // Without a working cross section the hinge is copied to the staked point but no
            // working slope is built.
            if (working_xs != null)
            {
               NLLocation                    hinge_projection; 

               working_xs.XSectionPlane.MapPointOntoXSection(hinge_loc, out hinge_projection); 

               HingePoint                    hingept = new HingePoint(hinge_projection); 
               SingleNodeXSectionSlope       slope_below;
               SingleNodeXSectionSlope       slope_above;
               NLSmartString                 emptystr = NLSmartString.Empty;
               SlopeDirectionType            slopeface = left_face ? SlopeDirectionType.Left : SlopeDirectionType.Right;



               // The standard slope below the hinge takes the absolute stored gradient, and the
               // back slope above takes its negative, so the sign of the stored slope is ignored
               // here.
               slope_below = new SingleNodeXSectionSlope(emptystr, hingept, Math.Abs(hslope), SlopeType.CutSlope, slopeface); 

               slope_above = new SingleNodeXSectionSlope(emptystr, hingept, -1.0 * Math.Abs(hslope), SlopeType.FillSlope, slopeface); 

               // This rebuilds the working slope from the stored hinge point; it is replaced only
               // when a working cross section exists.
               m_WorkingSlope = new CutFillXSectionSlope(slope_above, slope_below, emptystr, hingept, slopeface); 
            }
         }
      }



      protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLocation)
      {
         base.GenerateStakePtAttributes(measuredLoc, stakeLocation);

         double                  loc_invert; 
         double                  plan_projection;

         NLLocation              super_loc = measuredLoc;
         double                  super_ht = 0;

         // Offset-of-centre-line staking always uses a zero height; otherwise the single or dual
         // nail offset is chosen to match the stake method.
         if (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod != WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
            super_ht = WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ? WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue; 
            

         // A zero offset leaves the measured location and the design point unchanged; any other
         // value raises both by the nail offset, e.g. a ground z of 102.40 with an offset of 0.50
         // gives 102.90.
         if (super_ht != 0)
         {
            super_loc = new NLLocation(measuredLoc.x, measuredLoc.y, measuredLoc.z + super_ht); 

            JOB_DESIGN_POINT        designpt = (JOB_DESIGN_POINT)GetStakedPtAttribute(PointAttributes.DesignPoint);

            // The design point attribute is read, changed and written back so the stored design
            // elevation matches the raised location that the tolerance and cut/fill checks below
            // use.
            designpt.dDesignElv = super_loc.z;
            SetStakedPtAttribute(PointAttributes.DesignPoint, designpt);
         }



         bool                    in_tolerance = IsStakeoutPointInTolerance(super_loc, stakeLocation, out loc_invert, out plan_projection); 

         JOB_CUTFILL             cutfill = new JOB_CUTFILL();
         JOB_CUTFILL_TOLERANCE   tolevels = new JOB_CUTFILL_TOLERANCE();
            
         cutfill.dHorzDeviation = loc_invert;
         // Cut/fill is taken between the raised location and the measured ground, so it reflects
         // only the nail offset in z.
         cutfill.dCutFill = Notelib.NLMath.ComputeCutFill(super_loc.z, measuredLoc.z); 
            
         tolevels.dHighTolerance = WorkflowArgs.StakeoutSettingArgs.HorizontalTolerance.DoubleValue;
         // Only the high tolerance applies to the horizontal deviation; this very large negative
         // low bound keeps the low side from ever failing.
         tolevels.dLowTolerance = -9.99e+27;   
         tolevels.eTolerance = in_tolerance ? jobReportTolerance.STAKEOUT_IN : jobReportTolerance.STAKEOUT_OUT;

         SetStakedPtAttribute(PointAttributes.CutFill, cutfill); 
         SetStakedPtAttribute(PointAttributes.CutFillTolerances, tolevels); 


         double                  dev_station = WorkingStation.Point.Inverse(stakeLocation);
         // On a left-facing slope the offset is negated, so left offsets are negative and right
         // offsets positive.
         double                  off_set = WorkingSlope != null && WorkingSlope.SlopeDirection == SlopeDirectionType.Left ? -dev_station : dev_station;

         JOB_STATIONOFFSET       stationoffset = new JOB_STATIONOFFSET();

         stationoffset.dStation = WorkingStation.Station;
         stationoffset.dOffset = off_set;
         SetStakedPtAttribute(PointAttributes.DesignStationOffset, stationoffset); 


            
         // The hinge point attribute is rewritten only when a cross section and a slope exist and
         // the raised point maps onto the section and meets the slope; otherwise the hinge
         // attribute is left as it was.
         if (WorkingXSection != null && WorkingSlope != null)
         {
            NLLocation              check_loc; 

            if (WorkingXSection.XSectionPlane.MapPointOntoXSection(super_loc, out check_loc))
            {
               double                  dd; 
               SlopeType               st; 
               NLLocation              slope_check;

               if (WorkingSlope.IntersectingSlope(check_loc, out dd, out st, out slope_check))
               {
                  NLLocation              true_eleveation;
                     
                  WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(slope_check, out true_eleveation);


                  // The slope sign is the reverse of the one used when the hinge is read back: a
                  // standard slope is stored negative and a back slope positive.
                  double                  stake_slope = st == SlopeType.CutSlope ? -1.0 * Math.Abs(dd) : Math.Abs(dd); 
                  JOB_STAKEOUT_HINGEPT    hingepoint = new JOB_STAKEOUT_HINGEPT();

                  hingepoint.bLeft = WorkingSlope.SlopeDirection == SlopeDirectionType.Left;
                  // For a left face the azimuth is turned by pi so it points away from the centre
                  // line toward that side.
                  hingepoint.dAzimuth = hingepoint.bLeft ? NLMath.Mod2PI(WorkingXSection.PlanAzimuth + Math.PI) : WorkingXSection.PlanAzimuth;
                  hingepoint.dSlope = stake_slope; 
                  hingepoint.dHingePtE = true_eleveation.x;
                  hingepoint.dHingePtN = true_eleveation.y;
                  hingepoint.dHingePtElv = true_eleveation.z;

                  SetStakedPtAttribute(PointAttributes.HingePoint, hingepoint); 
               }
            }
         }
      }



      protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc,
                                                            IGCXSection xsection,
                                                            Brimeto.SCS900.UI.IGCUIFactory UI)
      {
         // No cross-section map objects are created for catch points; callers always get an empty
         // list.
         List<IMapObject>           objs = new List<IMapObject>();

         return objs;
      }



      protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
      {
         List<ReportGroupItem>      items = new List<ReportGroupItem>();
         ReportGroupItem            item;


         // Items are added in this order and appear in the report in the same order; a null result
         // is skipped, so the list may be shorter or empty.
         if ((item = GetReportGroupItem(8u, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem(32768u, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem(512u, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem(1024u, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem(8192u, measuredLoc)) != null)
            items.Add(item); 


         if ((item = GetReportGroupItem(16384u, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem(524288u, measuredLoc))
                     != null)
            items.Add(item); 

         return items;
      }



      protected override void GenerateReportDiagram(Report report, NLLocation measuredLoc)
      {
         // A report-only model gets no diagram.
         if (ReportOnlyModel)
            return;

         // A diagram is drawn only for vertical staking with a nonzero nail offset of the stake
         // method (single or dual).
         if (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None
             && (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                 ? WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail : WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail).DoubleValue != 0)
         {
            // A placement value of 1 selects the plain offset diagram; any other value selects the
            // hinged one.
            if (WorkflowArgs.StakeoutSettingArgs.StakePlacement.IntValue == 1)
               report.AddDiagram(DrawReportDiaWithOffset); 
            else
               report.AddDiagram(DrawReportDiaWithOffsetHinged);
         }
      }



      /// <summary>
      /// Converts a world coordinate to a map coordinate that can be used in constructing road 
      /// stakeout map object.
      /// </summary>
      /// <param name="gpsLoc">
      /// A gps location in world coordinate.
      /// </param>
      /// <param name="type">
      /// The type of stake to be laid out, the stake can be a slope stake, an offset stake, or a hinge point.
      /// </param>
      /// <returns>
      /// The road stakeout map locaiton equivelant of the world coordinate location.
      /// </returns>
      
      protected virtual NLLocation GetStakeoutLoc(NLLocation gpsLoc, out SlopeType type)
      {
         type = SlopeType.None;

         // Needs a working slope and a 3D location; otherwise type stays None and an invalid
         // location is returned.
         if (m_WorkingSlope != null && gpsLoc != null && gpsLoc.Is3d())
         {
            NLLocation                    loc = new NLLocation(double.NaN, double.NaN);

            // The out location starts as NaN so an unmapped point never yields usable coordinates.
            if (WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out loc))
            {
               double                        off = 0;

               if (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalDual)
                  off = WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue; 
               else if (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle)
                  off = WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue; 

               // With a zero offset, or for offset-of-centre-line staking, the slope is
               // intersected at the measured point itself.
               if (off != 0)
               {
                  // The nail offset is added along the cross-section's vertical axis, so the slope
                  // is intersected at the nail height rather than at the measured ground point.
                  NLLocation          ptoff = new NLLocation(loc.x, loc.y + off); 
                  NLLocation          newLoc;

                  if (m_WorkingSlope.SlopeXGround(ptoff, out newLoc))
                  {
                     double              dis;
                     NLLocation          check_pt;

                     // Called only to fill the out type for the caller; the distance and check
                     // point it returns are not used.
                     m_WorkingSlope.IntersectingSlope(newLoc, out dis, out type, out check_pt);

                     NLLocation          stake_pt, stake_loc;

                     // Intersects a horizontal line through the measured point with a vertical
                     // line through the slope crossing, so the stake keeps the slope's horizontal
                     // position at the measured height.
                     NLMath.LineXLine(loc, 0, newLoc, Math.PI / 2, out stake_pt);
                     WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(stake_pt, out stake_loc);
                     return stake_loc;
                  }
               }
               else
               {
                  NLLocation          idx, rlocation;
                  double              odist;

                  if (m_WorkingSlope.SlopeXGround(loc, out idx))
                  {
                     // compute the intersection location between the slope and the feature
                     m_WorkingSlope.IntersectingSlope(idx, out odist, out type, out rlocation);

                     NLLocation          result;

                     WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(idx, out result);
                     return result;
                  }
               }


            }

         }



         // Also reached when the slope does not meet the ground at the offset point.
         return NLLocation.GetInvalidLoc();
      }

      #endregion

        /// <summary>
        /// Gets the stake out location in the current map coordinate system
        /// </summary>
        /// <param name="gpsLoc">The location on the GPS coordinate systems</param>
        /// <returns>The location in the current map coordinate system</returns>
        public override NLLocation GetStakeoutLoc(NLLocation gpsLoc)
        {
            // if the file doesn't have 3d coordinates then dont know elevation
            if (m_WorkingSlope != null && gpsLoc != null && gpsLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out var onLoc))
            {
                // ThruTie stakes on the slope itself, so the gap is 0; the single and dual methods
                // each use their own vertical offset to the nail. A zero offset is handled the
                // same way as ThruTie below.
                var dGapSize = StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                        ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                        : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue
                    : 0; // this is kThruTie

                if (dGapSize != 0)
                {
                    // With a vertical offset to the nail, the slope is intersected at the raised
                    // or lowered position, and the vertical through the measured point is then
                    // crossed with the line at angle PI/2 through that intersection.
                    NLLocation catchTemp = new NLLocation(onLoc.x, onLoc.y + dGapSize);
                    if (!m_WorkingSlope.SlopeXGround(catchTemp, out var newFreeLocTemp))
                    {
                        // When the offset position does not reach the ground, the method returns
                        // an invalid location rather than falling back to the plain slope
                        // intersection.
                        return NLLocation.GetInvalidLoc();
                    }

                    // The result keeps the measured cross-section x and takes its y from the slope
                    // hit, so the nail stays vertically over or under the user.
                    NLMath.LineXLine(onLoc, 0, newFreeLocTemp, Math.PI / 2, out var catchLocTemp);
                    WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(catchLocTemp, out var mapLocTemp);
                    return mapLocTemp;
                }

                // Get the projected point on the slope
                if (m_WorkingSlope.SlopeXGround(onLoc, out var newFreeLoc))
                {
                    WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(newFreeLoc, out var mapLoc);
                    return mapLoc;
                }
            }

            return NLLocation.GetInvalidLoc();

        }

        /// <summary>
        /// Returns the slope point vertically in line with the user, or an invalid location when
        /// the slope, 3D position or cross-section projection is missing.
        /// </summary>
        public NLLocation GetCutFillLoc(NLLocation gpsLoc)
        {
            // Report-only models use the hinge stored with the staked point, not the working slope
            // and cross-section.
            if (ReportOnlyModel)
                return GetReportOnlyCutFillLoc(gpsLoc);

            // if the file doesn't have 3d coordinates then dont know elevation
            if (m_WorkingSlope != null && gpsLoc != null && gpsLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out var onLoc))
            {
                var dGapSize = StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                        ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                        : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue
                    : 0; // this is kThruTie

                if (dGapSize != 0)
                {
                    var catchLoc = new NLLocation(onLoc.x, onLoc.y + dGapSize);
                    // Unlike the stakeout location, the cut/fill location intersects the slope
                    // along the vertical (PI/2) from the offset point and maps that hit straight
                    // back to the map.
                    if (m_WorkingSlope.SlopeXGround(catchLoc, Math.PI / 2, out var newFreeLocTemp))
                    {
                        WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(newFreeLocTemp, out var mapLocTemp);
                        return mapLocTemp;
                    }
                    return NLLocation.GetInvalidLoc();
                }

                // Get the projected point on the slope
                if (m_WorkingSlope.SlopeXGround(onLoc, Math.PI / 2, out var newFreeLoc))
                {
                    WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(newFreeLoc, out var mapLoc);
                    return mapLoc;
                }
            }

            return NLLocation.GetInvalidLoc();
        }

        /// <summary>
        /// Gets the cut/fill location from the hinge point stored with the staked point
        /// </summary>
        /// <param name="gpsLoc">The location on the GPS coordinate systems</param>
        private NLLocation GetReportOnlyCutFillLoc(NLLocation gpsLoc)
        {
            // This cast throws if the staked point has no hinge point attribute, so report-only
            // models need one stored with the point.
            var hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
            var hingeLoc = new NLLocation(hingePt.dHingePtE, hingePt.dHingePtN, hingePt.dHingePtElv);
            var hingePlane = new CPBasedXSectionPlane(hingeLoc, hingePt.dAzimuth, hingePt.bLeft);
            hingePlane.MapPointOntoXSection(gpsLoc, out var xsLoc);

            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
            {
                var dGapSize = StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                    ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                    : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                if (dGapSize != 0)
                {
                    // The offset is added to the cross-section y (elevation), so the slope is
                    // intersected at the nail height rather than at the measured height.
                    xsLoc = new NLLocation(xsLoc.x, xsLoc.y + dGapSize);
                }
            }

            double dSlopeAngle;
            // A negative slope is measured from the magnitude and mirrored toward the left side; a
            // positive slope points below the horizontal, as -angle on the right or angle - PI on
            // the left, wrapped to 0..2PI. Example: a slope of 0.5 on the right gives an angle of
            // about 0.4636 for a negative value and about 5.8195 for a positive one.
            if (hingePt.dSlope < 0)
            {
                dSlopeAngle = NLMath.RobustAtan2(Math.Abs(hingePt.dSlope), 1.0);
                dSlopeAngle = hingePt.bLeft ? NLMath.Mod2PI(Math.PI - dSlopeAngle) : dSlopeAngle;
            }
            else
            {
                dSlopeAngle = NLMath.RobustAtan2(hingePt.dSlope, 1.0);
                dSlopeAngle = hingePt.bLeft ? NLMath.Mod2PI(dSlopeAngle - Math.PI) : NLMath.Mod2PI(-dSlopeAngle);
            }

            // The slope line runs through (0, hinge elevation) in cross-section coordinates, and
            // the result keeps the GPS plan position with the elevation where the vertical through
            // the shifted point meets that line.
            NLMath.LineXLine(new NLLocation(0.0, hingeLoc.z), dSlopeAngle, xsLoc, Math.PI / 2, out var slopeLoc);
            return new NLLocation(gpsLoc.x, gpsLoc.y, slopeLoc.y);
        }

        /// <summary>
        /// Gets a map obj list for the plan
        /// </summary>
        /// <param name="gpsLoc">The user staked loc</param>
        /// <param name="UI">The gcui factory, to create the necessary IMapObjs</param>
        /// <param name="bSelection">True if the obj list should draw as selected, false otherwise</param>
        /// <param name="bShowCatch">True if it should show the neast tie</param>
        /// <returns></returns>
        public IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, bool bShowCatch)
        {
            var tempList = CreateMapObjectsForSelectedStation(gpsLoc, UI, bSelection, bShowCatch);

            // XSMin is needed as the origin of the vertical plane used to compute the tangent
            // hinge point; without it no guide lines are added.
            if (bShowCatch && m_WorkingSlope != null && gpsLoc != null && WorkingXSection != null && WorkingXSection.XSMin != null &&
                gpsLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out var xsLoc))
            {
                // The guide lines link the hinge to its tangent point, and the user to that same
                // tangent point.
                var worldPlane = new PlanarPlane(Math.PI / 2, WorkingXSection.XSMin.xMinLoc);
                var tanHingeLoc = m_WorkingSlope.ComputeHingePoint(worldPlane);
                var hingeLine = new List<NLPointF> { m_WorkingSlope.HingePoint.xHingeLoc.ToNLPointF(), tanHingeLoc.ToNLPointF() };
                var catchLine = new List<NLPointF> { xsLoc.ToNLPointF(), tanHingeLoc.ToNLPointF() };

                tempList = tempList.Concat(new[]
                {
                    UI.GetPolyLine(hingeLine, MapColorType.kGrayLine, false),
                    UI.GetPolyLine(catchLine, MapColorType.kGrayLine, false)
                });
            }

            return tempList;
        }

        /// <summary>
        /// Gets a map obj list for the tangent profile
        /// </summary>
        /// <param name="gpsLoc">The user staked loc</param>
        /// <param name="UI">The gcui factory, to create the necessary IMapObjs</param>
        /// <param name="bSelection">True if the obj list should draw as selected, false otherwise</param>
        /// <param name="locTangent">The current stake out point at the location in the tangent plan</param>
        /// <returns></returns>
        public IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, NLLocation locTangent)
        {
            var tempList = CreateMapObjectsForSelectedStation(gpsLoc, UI, bSelection, locTangent);

            if (m_WorkingSlope != null && gpsLoc != null && WorkingXSection != null &&
                gpsLoc.Is3d() && locTangent != null)
            {
                // The guide line is drawn at the slope's cross-section distance for the tangent
                // location, stepped out along both the normal direction and its reverse from the
                // plane origin.
                var XSABSLoc = m_WorkingSlope.GetXSABS(locTangent);
                var tempLoc1 = NLMath.GetLocation(WorkingXSection.XSectionPlane.Origin,
                    WorkingXSection.XSectionPlane.NormalDirection, XSABSLoc);
                var tempLoc2 = NLMath.GetLocation(WorkingXSection.XSectionPlane.Origin,
                    NLMath.Mod2PI(WorkingXSection.XSectionPlane.NormalDirection - Math.PI), XSABSLoc);

                var hingeLine = new List<NLPointF> { tempLoc1.ToNLPointF(), tempLoc2.ToNLPointF() };

                tempList = tempList.Concat(new[]
                {
                    UI.GetPolyLine(hingeLine, MapColorType.kGrayLine, false),
                    UI.GetPolyLine(new List<NLPointF> { locTangent.ToNLPointF() }, MapColorType.kGrayLine, true)
                });
            }

            return tempList;
        }

        /// <summary>
        /// Gets if the location is on the same side of the hinge
        ///  ie location x &lt;= hinge x if the slope goes left
        ///  ie location x &gt;= hinge x if the slope goes right
        /// </summary>
        /// <param name="mapLoc">The location in the map coordinate system</param>
        public bool IsSameSideAsHingePoint(NLLocation mapLoc)
        {
            // Without a 3D location or a projection onto the cross-section, this always returns
            // false.
            if (m_WorkingSlope != null && mapLoc != null && mapLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(mapLoc, out var xsLoc))
            {
                // A position exactly level with the hinge x counts as the same side for both
                // directions.
                if (m_WorkingSlope.IsLeftDirection() && xsLoc.x <= WorkingSlope.HingePoint.xHingeLoc.x)
                {
                    return true;
                }
                if (!m_WorkingSlope.IsLeftDirection() && xsLoc.x >= WorkingSlope.HingePoint.xHingeLoc.x)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets if the location is close to the hinge
        /// </summary>
        /// <param name="mapLoc">The location in the map coordinate system</param>
        /// <param name="dTol">The tolerance to consider it close</param>
        public bool IsLocationCloseToHinge(NLLocation mapLoc, double dTol)
        {
            if (m_WorkingSlope != null && mapLoc != null && mapLoc.Is3d() && WorkingXSection.XSectionPlane.MapPointOntoXSection(mapLoc, out var xsLoc))
            {
                // The distance is measured in cross-section coordinates, so the tolerance is in
                // offset and elevation units, and the comparison is strict.
                if (xsLoc.Inverse(m_WorkingSlope.HingePoint.xHingeLoc) < dTol)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets if the slope is a single tie slope, hence the hinge point is 0, 0
        /// </summary>
        public bool IsSingleTieSlope()
        {
            // Only the exact type matches; derived slope types are not treated as single tie.
            if (m_WorkingSlope != null && m_WorkingSlope.GetType() == typeof(SingleNodeXSectionSlope))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the tied hinge location in the Model coordinate
        /// if input slope is null or Workingxsection is null, return NLLocation.GetInvalidLoc()
        /// </summary>
        public virtual NLLocation HingeLocation
        {
            get
            {
                if (m_WorkingSlope != null && WorkingXSection != null)
                {
                    if (WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(m_WorkingSlope.HingePoint.xHingeLoc,
                        out var m_locHinge))
                    {
                        return m_locHinge;
                    }
                }
                return NLLocation.GetInvalidLoc();
            }
        }

        /// <summary>
        /// Get the azimuth from the tie node to the node
        /// </summary>
        /// <returns></returns>
        public virtual double HingeAzimuth
        {
            get
            {
                // Throws if there is no working slope. Left-going slopes point opposite the
                // station azimuth.
                return m_WorkingSlope.IsLeftDirection()
                    ? NLMath.Mod2PI(this.WorkingStationAzimuth + Math.PI)
                    : this.WorkingStationAzimuth;
            }
        }

        /// <summary>
        /// GEt the slope text
        /// </summary>
        /// <param name="cutValue"></param>
        /// <param name="fillValue"></param>
        public void GetSlopeText(out NLSmartString cutValue, out NLSmartString fillValue)
        {
            // Either output stays null when there is no slope or its value is missing.
            cutValue = null;
            fillValue = null;

            if (m_WorkingSlope != null)
            {
                var dCut = GetCutSlope(m_WorkingSlope, out var isMultiTieSegment);
                if (isMultiTieSegment)
                {
                    cutValue = SCS900Strings.Lbl_MutipleTieSegments;
                }
                else if (!NLConstants.IsMissingValue(dCut))
                {
                    var gradeFormatter = Formatters.Instance.GetDoubleFormatter(
                    DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dCut));

                    cutValue = gradeFormatter.ToString(dCut);
                }

                var dFill = GetFillSlope(m_WorkingSlope, out isMultiTieSegment);
                if (isMultiTieSegment)
                {
                    fillValue = SCS900Strings.Lbl_MutipleTieSegments;

                }
                else if (!NLConstants.IsMissingValue(dFill))
                {
                    var gradeFormatter = Formatters.Instance.GetDoubleFormatter(
                        DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dFill));

                    // Fill grades are shown with the sign flipped. The formatter is chosen from
                    // the unflipped value.
                    fillValue = gradeFormatter.ToString(dFill * -1.0);
                }
            }
        }


        #region private
        /// <returns>Offset from node.</returns>
        double GetDistanceToSlope(IXSectionSlope point, NLLocation node)
        {
            if (point == null)
                return double.MaxValue;

            if (point.IsLeftDirection())
            {
                if (node.x > point.HingePoint.xHingeLoc.x)
                    return double.MaxValue; // It is not on the slope.
            }
            if (point.IsRightDirection())
            {
                if (node.x <= point.HingePoint.xHingeLoc.x)
                    return double.MaxValue; // It is not on the slope.
            }
            if (point.GetType() == typeof(ConditionalXSectionSlope))
                return GetDistanceToSlope(((ConditionalXSectionSlope)point).GetSlopes().LastOrDefault(), node);
            else if (point.GetType() == typeof(CutFillXSectionSlope))
            {
                double d = GetDistanceToSlope(((CutFillXSectionSlope)point).CutSlope, node);
                double result = GetDistanceToSlope(((CutFillXSectionSlope)point).FillSlope, node);
                if (d < result)
                    result = d;
                return result;
            }
            else if (point.GetType() == typeof(SingleNodeXSectionSlope))
            {
                double azimuth = ((SingleNodeXSectionSlope)point).GetSlopeAzimuth();
                NLMath.LineXLine(point.HingePoint.xHingeLoc, azimuth, node, azimuth + Math.PI / 2, out NLLocation target);
                return node.Inverse(target);
            }
            else if(point.GetType() == typeof(MultiNodeXSectionSlope))
            {
                NLLocation PreviousNode = null;
                double ClosestDistance = Double.MaxValue;

                foreach (NLLocation nextNode in ((MultiNodeXSectionSlope)point).GetSlopeNodeLocations())
                {
                    if (PreviousNode != null)
                    {
                        double currentDistance = NLMath.DistanceFromLineToPoint2D(PreviousNode, nextNode, node);
                        if (currentDistance < ClosestDistance)
                            ClosestDistance = currentDistance;
                    }
                    PreviousNode = nextNode;
                }
                return ClosestDistance;
            }
            else return double.MaxValue;

        }

        double GetCutSlope(IXSectionSlope point, out bool found)
        {
            found = false;
            if (point == null)
                return -9.99e+27;

            if (point.GetType() == typeof(SingleNodeXSectionSlope))
            {
                if (point.SlopeType == SlopeType.CutSlope || ((SingleNodeXSectionSlope)point).IsCut())
                    return ((SingleNodeXSectionSlope)point).Slope;
            }
            else if (point.GetType() == typeof(MultiNodeXSectionSlope))
            {
                found = true;
                if (point.SlopeType == SlopeType.CutSlope || ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).IsCut())
                    return ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).Slope;
            }
            else if (point.GetType() == typeof(ConditionalXSectionSlope))
            {
                return GetCutSlope(((ConditionalXSectionSlope)point).GetSlopes().LastOrDefault(), out found);
            }
            else if (point.GetType() == typeof(CutFillXSectionSlope))
            {
                return GetCutSlope(((CutFillXSectionSlope)point).CutSlope, out found);
            }
            return -9.99e+27;
        }

        double GetFillSlope(IXSectionSlope point, out bool found)
        {
            found = false;
            if (point == null)
                return -9.99e+27;

            if (point.GetType() == typeof(SingleNodeXSectionSlope))
            {
                if (point.SlopeType == SlopeType.FillSlope || ((SingleNodeXSectionSlope)point).IsFill())
                    return ((SingleNodeXSectionSlope)point).Slope;
            }
            else if (point.GetType() == typeof(MultiNodeXSectionSlope))
            {
                found = true;
                if (point.SlopeType == SlopeType.FillSlope || ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).IsFill())
                    return ((SingleNodeXSectionSlope)(MultiNodeXSectionSlope)point).Slope;
            }
            else if(point.GetType() == typeof(ConditionalXSectionSlope))
            {
                return GetFillSlope(((ConditionalXSectionSlope)point).GetSlopes().LastOrDefault(), out found);
            }
            else if (point.GetType() == typeof(CutFillXSectionSlope))
            {
                return GetFillSlope(((CutFillXSectionSlope)point).FillSlope, out found);
            }
            return -9.99e+27;
        }

        IXSectionSlope CreateXSectionNode(IGCPolyline refSlope, IGCXSection xSec, SlopeDirectionType direction, int stripeIndex)
        {
            NLSmartString name;
            const int MINPOINTCOUNT = 3;
            if (refSlope.PointCount < MINPOINTCOUNT)
                return null;

            NLLocation ptStartOnXSection;
            NLLocation ptEndOnXSection;
            if (direction == SlopeDirectionType.Left)
            {
                bool ok = xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(0).Location, out ptStartOnXSection);
                if(!ok)
                    return null;

                ok = xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(1).Location, out ptEndOnXSection);
                if (!ok)
                    return null;
            }
            else
            {
                bool ok = xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(refSlope.PointCount - 1).Location, out ptStartOnXSection);
                if(!ok || !xSec.XSectionPlane.MapPointOntoXSection(refSlope.GetPoint(refSlope.PointCount - 2).Location, out ptEndOnXSection))
                    return null;
            }

            double slope = NLMath.SlopeBetweenXSectionLoc(ptStartOnXSection, ptEndOnXSection, direction == SlopeDirectionType.Left);
            NLSmartString cutFill = (slope > 0) ? SCS900Strings.Lbl_Cut : SCS900Strings.Lbl_Fill;
            NLSmartString rightLeft = (direction == SlopeDirectionType.Left) ? SCS900Strings.Left : SCS900Strings.Right;
            name = SCS900Strings.Lbl_RoadwayTieFormat((NLSmartString)NLSmartString.From(stripeIndex), NLSmartString.FromFixedText("", rightLeft, cutFill));

            return new SingleNodeXSectionSlope(name,
                new HingePoint(ptEndOnXSection),
                slope, (slope > 0) ? SlopeType.CutSlope : SlopeType.FillSlope, direction);
        }

        #endregion

        /// <summary>
        /// Builds one report row per segment: start to hinge first, then on to each base
        /// cross-section point between the hinge and the centerline. Returns an empty titled group
        /// when startPoint is null.
        /// </summary>
        protected override ReportGroupItem GetStoryBoardReport(IGCPoint startPoint, NLSmartString startPtDisplayName, uint displayOp)
        {
            ReportGroupItem storyBoardReport;
            NLSmartString namePromptDisplyString;
            // Display option 0x4000 selects the feature storyboard. Any other value gives the
            // cross-section storyboard, which changes both the title and how the distances are
            // chained below.
            if (displayOp == 0x4000)
            {
                namePromptDisplyString = SCS900Strings.Lbl_FeatureStoryboard;
            }
            else
            {
                namePromptDisplyString = SCS900Strings.Lbl_CrossSectionStoryboard;
            }
            storyBoardReport = new ReportGroupItem(displayOp, namePromptDisplyString);
            if (startPoint != null)
            {
                double horzOffset = 0.0;
                double vertOffset = 0.0;
                double slopeDistance = 0.0;
                double segmentDistance = 0.0;
                double slope = 0.0;
                LocationPoint hingeCLPoint = null;
                NLSmartString basePtName;
                // A start point with an empty name is labelled with the missing-string marker
                // instead of the caller's display name.
                if (startPoint != null && startPoint.Name.Length > 0)
                {
                    basePtName = startPtDisplayName;
                }
                else
                {
                    basePtName = NLConstants.NL_MISSING_SMARTSTRING;
                }
                NLSmartString hingeCLDisplayName;
                NLLocation basePtInXSection;
                NLLocation startLocInXSection;
                var formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                hingeCLPoint = new LocationPoint(HingeLocation);
                var hinged = SCS900Strings.Lbl_Hinge;
                hingeCLPoint.Name = hinged.ToString();
                // If the measured point cannot be projected onto the cross-section plane, the
                // report is returned with its title only.
                if (WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out startLocInXSection) == false)
                {
                    return storyBoardReport;
                }
                // No start-to-hinge row is written when the hinge lies on the station point in
                // plan, because that segment would duplicate the centerline.
                if (hingeCLPoint.Location.IsEqual2d(WorkingStation.Point) == false)
                {
                    hingeCLDisplayName = hinged;
                    // The -9.99e+27 sentinel stays in vertOffset unless both ends are 3D. A 2D
                    // point then shows that sentinel instead of a vertical difference. horzOffset
                    // is overwritten on the next line.
                    horzOffset = -9.99e+27;
                    vertOffset = -9.99e+27;
                    horzOffset = startPoint.Location.Inverse(hingeCLPoint.Location, out double dh, out double dv, out double av, out double gr);
                    if (startPoint.Location.Is3d() == true)
                    {
                        if (hingeCLPoint.Location.Is3d() == true)
                        {
                            vertOffset = gr;
                        }
                    }
                    slope = WorkingXSection.GetSegmentSlope(startPoint.Location, hingeCLPoint.Location, 0, out segmentDistance);
                    startPoint.Location.SlopeDistance(hingeCLPoint.Location, out slopeDistance);
                    var segmentReport = new ReportGroupItem((uint)0, (NLSmartString)SCS900Strings.Value_PtToPtFormat(basePtName, hingeCLDisplayName));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                    segmentReport.AddItem(SCS900Strings.Column_HorizOffset, formatter.ToString(horzOffset));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance4Digit);
                    segmentReport.AddItem(SCS900Strings.Lbl_VOffset, formatter.ToString(vertOffset));
                    // The grade formatter is picked from the slope value itself, so the precision
                    // of the slope can differ from row to row.
                    formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                    segmentReport.AddItem(SCS900Strings.Slope_Prompt, formatter.ToString(slope));
                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                    segmentReport.AddItem(SCS900Strings.Lbl_SlopeDistance, formatter.ToString(slopeDistance));
                    storyBoardReport.AddItem(segmentReport);
                }
                var hingeLoc = WorkingSlope.HingePoint.xHingeLoc;
                // In the cross-section view the chain starts at the hinge, even when the hinge row
                // was left out because the hinge coincides with the station.
                if (displayOp != 0x4000)
                {
                    startPoint = hingeCLPoint;
                    basePtName = hinged;
                }
                // A measured point left of the centerline (x < 0) walks the base points in stored
                // order toward x = 0. Otherwise the polylines and their points are walked in
                // reverse, so the walk still heads from the catch side toward the centerline.
                if (startLocInXSection.x < 0.0)
                {
                    foreach (var polyline in WorkingXSection.GetBasePolylines(uint.MaxValue))
                    {
                        for (int  i = 0; i < polyline.PointCount; i++)
                        {
                            var basePt = polyline.GetPoint(i);
                            // The start point is remapped on every pass because in the
                            // cross-section view it moves to the last reported point after each
                            // segment.
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out basePtInXSection);
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(basePt.Location, out NLLocation baseLocInXSection);
                            // Base points are kept only between the hinge and the centerline.
                            // Points that are the start point itself, or that project onto its
                            // cross-section position, are skipped so that no zero-length segment
                            // is reported.
                            if (basePt != startPoint && baseLocInXSection.IsEqual(basePtInXSection) == false
                                && baseLocInXSection.x >= hingeLoc.x)
                            {
                                // Points at the hinge offset are skipped because the hinge segment
                                // was already reported above, or deliberately left out.
                                if (NLMath.IsSameDistance(baseLocInXSection.x, hingeLoc.x) == false)
                                {
                                    // Passing the centerline ends the scan, but break leaves only
                                    // this polyline's point loop. The outer foreach still goes on
                                    // to the next polyline.
                                    if (baseLocInXSection.x > 0.0001)
                                    {
                                        break;
                                    }

                                    // A base point at zero offset is the centerline and is
                                    // labelled as such instead of by its own name.
                                    if (NLMath.IsZeroDistance(baseLocInXSection.x))
                                    {
                                        hingeCLDisplayName = SCS900Strings.Item_CenterLine;
                                    }
                                    else
                                    {
                                        hingeCLDisplayName = basePt.Name.Length > 0 ?
                                                NLSmartString.FromFixedText(basePt.Name) : NLConstants.NL_MISSING_SMARTSTRING;
                                    }

                                    // Same sentinel rule as for the hinge segment: vertOffset is
                                    // filled only when both locations are 3D.
                                    horzOffset = -9.99e+27;
                                    vertOffset = -9.99e+27;
                                    horzOffset = startPoint.Location.Inverse(basePt.Location, out double dh,
                                    out double dv, out double av, out double gr);
                                    if (startPoint.Location.Is3d() == true)
                                    {
                                        if (basePt.Location.Is3d() == true)
                                        {
                                            vertOffset = gr;
                                        }
                                    }
                                    slope = WorkingXSection.GetSegmentSlope(startPoint.Location, basePt.Location, 0, out segmentDistance);
                                    startPoint.Location.SlopeDistance(basePt.Location, out slopeDistance);
                                    var segmentReport = new ReportGroupItem((uint)0, (NLSmartString)SCS900Strings.Value_PtToPtFormat(basePtName, hingeCLDisplayName));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Column_HorizOffset, formatter.ToString(horzOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance4Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_VOffset, formatter.ToString(vertOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                                    segmentReport.AddItem(SCS900Strings.Slope_Prompt, formatter.ToString(slope));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_SlopeDistance, formatter.ToString(slopeDistance));
                                    storyBoardReport.AddItem(segmentReport);
                                    // In the feature view (0x4000), every segment is measured from
                                    // the original start point, so the base is not advanced. For
                                    // example, with points at x = -6 and -3, the rows are start→-6
                                    // and start→-3, not start→-6 and -6→-3.
                                    if (displayOp == 0x4000)
                                    {
                                        continue;
                                    }
                                    // In the cross-section view the segments are chained: the next
                                    // segment starts at this point and takes its display name.
                                    startPoint = basePt;
                                    basePtName = hingeCLDisplayName;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var polyline in WorkingXSection.GetBasePolylines(uint.MaxValue).Reverse())
                    {
                        for (int i = polyline.PointCount - 1; i >= 0; i--)
                        {
                            var basePt = polyline.GetPoint(i);
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(basePt.Location, out NLLocation baseLocInXSection);
                            WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out basePtInXSection);
                            if (basePt != startPoint && baseLocInXSection.IsEqual(basePtInXSection) == false
                                && baseLocInXSection.x <= hingeLoc.x)
                            {
                                if (NLMath.IsSameDistance(baseLocInXSection.x, hingeLoc.x) == false)
                                {
                                    // The mirror of the left-side stop: a point below -0.0001 lies
                                    // past the centerline. Only the inner loop is left here as
                                    // well.
                                    if (baseLocInXSection.x < -0.0001)
                                    {
                                        break;
                                    }

                                    if (NLMath.IsZeroDistance(baseLocInXSection.x))
                                    {
                                            hingeCLDisplayName = SCS900Strings.Item_CenterLine;
                                    }
                                    else
                                    {
                                        hingeCLDisplayName = basePt.Name.Length > 0 ?
                                                NLSmartString.FromFixedText(basePt.Name) : NLConstants.NL_MISSING_SMARTSTRING;
                                    }

                                    // Same sentinel rule: the vertical offset is set only from two
                                    // 3D locations.
                                    horzOffset = -9.99e+27;
                                    vertOffset = -9.99e+27;
                                    horzOffset = startPoint.Location.Inverse(basePt.Location, out double dh, out double dv, out double av, out double gr);
                                    if (startPoint.Location.Is3d() == true)
                                    {
                                        if (basePt.Location.Is3d() == true)
                                        {
                                            vertOffset = gr;
                                        }
                                    }
                                    slope = WorkingXSection.GetSegmentSlope(startPoint.Location, basePt.Location, 0, out segmentDistance);
                                    startPoint.Location.SlopeDistance(basePt.Location, out slopeDistance);
                                    var segmentReport = new ReportGroupItem((uint)0, (NLSmartString)SCS900Strings.Value_PtToPtFormat(basePtName, hingeCLDisplayName));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Column_HorizOffset, formatter.ToString(horzOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance4Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_VOffset, formatter.ToString(vertOffset));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                                    segmentReport.AddItem(SCS900Strings.Slope_Prompt, formatter.ToString(slope));
                                    formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance2Digit);
                                    segmentReport.AddItem(SCS900Strings.Lbl_SlopeDistance, formatter.ToString(slopeDistance));
                                    storyBoardReport.AddItem(segmentReport);
                                    if (displayOp == 0x4000)
                                    {
                                        continue;
                                    }
                                    startPoint = basePt;
                                    basePtName = hingeCLDisplayName;
                                }
                            }
                        }
                    }
                }
            }
            return storyBoardReport;
        }

        #region FormatReportGroupItem
        public ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation measuredLoc)
        {
            switch (nDisplayOp)
            {
                case (uint)StakeoutABPointPositionTaskData.DisplayDataOption_StakedPtName:
                    {
                        NLSmartString pointNameStr = (GetStakedPtAttribute(PointAttributes.Name) != null) ?
                            NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Name).ToString()) : null;
                        NLSmartString pointDescStr = (GetStakedPtAttribute(PointAttributes.Description) != null) ?
                            NLSmartString.FromFixedText(GetStakedPtAttribute(PointAttributes.Description).ToString()) : null;
                        return CreateStakedPointNameGroupItem(pointNameStr, pointDescStr);
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope:
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope:
                    {
                        // Without a working cross-section there is nothing to report, and the
                        // switch falls through to the null return.
                        if (WorkingXSection == null)
                            break;
                        double dVOffsetToNail = 0.0;

                        // A cut-height stake has no vertical offset to the nail. CF_WH uses the
                        // single offset and any other method uses the dual offset.
                        if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            dVOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ?
                                StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                        LocationPoint catchPoint = new LocationPoint(measuredLoc);
                        // A zero offset keeps the measured elevation; otherwise the catch point
                        // takes the cut/fill elevation at the same x/y.
                        if (dVOffsetToNail != 0)
                        {
                            NLLocation catchPointVer;
                            catchPointVer = this.GetCutFillLoc(measuredLoc);
                            catchPoint = new LocationPoint(new NLLocation(catchPoint.Location.x, catchPoint.Location.y, catchPointVer.z));
                        }

                        NLSmartString lbl = SCS900Strings.Item_CatchPoint_Abbr;
                        catchPoint.Name = lbl.ToString();  
                        return nDisplayOp == (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope ?
                            GetStoryBoardReport(catchPoint, lbl, (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope) :
                            GetStoryBoardReport(catchPoint, lbl, (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope);

                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck:
                    {
                        // Assumes the staked point carries a cut/fill tolerance attribute; the
                        // cast has no null check.
                        bool bTolChk = ((JOB_CUTFILL_TOLERANCE)GetStakedPtAttribute(PointAttributes.CutFillTolerances)).eTolerance == jobReportTolerance.STAKEOUT_IN;
                        return new ReportGroupDataItem<bool>((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck,  
                            bTolChk ? SCS900Strings.Msg_StakeLocationInTolerance : SCS900Strings.Msg_StakeLocationOutOfTolerance,
                               null, bTolChk);
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData:
                    {
                        // Stake data uses the measured location for both the catch point and the
                        // measured point.
                        return GetReportGroupItem(nDisplayOp, measuredLoc, measuredLoc);
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse:
                    {
                        ReportGroupItem inverseGroup;
                        NLLocation cntrLnLoc;
                        // When the model only reports and no cross-section is loaded, the inverse
                        // starts at the stored hinge point and is labelled from the hinge;
                        // otherwise it starts at the centerline of the working cross-section.
                        if (ReportOnlyModel && WorkingXSection == null)
                        {
                            inverseGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse,
                                SCS900Strings.Value_PtToPtFormat(SCS900Strings.Lbl_Hinge, SCS900Strings.Item_CatchPoint_Abbr));
                            JOB_STAKEOUT_HINGEPT hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
                            cntrLnLoc = new NLLocation(hingePt.dHingePtE, hingePt.dHingePtN, hingePt.dHingePtElv);
                        }
                        else
                        {
                            inverseGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse,
                                SCS900Strings.Value_PtToPtFormat(SCS900Strings.Item_CenterLine, SCS900Strings.Item_CatchPoint_Abbr));
                            cntrLnLoc = WorkingXSection.GetCenterLineLocation();
                        }

                        // An invalid start location gives a group with its title and no rows.
                        if (!cntrLnLoc.IsValid())
                            return inverseGroup;

                        // Same nail-offset choice as the offset/slope case: a cut-height stake has
                        // no vertical offset, the CF_WH method uses the single offset, and every
                        // other method uses the dual offset.
                        double dVOffsetToNail = 0.0;
                        if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            dVOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ?
                                StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                        NLLocation tmpCatchPtLoc = measuredLoc;
                        // With a nonzero offset the inverse is taken to the cut/fill elevation at
                        // the measured position rather than the measured elevation, so the
                        // vertical offset and slope describe the nail point.
                        if (dVOffsetToNail != 0)
                        {
                            NLLocation cutFillLoc = GetCutFillLoc(measuredLoc);
                            tmpCatchPtLoc = new NLLocation(tmpCatchPtLoc.x, tmpCatchPtLoc.y, cutFillLoc.z);
                        }

                        double catchPtAzimuth, catchPtDistance, catchPtSlope, catchPtVDist;
                        double catchPtHOffset = cntrLnLoc.Inverse(tmpCatchPtLoc, out catchPtAzimuth, out catchPtDistance, out catchPtSlope, out catchPtVDist);
                        // -9.99e+27 is the value reported when there is no 3D answer; vertical
                        // offset, slope and slope distance keep it unless both points carry
                        // elevation.
                        double dVOffset = -9.99e+27;
                        double dPtSlope = -9.99e+27;
                        double dSlopeDist = -9.99e+27;
                        if (tmpCatchPtLoc.Is3d() && cntrLnLoc.Is3d())
                        {
                            dVOffset = catchPtVDist;
                            cntrLnLoc.SlopeDistance(tmpCatchPtLoc, out dSlopeDist);
                            // With a working cross-section, both points are projected onto its
                            // plane and the slope runs between the projections, with the side
                            // taken from the working slope's direction.
                            if (WorkingXSection != null)
                            {
                                NLLocation ptProj;
                                WorkingXSection.XSectionPlane.MapPointOntoXSection(tmpCatchPtLoc, out ptProj);
                                NLLocation cntrLnProj;
                                WorkingXSection.XSectionPlane.MapPointOntoXSection(cntrLnLoc, out cntrLnProj);

                                dPtSlope = NLMath.SlopeBetweenXSectionLoc(ptProj, cntrLnProj, m_WorkingSlope.IsLeftDirection());
                            }
                            else
                            {
                                // Report-only path without a cross-section: a plane is built
                                // through the hinge point from its stored azimuth and side. In
                                // that plane the hinge maps to offset 0 at its own elevation, so
                                // it is compared against (0, hinge z).
                                JOB_STAKEOUT_HINGEPT hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
                                CPBasedXSectionPlane xsectPlane = new CPBasedXSectionPlane(cntrLnLoc, hingePt.dAzimuth, hingePt.bLeft);
                                NLLocation catchPtProj;
                                xsectPlane.MapPointOntoXSection(tmpCatchPtLoc, out catchPtProj);
                                dPtSlope = NLMath.SlopeBetweenXSectionLoc(catchPtProj, new NLLocation(0, cntrLnLoc.z), hingePt.bLeft);
                            }
                        }

                        IDoubleFormatter horizFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Horizontal);
                        inverseGroup.AddItem(SCS900Strings.Column_HorizOffset, horizFormatter.ToString(catchPtHOffset));
                        IDoubleFormatter vertFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Vertical);
                        inverseGroup.AddItem(SCS900Strings.Lbl_VOffset, vertFormatter.ToString(dVOffset));
                        IDoubleFormatter slopeFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(dPtSlope));
                        inverseGroup.AddItem(SCS900Strings.Slope_Prompt, slopeFormatter.ToString(dPtSlope));
                        inverseGroup.AddItem(SCS900Strings.Lbl_SlopeDistance, horizFormatter.ToString(dSlopeDist));
                        return inverseGroup;
                    }
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedStationOffset:
                    {
                        // No measured station/offset attribute means no group, and null is
                        // returned.
                        if (GetStakedPtAttribute(PointAttributes.MeasuredStationOffset) == null)
                            break;
                        JOB_STATIONOFFSET stakedStaOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.MeasuredStationOffset);
                        ReportGroupItem stakedStaOffsetGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedStationOffset, null, null);
                        stakedStaOffsetGroup.AddItem(SCS900Strings.Lbl_StakedStation, FormatStation(stakedStaOffset.dStation));
                        IDoubleFormatter horizFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Horizontal);
                        stakedStaOffsetGroup.AddItem(SCS900Strings.Lbl_StakedOffset, horizFormatter.ToString(stakedStaOffset.dOffset));
                        return stakedStaOffsetGroup;
                    }
            }
            return null; 
          }
      
        #endregion

        #region FormatReportGroupItem using catch point and stake point
        /// <summary>
        /// Builds the stake-data group. catchPtLoc drives the slope label, the design/reference
        /// station and the nail elevation, while measuredLoc supplies only the ground or measured
        /// elevation row.
        /// </summary>
        public ReportGroupItem GetReportGroupItem(uint nDisplayOp, NLLocation catchPtLoc, NLLocation measuredLoc)
        {
            switch (nDisplayOp)
            {
                case (uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData:
                    {
                        ReportGroupItem stakeDataGroup = new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_StakeData);
                        // Report-only mode labels the slope from the stored hinge point instead of
                        // the working slope.
                        if (ReportOnlyModel)
                        {
                            JOB_STAKEOUT_HINGEPT hingePt = (JOB_STAKEOUT_HINGEPT)GetStakedPtAttribute(PointAttributes.HingePoint);
                            NLLocation hingePtLoc = new NLLocation(hingePt.dHingePtE, hingePt.dHingePtN, hingePt.dHingePtElv);

                            NLLocation tmpLoc = catchPtLoc;
                            double dVOffsetToNail = 0;
                            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            {
                                dVOffsetToNail = (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle) ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                            }
                            if (dVOffsetToNail != 0)
                            {
                                // Here the nail offset is added straight to the catch-point
                                // elevation, for example catch z 100.00 with offset 0.50 gives
                                // 100.50, instead of using the cut/fill location.
                                tmpLoc = new NLLocation(catchPtLoc.x, catchPtLoc.y, catchPtLoc.z + dVOffsetToNail);
                            }

                            double slope = System.Math.Abs(hingePt.dSlope);
                            int slopeType = 2;

                            // A point above the hinge is labelled top of slope (1); a point at or
                            // below it is labelled toe of slope (2). The value shown is the
                            // magnitude of the stored hinge slope.
                            if (tmpLoc.z > hingePtLoc.z)
                                slopeType = 1;

                            IDoubleFormatter slopetypevar = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                            switch (slopeType)
                            {
                                case 1:
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_TopOfSlopeFormat(slopetypevar.ToString(slope))));
                                    }
                                    break;
                                case 2:
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_ToeOfSlopeFormat(slopetypevar.ToString(slope))));
                                    }
                                    break;
                            }
                        }
                        else 
                        {
                            //Project catch point into xsection
                            NLLocation projPt = null;
                            // In the projected point, y holds elevation, so the nail offset is
                            // added to y. If the projection fails, the slope label is left out.
                            if (WorkingXSection.XSectionPlane.MapPointOntoXSection(catchPtLoc, out projPt))
                            {
                                double dVOffsetToNail = 0;
                                if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                                {
                                    dVOffsetToNail = (StakeoutCatchPointSettingWorkflowArgs.StakeMethod == StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle) ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                                }
                                if (dVOffsetToNail != 0)
                                {
                                    projPt = new NLLocation(projPt.x, projPt.y + dVOffsetToNail);
                                }
                                double slope;
                                SlopeType slopeType;
                                NLLocation intersectionPt;
                                if (m_WorkingSlope.IntersectingSlope(projPt, out slope, out slopeType, out intersectionPt))
                                {
                                    // The formatter type is picked from the signed slope before
                                    // the sign is dropped for display.
                                    IDoubleFormatter slopetypevar = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(slope));
                                    slope = System.Math.Abs(slope);

                                    // A step slope is labelled top of slope; every other slope
                                    // type is labelled toe of slope.
                                    if (slopeType == SlopeType.CutSlope)
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_TopOfSlopeFormat(slopetypevar.ToString(slope))));
                                    }
                                    else
                                    {
                                        stakeDataGroup.AddItem(new ReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, SCS900Strings.Lbl_ToeOfSlopeFormat(slopetypevar.ToString(slope))));
                                    }
                                }
                            }
                        }
                        IDoubleFormatter chanceformatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Horizontal);
                        JOB_STATIONOFFSET catchPtStaOffset = (JOB_STATIONOFFSET)GetStakedPtAttribute(PointAttributes.DesignStationOffset);
                        stakeDataGroup.AddItem(SCS900Strings.Lbl_DesignStation, FormatStation(catchPtStaOffset.dStation));
                        // The design offset row is left out when the offset holds the -9.99e+27
                        // no-value marker.
                        if (catchPtStaOffset.dOffset != -9.99e+27)
                        {
                            stakeDataGroup.AddItem(SCS900Strings.Lbl_DesignOffset, chanceformatter.ToString(catchPtStaOffset.dOffset));
                        }
                        if (GlobalData.HasReferenceAlignment)
                        {
                            double offset = -9.99e+27;
                            StationPoint staED = null;
                            // The last argument asks for an alignment-style station/offset only
                            // when the reference line is an alignment. Rows are added only when
                            // both the lookup succeeds and a station comes back.
                            if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(catchPtLoc, out staED, out offset, GlobalData.ReferenceLineType == PolylineType.Alignment))
                            {
                                if (staED != null)
                                {
                                    stakeDataGroup.AddItem(SCS900Strings.Lbl_RefLineStation, this.FormatStation(staED.Station));
                                    stakeDataGroup.AddItem(SCS900Strings.Lbl_RefLineOffset, chanceformatter.ToString(offset));
                                }
                            }
                        }
                        IDoubleFormatter elevformatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Vertical);
                        // The label names the elevation as measured when stakes are placed at the
                        // measured position, and as ground otherwise.
                        NLSmartString elevLabel = (StakeoutSettingArgs.StakePlacement.IntValue == (int)StakeoutSettingArgs.StakeMarkingTypes.tMeasuredPt) ? SCS900Strings.Lbl_MeasuredElev : SCS900Strings.Lbl_GroundElev;
                        stakeDataGroup.AddItem(elevLabel, elevformatter.ToString(measuredLoc.z));

                        if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                        {
                            JOB_TOPOFSTAKE_ELV stakeTopElev = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                            stakeDataGroup.AddItem(SCS900Strings.TopOfStake, elevformatter.ToString(stakeTopElev.dTopOfStkElv));
                        }
                        // The nail rows appear only outside report-only mode, because they need
                        // GetCutFillLoc.
                        if (!ReportOnlyModel)
                        {
                            if (StakeoutCatchPointSettingWorkflowArgs.StakeMethod != 
                                StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                            {
                                double dSOffsetToNail = StakeoutCatchPointSettingWorkflowArgs.StakeMethod ==
                                    StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ? 
                                    StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;

                                if (dSOffsetToNail != 0)
                                {
                                    NLLocation loc;
                                    loc = GetCutFillLoc(catchPtLoc);
                                    stakeDataGroup.AddItem(SCS900Strings.Lbl_NailElev, elevformatter.ToString(loc.z));
                                    if (GetStakedPtAttribute(PointAttributes.TopOfStakeElv) != null)
                                    {
                                        JOB_TOPOFSTAKE_ELV topElev = (JOB_TOPOFSTAKE_ELV)GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                                        // Nail height compares TopOfStake with the nail elevation,
                                        // not the attribute read just above. A negative result
                                        // means the nail sits above the top of stake and is shown
                                        // as a positive "above" value. For example, top 10.20 and
                                        // nail 10.50 give -0.30, shown as 0.30 above.
                                        double status = TopOfStake - loc.z;
                                        if (status < 0)
                                        {
                                            NLSmartString str = SCS900Strings.Value_Above_NumFormat(elevformatter.ToString(-status));
                                            stakeDataGroup.AddItem(SCS900Strings.Lbl_NailHeight, str);
                                        }
                                        else
                                        {
                                            stakeDataGroup.AddItem(SCS900Strings.Lbl_NailHeight, elevformatter.ToString(status));
                                        }
                                    }
                                    else
                                    {
                                        // Without a top-of-stake elevation, nail height is
                                        // measured from the catch point, for example nail 100.50
                                        // over catch 100.00 gives 0.50.
                                        stakeDataGroup.AddItem(SCS900Strings.Lbl_NailHeight, elevformatter.ToString(loc.z - catchPtLoc.z));
                                    }
                                }
                            }
                        }
                        return stakeDataGroup;
                    }
            }
            return null;
        }
        #endregion

        #region topmost mark
            private static NLSmartBitmap GetStakeMarkTopMarkIcon()
            {
                return SCS900Bitmaps.stakemark_nail_top;
            }

            private static NLSmartBitmap GetStakeMarkIcon()
            {
                return SCS900Bitmaps.stakemark_nail;
            }

            /// <summary>The diagram of a stake with its nail at the vertical offset, marked at the measured point.</summary>
            private static Bitmap DrawReportDiaWithOffset()
            {
                return GetStakeMarkIcon();
            }

            /// <summary>The diagram of a stake with its nail at the vertical offset, marked from its top.</summary>
            private static Bitmap DrawReportDiaWithOffsetHinged()
            {
                return GetStakeMarkTopMarkIcon();
            }
            #endregion

		public IEnumerable<IXSectionSlope> AllSlopesForCatch
		{
			get
			{
				// An iterator body, so this runs lazily on each enumeration; with no working
				// section the sequence is empty rather than null.
				IGCXSection currentXSection = WorkingXSection;
				if (currentXSection == null)
				{
					yield break;
				}
				// User-defined slopes replace the cross-section slopes only when the
				// outer-segment-as-tie setting is on and a user list exists; otherwise the
				// section's own slopes are used.
				bool virtualRoadFromDrnRoadCenterToTies = StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue;
				if (virtualRoadFromDrnRoadCenterToTies && m_UserDefinedSlopes != null)
				{
					foreach (var slope in m_UserDefinedSlopes)
					{
						yield return slope;
					}
				}
				else
				{
					// Reads WorkingXSection again rather than the local captured at the start, so
					// the null check above only holds if the working section is unchanged while
					// the sequence is enumerated.
					foreach (var slope in WorkingXSection.GetSlopes(1).ToList())
					{
						yield return slope;
					}
				}
			}
		}

		private IEnumerable<IMapObject> CreateMapObjectsForSelectedStation(NLLocation location,
			IGCUIFactory uiFactory,
			bool takeAlignmentDirectionCatch,
			bool drawBothOffsetDirections)
		{
			// Yields nothing unless the working station matches the selected station within the
			// station-distance tolerance, so map objects appear only at the chosen station.
			if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
			{
				yield break;
			}
			foreach (IMapObject mapObject in CreateMapObjects(location, uiFactory, takeAlignmentDirectionCatch, drawBothOffsetDirections))
			{
				yield return mapObject;
			}
		}

		private IEnumerable<IMapObject> CreateMapObjectsForSelectedStation(NLLocation location,
			IGCUIFactory uiFactory,
			bool takeAlignmentDirectionCatch,
			NLLocation referenceLocation)
		{
			if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
			{
				yield break;
			}
			foreach (IMapObject mapObject in CreateMapObjects(location, uiFactory, takeAlignmentDirectionCatch, referenceLocation))
			{
				yield return mapObject;
			}
		}
    } //end RoadStakeCatchPointObjModel class
} //end Brimeto.SCS900.DataModel namespace
