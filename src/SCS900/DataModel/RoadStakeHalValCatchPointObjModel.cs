using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Map;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// This class represents the Catch Point object on a Half tie slope
    /// </summary>
    public class RoadStakeHalValCatchPointObjModel : RoadStakeCatchPointObjModel
    {
        /// <summary>
        /// The offset object for this Half val cut object
        /// </summary>
        private RoadStakeOffsetObject m_DefinedOffset = null;

        /// <summary>
        /// The abstract elevation object for this Half val cut object
        /// </summary>
        private RoadElevationObject m_DefinedElevation = null;

        public RoadStakeHalValCatchPointObjModel(IXSectionSlope slope, IGCXSection xsection) : base(xsection)
        {
            // The slope is stored before UpdateWorkingSlope runs because that method reads it. The
            // base constructor has to set up the cross section and station first.
            m_WorkingSlope = slope;
            UpdateWorkingSlope();
        }

        /// <summary>
        /// The offset object for this Half val cut object
        /// </summary>
        public RoadStakeOffsetObject DefinedOffset
        {
            get { return m_DefinedOffset; }
        }

        /// <summary>
        /// The elevation object for this Half tie cut object
        /// </summary>
        public RoadElevationObject DefinedElevation
        {
            get { return m_DefinedElevation; }
        }

        /// <summary>
        /// Update the internal working slope
        /// </summary>
        /// <param name="slope"></param>
        public void ModifySlope(IXSectionSlope slope)
        {
            m_WorkingSlope = slope;
            UpdateWorkingSlope();
        }

        /// <summary>
        /// Apply the specified offset and elevation to generate the target point
        /// </summary>
        /// <param name="offsetObject"></param>
        /// <param name="elevObject"></param>
        public void ApplyOffsetAndElevation(RoadStakeOffsetObject offsetObject, RoadElevationObject elevObject)
        {
            m_DefinedOffset = offsetObject;
            m_DefinedElevation = elevObject;
            // Offset and elevation are both replaced, and null clears them, before the hinge is
            // rebuilt. The working slope is the previously hinged one, so repeated calls keep
            // moving it on from its last hinge.
            UpdateWorkingSlope();
        }

        /// <summary>
        /// Selects a target map object given the new map position
        /// </summary>
        /// <param name="loc">The location to select on</param>
        public override void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius)
        {
            // Not implemented
        }

        /// <summary>
        /// Selects the previous target object in the map
        /// </summary>
        public override void SelectPreviousObject(SelectionRoadObjType type)
        {
            // Not implemented
        }

        /// <summary>
        /// Selects the next target object in the map
        /// </summary>
        public override void SelectNextObject(SelectionRoadObjType type)
        {
            // Not implemented
        }

        /// <summary>
        /// Selects a target map object from the object list given the index
        /// </summary>
        /// <param name="nSelectedIndex">The selected object index</param>
        public override void SelectObjectFromList(int nSelectedIndex)
        {
            // Not implemented
        }

        /// <summary>
        /// Returns the slopes defined in the model
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<IXSectionSlope> GetSlopes()
        {
            // A single null is yielded, so callers get one null element, not an empty sequence.
            yield return null;
        }

        /// <summary>
        /// Helper function to set up the working slope from the soft point
        /// </summary>
        protected void UpdateWorkingSlope()
        {
            // Nothing is recomputed until a cross section, a station with a 3D point and a slope
            // are all present. Each mapping failure below also returns early, leaving the previous
            // working slope in place.
            if (WorkingXSection == null || WorkingStation == null || m_WorkingSlope == null || WorkingStation.Point.Is3d() == false)
                return;

            // Get the point coordinates
            NLLocation locPoint = WorkingStation.Point;

            // An entered elevation replaces the station height before any offset is applied, so a
            // vertical offset adds to the entered elevation.
            if (m_DefinedElevation != null && m_DefinedElevation.Entered) locPoint = new NLLocation(locPoint.x, locPoint.y, m_DefinedElevation.Elevation);

            if (m_DefinedOffset != null)
            {
                // Apply the horizontal offset
                locPoint = locPoint.Traverse2D(this.WorkingStationAzimuth, m_DefinedOffset.FixedHorizontalOffset);

                // Apply either the v offset or slope
                RoadStakeOffsetType eOffsetType = m_DefinedOffset.OffsetType;
                if (eOffsetType == RoadStakeOffsetType.Simple)
                {
                    // Nothing to do here
                }
                else if (eOffsetType == RoadStakeOffsetType.VOffset)
                {
                    // The cast relies on the VOffset type being carried only by a
                    // VOffsetBasedRoadStakeOffsetObject.
                    locPoint = new NLLocation(locPoint.x, locPoint.y, locPoint.z + (((VOffsetBasedRoadStakeOffsetObject)m_DefinedOffset).VOffset));
                }
                else if (eOffsetType == RoadStakeOffsetType.Slope)
                {
                    // Map the station point to the xsection
                    NLLocation locStationXSec;
                    // The station point is mapped as stored, not the point with the entered
                    // elevation, so the cut slope always starts from the design station elevation.
                    if (!this.WorkingXSection.XSectionPlane.MapPointOntoXSection(WorkingStation.Point, out locStationXSec))
                        return;

                    // Map the point to xsection
                    NLLocation locHorizPointXSec;
                    if (!this.WorkingXSection.XSectionPlane.MapPointOntoXSection(locPoint, out locHorizPointXSec))
                        return;

                    // Compute the slope direction
                    double dCutSlope = NLMath.SlopeToRad(((SlopeBasedRoadStakeOffsetObject)m_DefinedOffset).Slope);
                    // A point left of the centre line (negative cross-section x) needs the slope
                    // angle mirrored about the vertical, so PI minus the angle, brought back into
                    // 0..2PI.
                    if (locHorizPointXSec.x < 0.0)
                        dCutSlope = NLMath.Mod2PI(Math.PI - dCutSlope);

                    // Compute the intersection point
                    NLLocation locIntersectionXSec;
                    // The construction line runs from the station point at the cut slope angle,
                    // and the second line is vertical (PI/2) through the offset point; their
                    // intersection gives the elevation at the offset. For example, a 2:1 slope
                    // with a 4 m horizontal offset puts the point about 2 m off the station
                    // elevation.
                    if (!NLMath.LineXLine(locStationXSec, dCutSlope, locHorizPointXSec, Math.PI / 2.0, out locIntersectionXSec))
                        return;

                    // Map the point back to the map
                    if (!this.WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(locIntersectionXSec, out locPoint))
                        return;
                }
            }

            // Convert back to xsection plane
            NLLocation locEndPtXSec;
            if (!this.WorkingXSection.XSectionPlane.MapPointOntoXSection(locPoint, out locEndPtXSec))
                return;

            // If the offset is the same from the xsection center, set up to the original slope
            if (locEndPtXSec.IsEqual(this.WorkingSlope.HingePoint.xHingeLoc))
                return;

            // Take into account the effect of the slope direction
            SlopeDirectionType eSlopeDirectionType = SlopeDirectionType.Right;
            // Near-zero x gives no left or right side, so the existing slope direction is kept
            // rather than treating zero as right.
            if (!NLMath.IsZeroDistance(locEndPtXSec.x))
                eSlopeDirectionType = locEndPtXSec.x >= 0.0 ? SlopeDirectionType.Right : SlopeDirectionType.Left;
            else
                eSlopeDirectionType = this.WorkingSlope.SlopeDirection;

            // The exact type test means subclasses of these slope types are left unchanged. Any
            // other slope type keeps its original hinge as well.
            if (this.WorkingSlope.GetType() == typeof(CutFillXSectionSlope))
            {
                // Create the new slopes
                IXSectionSlope cutSlope = ((CutFillXSectionSlope)this.WorkingSlope).CutSlope;
                // Each half of a cut/fill pair is rebuilt with the new hinge and direction but
                // keeps its own grade and slope type. The casts assume both halves are single-node
                // slopes.
                SingleNodeXSectionSlope newCutSlope = new SingleNodeXSectionSlope(cutSlope.Name, new HingePoint(locEndPtXSec), ((SingleNodeXSectionSlope)cutSlope).Slope, cutSlope.SlopeType, eSlopeDirectionType);
                IXSectionSlope fillSlope = ((CutFillXSectionSlope)this.WorkingSlope).FillSlope;
                SingleNodeXSectionSlope newFillSlope = new SingleNodeXSectionSlope(fillSlope.Name, new HingePoint(locEndPtXSec), ((SingleNodeXSectionSlope)fillSlope).Slope, fillSlope.SlopeType, eSlopeDirectionType);

                // Create a new cut fill slope 
				CutFillXSectionSlope newSlope = new CutFillXSectionSlope(newFillSlope, newCutSlope, this.WorkingSlope.Name, new HingePoint(locEndPtXSec), eSlopeDirectionType);

				m_WorkingSlope = newSlope;
            }
            else if (this.WorkingSlope.GetType() == typeof(SingleNodeXSectionSlope))
            {
                SingleNodeXSectionSlope newSlope = new SingleNodeXSectionSlope(WorkingSlope.Name, new HingePoint(locEndPtXSec), ((SingleNodeXSectionSlope)this.WorkingSlope).Slope, this.WorkingSlope.SlopeType, eSlopeDirectionType);

				m_WorkingSlope = newSlope;
            }
        }

        /// <summary>
        /// Creates the road objects for the soft point
        /// </summary>
        /// <param name="newXSection">The new cross section</param>
        /// <param name="Model">The road model to set up</param>
        /// <returns>True if the road model was set up</returns>
        protected override bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel Model)
        {
            // The model must be of this exact class so the offset and elevation can be passed on
            // to it.
            if (Model == null || !(Model is RoadStakeHalValCatchPointObjModel) || newXSection == null || newXSection.StationLoc.Is3d() == false)
                return false;

            ((BaseStakeoutModel)Model).CopyAttributeMap(this);
            ((RoadStakeHalValCatchPointObjModel)Model).ApplyOffsetAndElevation(this.DefinedOffset, this.DefinedElevation);

            return true;
        }

        /// <summary>
        /// Creates the road model for the soft point
        /// </summary>
        /// <param name="newXSection">The parent soft point object</param>
        /// <returns>The map objects for the soft point</returns>
        protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
        {
            // The new model starts from this model's already hinged working slope, and
            // CreateRoadObjects then hinges it again for the new cross section.
            IStakeoutRoadModel Model = new RoadStakeHalValCatchPointObjModel(this.WorkingSlope, newXSection);
            if (CreateRoadObjects(newXSection, ref Model) == false)
                return null;

            return Model;
        }

        /// <summary>
        /// Creates the map objects for the soft point
        /// </summary>
        /// <param name="gpsLoc">The current gps location</param>
        /// <param name="UI">The UI factory</param>
        /// <returns>The map objects for the soft point</returns>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, bool bShowCatch)
        {
            // Call the base class to create the line at gps, tics at xsection and half tie line
            List<IMapObject> mapObjects = base.CreateMapObjects(gpsLoc, UI, bSelection, bShowCatch);

            // Create the half tie line
            if (m_WorkingSlope != null && this.WorkingStation != null && this.WorkingStation.Point.IsValid() && this.WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(m_WorkingSlope.HingePoint.xHingeLoc, out NLLocation locNew))
            {
                // The half tie line joins the station centre to the hinge mapped back into plan
                // view.
                MapLine halfTieLine = this.CreateMapLineObject(this.WorkingStation.Point, locNew, System.Drawing.Color.DarkMagenta, true, UI.GetMapPenWidth(UIMapPenWidth.thick));

                // Inserted at the front, so it is drawn before the base objects and sits
                // underneath them.
                mapObjects.Insert(0, halfTieLine);
            }

            return mapObjects;
        }

        /// <summary>
        /// Creates the map objects for the soft point
        /// </summary>
        /// <param name="gpsLoc">The current gps location</param>
        /// <param name="UI">The UI factory</param>
        /// <returns>The map objects for the soft point</returns>
        protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection, NLLocation locTangent)
        {
            // Call the base class to create the line at gps, tics at xsection and half tie line
            List<IMapObject> mapObjects = base.CreateMapObjects(gpsLoc, UI, bSelection, locTangent);

            // Create the half tie line
            if (m_WorkingSlope != null && this.WorkingStation != null && this.WorkingStation.Point.IsValid() && this.WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(m_WorkingSlope.HingePoint.xHingeLoc, out NLLocation locNew))
            {
                MapLine halfTieLine = this.CreateMapLineObject(this.WorkingStation.Point, locNew, System.Drawing.Color.DarkMagenta, true, UI.GetMapPenWidth(UIMapPenWidth.thick));

                mapObjects.Insert(0, halfTieLine);
            }

            return mapObjects;
        }

        /// <summary>
        /// Creates the map objects for the design soft point
        /// </summary>
        /// <param name="gpsLoc">The current gps location</param>
        /// <param name="UI">The UI factory</param>
        /// <returns>The map objects for the soft point</returns>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            // Create a list for the xsection objects
            List<IMapObject> mapXSectionObjects = new List<IMapObject>();

            // Create the design point, starting off from the station center
            if (this.WorkingStation != null && this.WorkingStation.Point.Is3d() && this.WorkingXSection.XSectionPlane.MapPointOntoXSection(this.WorkingStation.Point, out NLLocation locStation))
            {
                // Get the design point elevation
                NLLocation locPoint = this.WorkingStation.Point;
                // This repeats the target calculation in UpdateWorkingSlope for display only, and
                // the two must stay in step.
                if (m_DefinedElevation != null && m_DefinedElevation.Entered) locPoint = new NLLocation(locPoint.x, locPoint.y, m_DefinedElevation.Elevation);

                NLLocation locTarget = NLLocation.GetInvalidLoc();

                // Apply the horizontal offset
                if (m_DefinedOffset != null)
                {
                    locPoint = locPoint.Traverse2D(this.WorkingStationAzimuth, m_DefinedOffset.FixedHorizontalOffset);

                    // Apply either the v offset or slope
                    RoadStakeOffsetType eOffsetType = m_DefinedOffset.OffsetType;
                    if (eOffsetType == RoadStakeOffsetType.Simple)
                    {
                        this.WorkingXSection.XSectionPlane.MapPointOntoXSection(locPoint, out locTarget);
                    }
                    else if (eOffsetType == RoadStakeOffsetType.VOffset)
                    {
                        locPoint = new NLLocation(locPoint.x, locPoint.y, locPoint.z + (((VOffsetBasedRoadStakeOffsetObject)m_DefinedOffset).VOffset));

                        this.WorkingXSection.XSectionPlane.MapPointOntoXSection(locPoint, out locTarget);
                    }
                    else if (eOffsetType == RoadStakeOffsetType.Slope)
                    {
                        // Map to the xsection plane
                        NLLocation locPointXSec = NLLocation.GetInvalidLoc();
                        if (this.WorkingXSection.XSectionPlane.MapPointOntoXSection(locPoint, out locPointXSec))
                        {
                            // Compute the cut slope
                            double dCutSlope = NLMath.SlopeToRad(((SlopeBasedRoadStakeOffsetObject)m_DefinedOffset).Slope);
                            if (locPointXSec.x < 0.0)
                                dCutSlope = NLMath.Mod2PI(Math.PI - dCutSlope);

                            // Compute the intersection point
                            NLLocation locIntersectionXSec;
                            // This starts from the station as mapped into the cross section,
                            // matching the construction in UpdateWorkingSlope.
                            if (NLMath.LineXLine(locStation, dCutSlope, locPointXSec, Math.PI / 2.0, out locIntersectionXSec))
                            {
                                // Set the traget point to draw the sphere there
                                locTarget = locIntersectionXSec;
                            }
                        }
                    }
                }
                else
                {
                    this.WorkingXSection.XSectionPlane.MapPointOntoXSection(locPoint, out locTarget);
                }

                // If the target is computed
                if (locTarget.IsValid())
                {
                    if (m_DefinedOffset != null && m_DefinedOffset.OffsetType == RoadStakeOffsetType.VOffset)
                    {
                        // For a vertical offset the line is drawn as an L shape, across at the
                        // target height and then down to the station, so the vertical part shows
                        // on its own.
                        NLLocation locElevationTarget = new NLLocation(locStation.x, locTarget.y);

                        MapLine targetLine = this.CreateMapLineObject(locTarget, locElevationTarget, System.Drawing.Color.Black, false, UI.GetMapPenWidth(UIMapPenWidth.Thickest));

                        mapXSectionObjects.Add(targetLine);

                        targetLine = this.CreateMapLineObject(locElevationTarget, locStation, System.Drawing.Color.Black, false, UI.GetMapPenWidth(UIMapPenWidth.Thickest));

                        mapXSectionObjects.Add(targetLine);
                    }
                    else
                    {
                        MapLine targetLine = this.CreateMapLineObject(locTarget, locStation, System.Drawing.Color.Black, false, UI.GetMapPenWidth(UIMapPenWidth.Thickest));

                        mapXSectionObjects.Add(targetLine);
                    }
                }

                // Draw the point
                MapPoint mapPoint = this.CreateXSectionMapPointObject(locStation, System.Drawing.Color.Red, false, UI);

                mapXSectionObjects.Add(mapPoint);
            }

            // Create the slope
            if (m_WorkingSlope != null)
            {
                // This draws the re-hinged working slope, not the design slope.
                AddSlopeXSectionMapObject(m_WorkingSlope, UI, true, ref mapXSectionObjects);
            }

            // Add xse catch point map object
            if (!bSelection)
                AddXSecCatchPointObj(gpsLoc, UI, mapXSectionObjects);

            return mapXSectionObjects;
        }
        /// <summary>
        /// Creates the map objects for the house point in the xsection
        /// </summary>
        /// <param name="gpsLoc">Current gps location</param>
        /// <param name="xsection">cross section where points to be mapped</param>
        /// <param name="UI">UI Factory</param>
        /// <returns>IMapObject List</returns>
        protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCXSection xsection, IGCUIFactory UI)
        {
            // Create a list for the xsection objects
            List<IMapObject> mapXSectionObjects = new List<IMapObject>();

            // Create the design point
            if (xsection != null && xsection.StationLoc.Is3d() && xsection.XSectionPlane.MapPointOntoXSection(xsection.StationLoc, out NLLocation locPointView))
            {
                // Create a hotspot for the center hinge point
                MapPoint mapPoint = this.CreateXSectionMapPointObject(locPointView, System.Drawing.Color.Red, false, UI);

                mapXSectionObjects.Add(mapPoint);
            }

            return mapXSectionObjects;
        }
    }
}
