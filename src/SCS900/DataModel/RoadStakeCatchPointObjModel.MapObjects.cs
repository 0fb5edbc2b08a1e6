/*
 * Builds the plan-view and cross-section map objects for staking a road catch point, and records a
 * design station/offset attribute for a staked point. Every plan overload starts from the
 * three-argument CreateMapObjects, which either draws the working cross-section's inner segments
 * as a tie or defers to the base class. The other plan overloads then add the live catch location,
 * the hinge-to-catch line, the design hinge or a tangent point. The cross-section view adds
 * slopes, with the working slope highlighted, and outside selection it adds the catch point, its
 * nail offset line and a line to the current position. Most steps read WorkingXSection,
 * WorkingSlope and the shared catch-point stake settings.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using System.Collections.Generic;
using System.Drawing;

namespace Brimeto.SCS900.DataModel
{
    public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel
    {
        /// <summary>
        /// When the outer-segment-as-tie setting is on, the plan objects come only from the working
        /// cross-section's polylines and the base class is not called, so gpsLoc and bSelection go
        /// unused. With the setting on and no working cross-section, the list comes back empty.
        /// </summary>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            if (StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie.BoolValue)
            {
                List<IMapObject> listMapObject = new List<IMapObject>();
                if (WorkingXSection != null)
                    foreach (IGCPolyline poly in WorkingXSection.GetPolylines(uint.MaxValue))
                        for (int i = 2; i < poly.PointCount - 1; i++)
                        {
                            // i runs from 2 to PointCount - 2, so each polyline yields segments
                            // (1,2) through (PointCount-3, PointCount-2) and leaves out its first
                            // and last segments. Example: PointCount 5 gives segments 1-2 and 2-3,
                            // while 3 or fewer points give nothing.
                            NLLocation loc1 = poly.GetPoint(i - 1).Location;
                            NLLocation loc2 = poly.GetPoint(i).Location;
                            MapLine drawLine = CreateMapLineObject(loc1, loc2, Color.DarkMagenta, true, UI.GetMapPenWidth(UIMapPenWidth.normal));
                            // A null line from the factory is skipped rather than added.
                            if (drawLine != null)
                                listMapObject.Add(drawLine);
                            // The start point is added once per polyline, at its first drawn
                            // segment. Each later segment adds only its end point, so a shared
                            // vertex is not added twice.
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

        /// <summary>
        /// Starts from whatever the three-argument overload returns, and because that call is
        /// virtual, the override above or any further override decides the base list. With
        /// bShowCatch, the live stakeout location and its slope type come from GetStakeoutLoc.
        /// Without it, only the design hinge is marked, and only when both a working cross-section
        /// and a working slope exist.
        /// </summary>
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
                    // A location off the slope (OUT) gets no hinge-to-catch line. The line colour
                    // tells cut slopes (red) from others (blue).
                    if (s != SlopeType.OUT)
                    {
                        NLLocation hingeLoc;
                        // The hinge is held in cross-section coordinates, so it must be mapped to
                        // plan before it can be joined to the plan catch location. If the mapping
                        // fails or gives an invalid location, the line is left out.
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

        /// <summary>
        /// Adds a tangent point only when a working cross-section exists and locTangent is valid.
        /// Otherwise the list is returned exactly as the three-argument overload built it.
        /// </summary>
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

        /// <summary>
        /// In selection mode each slope from GetSlopes is added unhighlighted, skipping the one
        /// whose hinge equals the working slope's hinge. The working slope is then added
        /// highlighted, after the rest. Outside selection, only the working slope (if any) and the
        /// catch-point objects go in.
        /// </summary>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            List<IMapObject> xsecMapObject = new List<IMapObject>();
            if (bSelection)
            {
                foreach (IXSectionSlope slope in GetSlopes())
                {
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

            if (!bSelection)
                AddXSecCatchPointObj(gpsLoc, UI, xsecMapObject);

            return xsecMapObject;
        }

        /// <summary>
        /// Draws only when the stakeout location and the GPS location are both 3D. The GPS
        /// position, projected onto the section, must also lie at or left of the hinge x for a left
        /// slope, or at or right of it for a right slope. The projected stakeout (nail) location is
        /// then marked and joined to the projected GPS position by a thick light-green line.
        /// </summary>
        protected virtual void AddXSecCatchPointObj(NLLocation gpsLoc, IGCUIFactory UI, List<IMapObject> mapList)
        {
            NLLocation gpsIIOutLoc = GetStakeoutLoc(gpsLoc);
            if (gpsIIOutLoc.Is3d() && gpsLoc.Is3d())
            {
                NLLocation gpsIIOutPlan;
                WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out gpsIIOutPlan);
                if ((m_WorkingSlope.IsLeftDirection() && gpsIIOutPlan.x <= WorkingSlope.HingePoint.xHingeLoc.x) ||
                    (m_WorkingSlope.IsRightDirection() && gpsIIOutPlan.x >= WorkingSlope.HingePoint.xHingeLoc.x))
                {
                    NLLocation nailLocOfXSec;
                    MapLine catchLine = null;
                    WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsIIOutLoc, out nailLocOfXSec);
                    // No offset line is drawn for the None stake method.
                    if (Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod != Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
                    {
                        // Single and dual nail methods keep separate offset settings. Any
                        // method other than None and VerticalSingle uses the dual value.
                        double vOffset = Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == Brimeto.SCS900.Framework.WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle
                            ? StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue
                            : StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue;
                        if (vOffset != 0)
                        { 
                            // Draw a line extends for the offset to nail mode
                            NLLocation nailOut = new NLLocation(nailLocOfXSec.x, nailLocOfXSec.y + vOffset);
                            // In section coordinates y is the vertical axis, so the line runs
                            // straight up or down from the nail by vOffset. Example: a nail at
                            // (12.0, 101.5) with vOffset 0.3 gives a line ending at (12.0, 101.8).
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

        /// <summary>
        /// Does nothing for a null model or a report-only model. The staked point attributes come
        /// from the measured catch point and its stakeout location, through the two-location
        /// overload. A design station/offset attribute is set only for batter rail models.
        /// </summary>
        public void GenerateStakePtAttributes(IStakeoutMultiStakeCatchpointModel model)
        {
            if (model != null && !ReportOnlyModel)
            {
                JOB_STATIONOFFSET stationOffset = new JOB_STATIONOFFSET();

                GenerateStakePtAttributes(model.MeasuredCatchPointLocation, GetStakeoutLoc(model.MeasuredCatchPointLocation));

                if(model is BatterRailStakeCatchPointModel)
                { 
                    // The offset is the plan distance from the working station point to the design
                    // rail location. It is negative for left slopes and positive for right or
                    // unknown slopes.
                    double dDistance = WorkingStation.Point.Inverse(((BatterRailStakeCatchPointModel)model).DesignRailLocation);
                    stationOffset.dStation = WorkingStation.Station;
                    // Example: a rail 4.2 from the station point on a left slope stores an offset
                    // of -4.2 at the working station.
                    stationOffset.dOffset = (WorkingSlope != null && WorkingSlope.SlopeDirection == Framework.Data.SlopeDirectionType.Left) ? -dDistance : dDistance;
                    SetStakedPtAttribute(PointAttributes.DesignStationOffset, stationOffset);
                }
            }
        }
    }
}
