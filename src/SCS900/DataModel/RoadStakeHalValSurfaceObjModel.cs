/*
 * Works out the stake point for a road station and builds the plan and cross-section map objects
 * that show it. GetStakeoutLoc starts from the working station's point. It optionally replaces the
 * height with the defined elevation plus the subgrade setting. It then moves the point sideways,
 * by the fixed offset or by the GPS cross-section offset. Last, it applies a slope or vertical
 * offset by offset type. Both drawing methods call GetStakeoutLoc with the same GPS location and
 * mode, so the drawn point matches the computed one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.DataModel
{
  public class RoadStakeHalValSurfaceObjModel : RoadStakeSurfaceObjModel
  {
    public RoadStakeHalValSurfaceObjModel(RoadElevationObject elevObj, RoadStakeOffsetObject offsetObj, IGCXSection xsection)
      : base(elevObj, offsetObj, xsection)
    {
    }

    /// <summary>
    /// Builds a copy for another cross-section with the same DefinedElevation and DefinedOffset,
    /// then fills it with the base CreateRoadObjects. Returns null when that fails.
    /// </summary>
    protected override IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection)
    {
      IStakeoutRoadModel model = new RoadStakeHalValSurfaceObjModel(this.DefinedElevation, this.DefinedOffset, newXSection);
      if (!this.CreateRoadObjects(newXSection, ref model))
        return null;
      return model;
    }

    /// <summary>
    /// Same as CreateRoadModel, but fills the copy with CreateRoadSurfaceObjects instead.
    /// </summary>
    protected override IStakeoutRoadModel CreateRoadSurfaceModel(IGCXSection newXSection)
    {
      IStakeoutRoadModel model = new RoadStakeHalValSurfaceObjModel(this.DefinedElevation, this.DefinedOffset, newXSection);
      if (!this.CreateRoadSurfaceObjects(newXSection, ref model))
        return null;
      return model;
    }

    /// <summary>
    /// The magenta station-to-stake line is added only when the station point and stake location
    /// are both valid. The green selected stake point needs only a valid stake location, so the
    /// list can hold zero, one or two objects.
    /// </summary>
    protected override List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, StakeIntervalMode eMode)
    {
      List<IMapObject> mapObjectList = new List<IMapObject>();
      NLLocation stakeoutLoc = this.GetStakeoutLoc(gpsLoc, eMode);
      if (this.WorkingStation != null && this.WorkingStation.Point.IsValid() && stakeoutLoc.IsValid())
      {
        MapLine mapLine = this.CreateMapLineObject(this.WorkingStation.Point, stakeoutLoc, Color.DarkMagenta, true, UI.GetMapPenWidth(UIMapPenWidth.thick));
        mapObjectList.Add(mapLine);
      }
      if (stakeoutLoc.IsValid())
      {
        MapPoint mapPoint = new MapPoint();
        mapPoint.Color = Color.LightGreen;
        mapPoint.AlwaysDrawFlag = true;
        mapPoint.Location = stakeoutLoc;
        mapPoint.SelectedWidth = UI.GetMapPenWidth(UIMapPenWidth.MapSelectedPointWidth);
        mapPoint.SelectFlag = true;
        mapObjectList.Add(mapPoint);
      }
      return mapObjectList;
    }

    protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, StakeIntervalMode eMode)
    {
      List<IMapObject> mapObjectList = new List<IMapObject>();
      NLLocation stakeoutLoc = this.GetStakeoutLoc(gpsLoc, eMode);
      // Needs a 3D stake location, because the cross-section view plots height. Nothing is drawn
      // unless both the stake and the station map onto the cross-section plane.
      if (stakeoutLoc.Is3d())
      {
        NLLocation stakeXSecLoc;
        if (this.WorkingXSection.XSectionPlane.MapPointOntoXSection(stakeoutLoc, out stakeXSecLoc))
        {
          NLLocation stationXSecLoc;
          if (this.WorkingXSection.XSectionPlane.MapPointOntoXSection(this.WorkingStation.Point, out stationXSecLoc))
          {
            MapPoint stakePointObject = this.CreatePlanMapPointObject(stakeXSecLoc, Color.LightGreen, true, UI);
            mapObjectList.Add(stakePointObject);
            MapPoint stationPointObject = this.CreatePlanMapPointObject(stationXSecLoc, Color.Red, false, UI);
            mapObjectList.Add(stationPointObject);
            if (this.DefinedOffset != null && this.DefinedOffset.OffsetType == RoadStakeOffsetType.VOffset)
            {
              // For a vertical offset the path is drawn as an L through a corner at the station's
              // cross-section x and the stake's height. For example, stake (3, 101) and station
              // (0, 100) give corner (0, 101).
              NLLocation cornerLoc = new NLLocation(stationXSecLoc.x, stakeXSecLoc.y);
              MapLine levelLine = this.CreateMapLineObject(stakeXSecLoc, cornerLoc, Color.Red, true, UI.GetMapPenWidth(UIMapPenWidth.Thickest));
              mapObjectList.Add(levelLine);
              MapLine mapLine = this.CreateMapLineObject(cornerLoc, stationXSecLoc, Color.Red, true, UI.GetMapPenWidth(UIMapPenWidth.Thickest));
              mapObjectList.Add(mapLine);
            }
            else
            {
              MapLine mapLine = this.CreateMapLineObject(stakeXSecLoc, stationXSecLoc, Color.Red, true, UI.GetMapPenWidth(UIMapPenWidth.Thickest));
              mapObjectList.Add(mapLine);
            }
          }
        }
      }
      return mapObjectList;
    }

    /// <summary>
    /// Marks only the given cross-section's own station location, in red, and returns an empty list
    /// when that location is not 3D or cannot be mapped.
    /// </summary>
    protected override List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCXSection xsection, IGCUIFactory UI)
    {
      List<IMapObject> mapObjectList = new List<IMapObject>();
      if (xsection != null && xsection.StationLoc.Is3d())
      {
        NLLocation outCoord;
        if (xsection.XSectionPlane.MapPointOntoXSection(xsection.StationLoc, out outCoord))
        {
          MapPoint pointObject = this.CreateXSectionMapPointObject(outCoord, Color.Red, false, UI);
          mapObjectList.Add(pointObject);
        }
      }
      return mapObjectList;
    }

    public override NLLocation GetStakeoutLoc(NLLocation gpsLoc, StakeIntervalMode eMode)
    {
      // An invalid location is returned instead of null, so callers test it with IsValid or Is3d.
      if (this.WorkingXSection == null || this.WorkingStation == null)
        return NLLocation.GetInvalidLoc();
      NLLocation point = this.WorkingStation.Point;
      if (this.DefinedElevation != null && this.DefinedElevation.Entered)
      {
        // Keeps the station's plan position and sets the height to the entered elevation plus
        // subgrade. For example, elevation 100.0 with subgrade 0.2 gives z 100.2.
        point = new NLLocation(this.WorkingStation.Point.x, this.WorkingStation.Point.y, this.DefinedElevation.Elevation + StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue);
      }
      // The interval mode uses the fixed horizontal offset; any other mode takes the offset from
      // the GPS position's cross-section x.
      if (eMode == StakeIntervalMode.StakeoutInterval)
      {
        if (this.DefinedOffset != null)
          point = point.Traverse2D(this.WorkingStationAzimuth, this.DefinedOffset.FixedHorizontalOffset);
      }
      else
      {
        NLLocation outCoord;
        // In this mode the horizontal offset comes from the GPS position, so a missing or
        // unmappable GPS location yields an invalid stake point.
        if (gpsLoc == null || !this.WorkingXSection.XSectionPlane.MapPointOntoXSection(gpsLoc, out outCoord))
          return NLLocation.GetInvalidLoc();
        point = point.Traverse2D(this.WorkingStationAzimuth, outCoord.x);
      }
      // With no offset object the station-based point is the stake point.
      if (this.DefinedOffset == null)
        return point;
      switch (this.DefinedOffset.OffsetType)
      {
        case RoadStakeOffsetType.Simple:
          break;
        case RoadStakeOffsetType.Slope:
          // Both the station and the horizontally offset point are moved into cross-section
          // coordinates, where x is the across-road distance and y is the height.
          NLLocation stationXSecLoc;
          if (!this.WorkingXSection.XSectionPlane.MapPointOntoXSection(this.WorkingStation.Point, out stationXSecLoc))
            return NLLocation.GetInvalidLoc();
          NLLocation offsetXSecLoc;
          if (!this.WorkingXSection.XSectionPlane.MapPointOntoXSection(point, out offsetXSecLoc))
            return NLLocation.GetInvalidLoc();
          double radians = NLMath.SlopeToRad((this.DefinedOffset as SlopeBasedRoadStakeOffsetObject).Slope);
          // A negative x means the offset point is on the other side of the station, so the slope
          // direction is mirrored. For example, 0.3 rad becomes π − 0.3 ≈ 2.84 rad, wrapped by
          // Mod2PI.
          if (offsetXSecLoc.x < 0.0)
            radians = NLMath.Mod2PI(Math.PI - radians);
          NLLocation intersect;
          // Intersects the slope line from the station with a vertical line (π/2) through the
          // offset point. This gives the height where the slope meets that offset, which is then
          // mapped back onto the map.
          if (!NLMath.LineXLine(stationXSecLoc, radians, offsetXSecLoc, Math.PI / 2.0, out intersect))
            return NLLocation.GetInvalidLoc();
          if (!this.WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(intersect, out point))
            return NLLocation.GetInvalidLoc();
          break;
        case RoadStakeOffsetType.VOffset:
          // Only the height changes. For example, z 100.0 with VOffset 0.5 gives 100.5.
          point = new NLLocation(point.x, point.y, point.z + (this.DefinedOffset as VOffsetBasedRoadStakeOffsetObject).VOffset);
          break;
      }
      return point;
    }
  }
}
