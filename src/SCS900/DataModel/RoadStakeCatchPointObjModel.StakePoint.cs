/*
 * Records a staked catch point. It rebuilds the working slope from a stored hinge attribute and,
 * for a measured point, computes cut/fill, tolerance, station/offset and hinge attributes. It also
 * chooses report items and diagrams and finds where the working slope meets the ground. The stake
 * method setting (none, vertical single or vertical dual) decides a nail offset that raises the
 * measured point before it is compared with the slope. The measured-point overload writes the
 * HingePoint attribute that the point overload reads, and the slope sign is reversed between the
 * two.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using System;
using System.Collections.Generic;
using System.Drawing;

using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.DataModel
{
   /// <summary>
   /// Presents a point on a slope as a road stakeout catch point.
   /// </summary>
   public partial class RoadStakeCatchPointObjModel : BaseRoadStakeObjModel, IStakeoutCatchPointModel, IStakeoutRoadCatchPointModel 
   {
      #region Protected Methods (5)

      /// <summary>
      /// Generates the stake point attributes.
      /// </summary>
      /// <param name="stkPoint">
      /// The stake point.
      /// </param>
      
      protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
      {
         // Copies the stored hinge to the staked attributes. When a working cross-section exists,
         // m_WorkingSlope is replaced by a cut/fill pair hinged at the hinge projected onto that
         // cross-section. Without a hinge attribute the working slope is left unchanged.
         base.GenerateStakePtAttributes(stkPoint);

         object                  hingepoint_att = stkPoint[PointAttributes.HingePoint]; 

         if (hingepoint_att != null) 
         {
            JOB_STAKEOUT_HINGEPT hingepoint = (JOB_STAKEOUT_HINGEPT)stkPoint[PointAttributes.HingePoint]; 

            SetStakedPtAttribute(PointAttributes.HingePoint, hingepoint); 

            // The stored hinge is in easting, northing and elevation; projecting it onto the
            // cross-section plane gives the hinge location the new slopes use.
            NLLocation           hinge_loc = new NLLocation(hingepoint.dHingePtE, hingepoint.dHingePtN, hingepoint.dHingePtElv); 
            bool                 left_face = hingepoint.bLeft; 
            double               hslope = hingepoint.dSlope; 
               
            IGCXSection          working_xs = WorkingXSection; 

            if (working_xs != null)
            {
               NLLocation                    hinge_projection; 

               working_xs.XSectionPlane.MapPointOntoXSection(hinge_loc, out hinge_projection); 

               HingePoint                    hingept = new HingePoint(hinge_projection); 
               SingleNodeXSectionSlope       slope_below;
               SingleNodeXSectionSlope       slope_above;
               NLSmartString                 emptystr = NLSmartString.Empty;
               // The stored left flag decides the face of both new slopes.
               SlopeDirectionType            slopeface = left_face ? SlopeDirectionType.Left : SlopeDirectionType.Right;



               // The cut slope below the hinge takes the absolute stored gradient, and the
               // fill slope above takes its negative, so the sign of the stored slope is ignored
               // here.
               slope_below = new SingleNodeXSectionSlope(emptystr, hingept, Math.Abs(hslope), SlopeType.CutSlope, slopeface); 

               slope_above = new SingleNodeXSectionSlope(emptystr, hingept, -1.0 * Math.Abs(hslope), SlopeType.FillSlope, slopeface); 

               m_WorkingSlope = new CutFillXSectionSlope(slope_above, slope_below, emptystr, hingept, slopeface); 
            }
         }
      }



      protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLocation)
      {
         // Order matters below: the nail offset is applied before the tolerance check, the
         // cut/fill and the hinge intersection, because all three use the raised location.
         base.GenerateStakePtAttributes(measuredLoc, stakeLocation);

         double                  loc_invert; 
         double                  plan_projection;

         NLLocation              super_loc = measuredLoc;
         double                  nail_offset = 0;

         // The None stake method always uses a zero height; otherwise the single or dual
         // nail offset is chosen to match the stake method.
         if (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod != WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.None)
            nail_offset = WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle ? WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue : WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue; 
            

         // A nonzero offset raises the check location, and the design elevation attribute is set
         // to the raised height. For example, a measured z of 100.0 with a 0.5 offset gives 100.5
         // for both.
         if (nail_offset != 0)
         {
            super_loc = new NLLocation(measuredLoc.x, measuredLoc.y, measuredLoc.z + nail_offset); 

            JOB_DESIGN_POINT        designpt = (JOB_DESIGN_POINT)GetStakedPtAttribute(PointAttributes.DesignPoint);

            designpt.dDesignElv = super_loc.z;
            SetStakedPtAttribute(PointAttributes.DesignPoint, designpt);
         }



         bool                    in_tolerance = IsStakeoutPointInTolerance(super_loc, stakeLocation, out loc_invert, out plan_projection); 

         JOB_CUTFILL             cutfill = new JOB_CUTFILL();
         JOB_CUTFILL_TOLERANCE   tolevels = new JOB_CUTFILL_TOLERANCE();
            
         cutfill.dHorzDeviation = loc_invert;
         // Compares the raised height with the measured height, so with no nail offset the two
         // heights are the same.
         cutfill.dCutFill = Notelib.NLMath.ComputeCutFill(super_loc.z, measuredLoc.z); 
            
         // Only the horizontal (high) tolerance applies. The low tolerance is marked missing, and
         // the in/out flag comes from IsStakeoutPointInTolerance.
         tolevels.dHighTolerance = WorkflowArgs.StakeoutSettingArgs.HorizontalTolerance.DoubleValue;
         tolevels.dLowTolerance = NLConstants.NL_MISSING_DOUBLE;   
         tolevels.eTolerance = in_tolerance ? jobReportTolerance.STAKEOUT_IN : jobReportTolerance.STAKEOUT_OUT;

         SetStakedPtAttribute(PointAttributes.CutFill, cutfill); 
         SetStakedPtAttribute(PointAttributes.CutFillTolerances, tolevels); 


         // The offset is the distance from the station point to the stake, made negative for a
         // left working slope, so 12.3 becomes -12.3. With no working slope it stays positive.
         double                  offset_dist = WorkingStation.Point.Inverse(stakeLocation);
         double                  off_set = WorkingSlope != null && WorkingSlope.SlopeDirection == SlopeDirectionType.Left ? -offset_dist : offset_dist;

         JOB_STATIONOFFSET       stationoffset = new JOB_STATIONOFFSET();

         stationoffset.dStation = WorkingStation.Station;
         stationoffset.dOffset = off_set;
         SetStakedPtAttribute(PointAttributes.DesignStationOffset, stationoffset); 


            
         if (WorkingXSection != null && WorkingSlope != null)
         {
            NLLocation              check_loc; 

            // The hinge is written only when the raised point maps onto the cross-section and the
            // working slope reports an intersection; otherwise no hinge attribute is set here.
            if (WorkingXSection.XSectionPlane.MapPointOntoXSection(super_loc, out check_loc))
            {
               double                  dd; 
               SlopeType               st; 
               NLLocation              slope_check;

               if (WorkingSlope.IntersectingSlope(check_loc, out dd, out st, out slope_check))
               {
                  NLLocation              true_eleveation;
                     
                  // The intersection is mapped back to map coordinates, so the stored hinge is in
                  // the easting, northing and elevation form the point overload reads.
                  WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(slope_check, out true_eleveation);


                  // The slope sign is the reverse of the one used when the hinge is read back: a
                  // cut slope is stored negative and a fill slope positive.
                  double                  stake_slope = st == SlopeType.CutSlope ? -1.0 * Math.Abs(dd) : Math.Abs(dd); 
                  JOB_STAKEOUT_HINGEPT    hingepoint = new JOB_STAKEOUT_HINGEPT();

                  hingepoint.bLeft = WorkingSlope.SlopeDirection == SlopeDirectionType.Left;
                  // A left face points opposite to the cross-section azimuth, so π is added and
                  // Mod2PI wraps the result back into range.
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



      /// <summary>
      /// Returns a new empty list, so this model adds no cross-section map objects.
      /// </summary>
      protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc,
                                                            IGCXSection xsection,
                                                            Brimeto.SCS900.UI.IGCUIFactory UI)
      {
         List<IMapObject>           objs = new List<IMapObject>();

         return objs;
      }



      protected override List<ReportGroupItem> CreateReportGroupItems(NLLocation measuredLoc)
      {
         // Items appear in the report in this order, and a null from GetReportGroupItem skips that
         // entry. The staked point name option comes from the AB point task data; all the others
         // come from the cross-section task data.
         List<ReportGroupItem>      items = new List<ReportGroupItem>();
         ReportGroupItem            item;


         if ((item = GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedPtToleranceCheck, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem((uint)StakeoutABPointPositionTaskData.DisplayDataOption_StakedPtName, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakeData, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_CatchPointInverse, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_OffsetSlope, measuredLoc)) != null)
            items.Add(item); 


         if ((item = GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_ToeOffsetSlope, measuredLoc)) != null)
            items.Add(item); 

         if ((item = GetReportGroupItem((uint)StakeoutCrossSectionPositionTaskData.DisplayDataOption_StakedStationOffset, measuredLoc))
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
            // Stake-line placement uses the plain offset diagram; any other placement uses the
            // hinged diagram.
            if (WorkflowArgs.StakeoutSettingArgs.StakePlacement.IntValue == (int)WorkflowArgs.StakeoutSettingArgs.StakeMarkingTypes.StakeLine)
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
         // Returns an invalid location, with type None, unless a working slope exists, the GPS
         // location is 3D, it maps onto the working cross-section and the slope-ground call
         // succeeds. On success, type is set by IntersectingSlope.
         type = SlopeType.None;

         if (m_WorkingSlope != null && gpsLoc != null && gpsLoc.Is3d())
         {
            NLLocation                    loc = new NLLocation(double.NaN, double.NaN);

            if (WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out loc))
            {
               double                        off = 0;

               // The dual and single vertical methods each take their own nail offset; any other
               // method leaves the offset at zero.
               if (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalDual)
                  off = WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPDualVOffsetToNail.DoubleValue; 
               else if (WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeMethod == WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeType.VerticalSingle)
                  off = WorkflowArgs.StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue; 

               // With a zero offset, or for the None stake method, the slope is
               // intersected at the measured point itself.
               if (off != 0)
               {
                  // The offset is added to the cross-section y value of the measured point, so
                  // (4.0, 1.2) with 0.5 gives (4.0, 1.7).
                  NLLocation          ptoff = new NLLocation(loc.x, loc.y + off); 
                  NLLocation          newLoc;

                  // If the raised point gives no slope-ground result, the method returns the
                  // invalid location and does not retry without the offset.
                  if (m_WorkingSlope.SlopeXGround(ptoff, out newLoc))
                  {
                     double              dis;
                     NLLocation          check_pt;

                     m_WorkingSlope.IntersectingSlope(newLoc, out dis, out type, out check_pt);

                     NLLocation          stake_pt, stake_loc;

                     // The stake point comes from intersecting a line at azimuth zero through the
                     // measured cross-section point with a perpendicular line through newLoc. That
                     // point is then mapped back to map coordinates.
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

                     // Without an offset, the slope-ground location itself is mapped back to map
                     // coordinates.
                     WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(idx, out result);
                     return result;
                  }
               }


            }

         }



         return NLLocation.GetInvalidLoc();
      }

      #endregion
   }
}
