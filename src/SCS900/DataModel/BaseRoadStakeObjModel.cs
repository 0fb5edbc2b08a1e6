/*
 * Provides the shared base for road stakeout models that work on one cross-section at a time, held
 * as a working station, azimuth and cross-section. Its helpers hit-test and step through the
 * points and segments of that section's polylines, draw the section and its slopes as map objects,
 * and build point-to-point storyboard reports. Derived classes supply selection, validity checks
 * and cross-section drawing through the abstract members. Most plan, cross-section and report
 * entry points first check that the globally selected road station equals WorkingStation.Station,
 * so the working section must be set before they are used. Staking from a stored point can replace
 * the working section with one rebuilt from that point's attributes.
 */
namespace Brimeto.SCS900.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Data.ProData;
    using Brimeto.SCS900.Map;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Framework.Converter;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    /// <summary>
    /// Derived models implement the abstract selection, validity and cross-section drawing members,
    /// and may override the empty selection hooks and GetSelectablePointList.
    /// </summary>
    public abstract class BaseRoadStakeObjModel : BaseStakeoutModel, IPositionMapModel, IStakeoutModel, IStakeoutRoadModel
    {
        /// <summary>
        /// Starts as the invalid station point and is protected so derived classes can write it
        /// directly. Its Station value is copied into the measured station/offset attribute by
        /// GenerateStakePtAttributes(measuredLoc, stakeLocation).
        /// </summary>
        protected StationPoint m_MeasuredStation = StationPoint.InvalidStationPoint;
        /// <summary>
        /// Starts as the missing-double sentinel and is written unchanged into the measured
        /// station/offset attribute, so it stays missing until a caller sets MeasuredStationOffset.
        /// </summary>
        private double measuredStationOffset = NLConstants.NL_MISSING_DOUBLE;
        /// <summary>
        /// The three working fields are always changed together: by the constructor, by
        /// UpdateCrossSection and by SetWorkingXSectionFromPoint.
        /// </summary>
        private StationPoint workingStation;
        private IGCXSection workingXSection;
        private double workingStationAzimuth;

        //////////////////////////////////////////////////////////////////
        // Constructor
        //////////////////////////////////////////////////////////////////
        public BaseRoadStakeObjModel(IGCXSection xsection)
        {
            // A null section leaves WorkingStation and WorkingXSection null and the azimuth
            // missing. The hit-test, navigation, station-gated and report methods read these, so a
            // section must be supplied through UpdateCrossSection before they are called.
            if (xsection != null)
            {
                // The station point pairs the section's plan location with its station value, and
                // is the value the station gates compare against the selected road station.
                WorkingStation = new StationPoint(xsection.StationLoc, xsection.Station);
                WorkingStationAzimuth = xsection.PlanAzimuth;
                WorkingXSection = xsection;
            }
            else
            {
                WorkingStation = null;
                WorkingXSection = null;
                WorkingStationAzimuth = NLConstants.NL_MISSING_DOUBLE;
            }
        }

        /// <summary>
        /// Setters are protected so only this class and derived models can move the working
        /// section; outside callers go through UpdateCrossSection.
        /// </summary>
        public StationPoint WorkingStation { get => workingStation; protected set => workingStation = value; }

        public IGCXSection WorkingXSection { get => workingXSection; protected set => workingXSection = value; }

        public double WorkingStationAzimuth { get => workingStationAzimuth; protected set => workingStationAzimuth = value; }

        //////////////////////////////////////////////////////////////////
        // Public Properties
        //////////////////////////////////////////////////////////////////
        public StationPoint MeasuredStation
        {
            get => m_MeasuredStation;
            set => m_MeasuredStation = value;
        }

        /// <summary>
        /// Public setter; whatever value is here when a measured stake report is generated is
        /// stored as the offset of the measured station/offset attribute.
        /// </summary>
        public double MeasuredStationOffset { get => measuredStationOffset; set => measuredStationOffset = value; }

        //////////////////////////////////////////////////////////////////
        // Abstract Methods
        //////////////////////////////////////////////////////////////////
        public abstract void SelectObjectOnNewMousePosition(NLLocation loc, SelectionRoadObjType type, double dSearchRadius);

        /// <summary>
        /// Selection stepping for the given object type; derived classes may build it on the
        /// protected GetPrevious/GetNext helpers below.
        /// </summary>
        public abstract void SelectPreviousObject(SelectionRoadObjType type);

        public abstract void SelectNextObject(SelectionRoadObjType type);

        /// <summary>
        /// Gates IsPointStakeable: a false result makes every GPS location unstakeable.
        /// </summary>
        public abstract bool IsObjectValid();

        public abstract bool IsObjectValid(SelectionRoadObjType type);

        /// <summary>
        /// Called by UpdateCrossSection before the working fields change, so WorkingXSection still
        /// holds the old section when this runs.
        /// </summary>
        protected abstract void UpdateSelectedObjects(IGCXSection newXSection);

        /// <summary>
        /// Reached only through CreateNewStakeoutRoadModel, which has already rejected a null
        /// section.
        /// </summary>
        protected abstract IStakeoutRoadModel CreateRoadModel(IGCXSection newXSection);

        protected abstract bool CreateRoadObjects(IGCXSection newXSection, ref IStakeoutRoadModel newModel);

        /// <summary>
        /// Draws the working section; reached through the station-gated GetXSectionMapObjects
        /// overloads.
        /// </summary>
        protected abstract List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection);

        /// <summary>
        /// Draws an explicitly given section; reached through GetXSectionMapObjects(gpsLoc,
        /// xsection, UI), which applies no station gate.
        /// </summary>
        protected abstract List<IMapObject> CreateXSecObjects(NLLocation gpsLoc, IGCXSection xsection, IGCUIFactory UI);

        //////////////////////////////////////////////////////////////////
        // Public Methods
        //////////////////////////////////////////////////////////////////
        public IGCPoint GetClosestPoint(NLLocation loc, double dSearchRadius, bool bFromBasePolylines)
        {
            // Returns the visible polyline vertex nearest to loc, where loc is already in
            // cross-section plane coordinates. Each vertex is mapped onto the plane and measured
            // against loc. A vertex must be strictly inside the radius, but a tie with the best so
            // far replaces it, so among equal distances the last vertex seen wins. Example: radius
            // 1.0 with vertices at 0.4, 0.4 and 1.0: the second 0.4 vertex is returned and the 1.0
            // vertex is excluded. Returns null when nothing is within range.
            IGCPoint gcPoint = null;
            double dSearchMinDistance = double.MaxValue;
            double dPolylineDistance = double.MaxValue;
            IGCPoint gcTestPt;
            NLLocation locXSPt;
            int iXSPtCount;

            IEnumerable<IGCPolyline> polylines;
            // Base polylines and the ordinary polylines are separate sets on the section; the flag
            // selects which one is searched.
            if (bFromBasePolylines)
                polylines = WorkingXSection.GetBasePolylines();
            else
                polylines = WorkingXSection.GetPolylines();

            foreach (IGCPolyline igcPolyLine in polylines)
            {
                for (iXSPtCount = 0; iXSPtCount < igcPolyLine.PointCount; iXSPtCount++)
                {
                    gcTestPt = igcPolyLine.GetPoint(iXSPtCount);

                    if (!gcTestPt.IsVisible())
                        continue;

                    // Vertices that cannot be projected onto the section plane cannot be compared
                    // with loc and are skipped.
                    if (WorkingXSection.XSectionPlane.MapPointOntoXSection(gcTestPt.Location, out locXSPt) == false)
                        continue;

                    dPolylineDistance = locXSPt.Inverse(loc);

                    if (dPolylineDistance < dSearchRadius && dPolylineDistance <= dSearchMinDistance)
                    {
                        // Select this point
                        gcPoint = igcPolyLine.GetPoint(iXSPtCount);
                        dSearchMinDistance = dPolylineDistance;
                    }
                }
            }

            return gcPoint;
        }

        /// <summary>
        /// Returns the segment of the working section's ordinary polylines whose projected line
        /// lies nearest loc, within the radius, with ties going to the last segment seen. A quick
        /// box test around each segment rejects far candidates before the point-to-line distance is
        /// computed. Null segments and segments with an endpoint that cannot be projected are
        /// skipped. Returns null when none qualifies.
        /// </summary>
        public IGCSegment GetClosestSegment(NLLocation loc, double dSearchRadius)
        {
            double dSearchMinDistance = double.MaxValue;
            double dDistance;
            IGCSegment closestGCSeg = null;
            IGCSegment gcSeg;
            NLLocation locXSPt1, locXSPt2;
            int i;

            foreach (IGCPolyline igcPolyLine in WorkingXSection.GetPolylines())
            {
                for (i = 0; i < igcPolyLine.SegmentCount; i++)
                {
                    gcSeg = igcPolyLine.GetSegment(i);
                    if (gcSeg == null)
                        continue;

                    if (WorkingXSection.XSectionPlane.MapPointOntoXSection(gcSeg.Point1.Location, out locXSPt1) == true &&
                        WorkingXSection.XSectionPlane.MapPointOntoXSection(gcSeg.Point2.Location, out locXSPt2) == true)
                    {
                        // The inflated box around the two projected endpoints keeps a point that
                        // lies along the line's direction, far past a segment end, from matching
                        // that segment.
                        if (IsLocInExtents(loc, locXSPt1, locXSPt2, dSearchRadius) == false)// not within bounds
                            continue;

                        dDistance = NLMath.DistanceFromLineToPoint2D(locXSPt1, locXSPt2, loc);
                        if ((dDistance < dSearchRadius) && (dDistance <= dSearchMinDistance))
                        {
                            closestGCSeg = gcSeg;
                            dSearchMinDistance = dDistance;
                        }
                    }
                }
            }

            return closestGCSeg;
        }

        /// <summary>
        /// With no current point, returns the first visible vertex in polyline order, or null.
        /// Otherwise the vertices are flattened into one list and the current point is found there,
        /// then the search moves backwards and wraps from the start to the end. It skips hidden
        /// vertices and returns null if it comes back round to the current entry. Example: list A
        /// (visible), B (hidden), C (visible); from C it returns A, and from A it wraps to C.
        /// </summary>
        protected IGCPoint GetPreviousPoint(IGCPoint currentPt, bool bUseBasePolylines)
        {
            int j, k; // count

            if (currentPt == null)
            {
                IEnumerable<IGCPolyline> polylines;

                if (bUseBasePolylines)
                    polylines = WorkingXSection.GetBasePolylines();
                else
                    polylines = WorkingXSection.GetPolylines();

                foreach (IGCPolyline igcPolyLine in polylines)
                {
                    j = 0;

                    while (j < igcPolyLine.PointCount)
                    {
                        if (igcPolyLine.GetPoint(j).IsVisible())
                            return igcPolyLine.GetPoint(j);
                        j++;
                    }
                }

                return null;
            }

            // The list spans all chosen polylines, so stepping moves across polyline boundaries as
            // if they were one chain.
            List<IGCPoint> ptList = new List<IGCPoint>();
            {
                IEnumerable<IGCPolyline> polylines;

                if (bUseBasePolylines)
                    polylines = WorkingXSection.GetBasePolylines();
                else
                    polylines = WorkingXSection.GetPolylines();

                foreach (IGCPolyline igcPolyLine in polylines)
                {
                    k = 0;
                    while (k < igcPolyLine.PointCount)
                    {
                        // Drops a vertex whose location equals the last one added, so a vertex
                        // shared by the end of one polyline and the start of the next appears
                        // once. Only adjacent repeats are removed.
                        if ((!ptList.Any() || ptList[ptList.Count - 1].Location.IsEqual(igcPolyLine.GetPoint(k).Location) == false))
                            ptList.Add(igcPolyLine.GetPoint(k));
                        k++;
                    }
                }
            }

            j = 0;
            if (j < ptList.Count)
            {
                do
                {
                    // The current point is located by the first entry whose Location compares ==
                    // to its own, not by object identity.
                    if (currentPt.Location == ptList[j].Location)
                    {
                        k = (j == 0) ? ptList.Count - 1 : j - 1;
                        while (!ptList[k].IsVisible() && k != j)
                        {
                            k = (k == 0) ? ptList.Count - 1 : k - 1;
                        }
                        // Every other vertex is hidden, so there is nothing to step to.
                        if (k == j)
                            return null;

                        return ptList[k];
                    }
                    j++;
                } while (j < ptList.Count);
            }

            return null; // failed
        }

        /// <summary>
        /// Steps to the previous segment inside the same polyline, wrapping from the first segment
        /// to that polyline's last. A null current segment yields the first segment of the first
        /// polyline. A segment that is not found by == in any polyline yields null.
        /// </summary>
        protected IGCSegment GetPreviousSegment(IGCSegment currentSeg)
        {
            int j;

            if (currentSeg == null)
            {
                var poly = WorkingXSection.GetPolylines().ElementAt(0);
                return poly.GetSegment(0);
            }

            foreach (IGCPolyline igcPolyLine in WorkingXSection.GetPolylines())
            {
                j = 0;
                while (j < igcPolyLine.SegmentCount)
                {
                    if (currentSeg == igcPolyLine.GetSegment(j))
                    {
                        int k = ((j == 0) ? igcPolyLine.SegmentCount - 1 : j - 1);

                        return igcPolyLine.GetSegment(k);
                    }
                    j++;
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of GetPreviousPoint. With no current point it returns the last visible vertex,
        /// scanning polylines and their points from the end. So from nothing, Previous starts at
        /// the first vertex and Next at the last.
        /// </summary>
        protected IGCPoint GetNextPoint(IGCPoint currentPt, bool bUseBasePolylines)
        {
            int j; // count
            int k; // Iterator

            if (currentPt == null)
            {
                IEnumerable<IGCPolyline> polylines;
                if (bUseBasePolylines)
                    polylines = WorkingXSection.GetBasePolylines().Reverse();
                else
                    polylines = WorkingXSection.GetPolylines().Reverse();

                foreach (IGCPolyline igcPolyLine in polylines)
                {
                    for (k = igcPolyLine.PointCount - 1; k >= 0; k--)
                    {
                        if (igcPolyLine.GetPoint(k).IsVisible() == true)
                        {
                            return igcPolyLine.GetPoint(k);
                        }
                    }
                }

                return null;
            }

            List<IGCPoint> ptList = new List<IGCPoint>();
            {
                IEnumerable<IGCPolyline> polylines;
                if (bUseBasePolylines)
                    polylines = WorkingXSection.GetBasePolylines();
                else
                    polylines = WorkingXSection.GetPolylines();

                foreach (IGCPolyline igcPolyLine in polylines)
                {
                    k = 0;
                    while (k < igcPolyLine.PointCount)
                    {
                        // Exclude duplicate points
                        if ((!ptList.Any() || ptList[ptList.Count - 1].Location.IsEqual(igcPolyLine.GetPoint(k).Location) == false))
                            ptList.Add(igcPolyLine.GetPoint(k));
                        k++;
                    }
                }
            }

            j = 0;
            if (j < ptList.Count)
            {
                do
                {
                    if (currentPt.Location == ptList[j].Location)
                    {
                        // Find next point
                        k = (j + 1) % ptList.Count;
                        for (; !ptList[k].IsVisible() && k != j; k = (k + 1) % ptList.Count)
                        {
                        }
                        if (k == j)
                            return null;

                        return ptList[k];
                    }
                    j++;
                } while (j < ptList.Count);
            }

            return null; // failed
        }

        /// <summary>
        /// Steps to the next segment inside the same polyline, wrapping from the last segment to
        /// that polyline's first. A null current segment yields the last segment of the last
        /// polyline.
        /// </summary>
        protected IGCSegment GetNextSegment(IGCSegment currentSeg)
        {
            int j, k;

            if (currentSeg == null)
            {
                IGCPolyline poly = WorkingXSection.GetPolylines().Last();
                if (poly != null)
                    return poly.GetSegment(poly.SegmentCount - 1);
                else
                    return null;
            }

            foreach (IGCPolyline igcPolyLine in WorkingXSection.GetPolylines())
            {
                j = 0;
                while (j < igcPolyLine.SegmentCount)
                {
                    if (currentSeg == igcPolyLine.GetSegment(j))
                    {
                        k = (j + 1) % igcPolyLine.SegmentCount;
                        return igcPolyLine.GetSegment(k);
                    }
                    j++;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the segment that ends at the given vertex, compared by object identity. If the
        /// vertex starts the first segment of a polyline, the step goes to the last segment of the
        /// previous polyline. That happens only when that segment ends on the very same vertex
        /// object. For the first polyline, or for an unconnected start, the result is null. Null
        /// inputs also give null.
        /// </summary>
        protected IGCSegment GetPreviousSegment(IGCPoint point, IGCXSection xsection)
        {
            if (point == null || xsection == null)
                return null;

            List<IGCPolyline> Polylines = xsection.GetPolylines().ToList();
            for (int i = 0; i < Polylines.Count; ++i)
            {
                IGCPolyline igcPolyLine = Polylines[i];

                for (int j = 0; j < igcPolyLine.SegmentCount; ++j)
                {
                    // Because the Point1 test is limited to the first segment, an interior vertex
                    // is matched through the Point2 test of the segment before it.
                    if (point == igcPolyLine.GetSegment(j).Point1 && j == 0)
                    {
                        if (igcPolyLine == Polylines.First())
                            return null;

                        if (point != Polylines[i - 1].GetSegment(Polylines[i - 1].SegmentCount - 1).Point2)
                            return null;

                        return Polylines[i - 1].GetSegment(Polylines[i - 1].SegmentCount - 1);
                    }
                    else if (point == igcPolyLine.GetSegment(j).Point2)
                        return igcPolyLine.GetSegment(j);
                }
            }
            return null;
        }

        /// <summary>
        /// Navigation over the working section; throws nothing extra, and returns null when there
        /// is no working section.
        /// </summary>
        public IGCSegment GetPreviousSegment(IGCPoint point)
        {
            return GetPreviousSegment(point, WorkingXSection);
        }

        /// <summary>
        /// Returns the segment that starts at the given vertex. A vertex found as Point2 of segment
        /// j gives segment j+1. At a polyline's last segment, the step continues into the next
        /// polyline only if that polyline's first segment starts on the same vertex object;
        /// otherwise the result is null.
        /// </summary>
        protected IGCSegment GetNextSegment(IGCPoint point, IGCXSection xsection)
        {
            if (point == null || xsection == null)
                return null;

            List<IGCPolyline> Polylines = xsection.GetPolylines().ToList();
            for (int i = 0; i < Polylines.Count; ++i)
            {
                IGCPolyline igcPolyLine = Polylines[i];

                for (int j = 0; j < igcPolyLine.SegmentCount; ++j)
                {
                    if (point == igcPolyLine.GetSegment(j).Point1)
                        return igcPolyLine.GetSegment(j);
                    else if (point == igcPolyLine.GetSegment(j).Point2)
                    {
                        if (j == igcPolyLine.SegmentCount - 1)
                        {
                            if (igcPolyLine == Polylines.Last())
                                return null;

                            if (point != Polylines[i + 1].GetSegment(0).Point1)
                                return null;

                            return Polylines[i + 1].GetSegment(0);
                        }

                        return igcPolyLine.GetSegment(j + 1);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Forward counterpart of GetPreviousSegment(point) on the working section.
        /// </summary>
        public IGCSegment GetNextSegment(IGCPoint point)
        {
            return GetNextSegment(point, WorkingXSection);
        }

        /// <summary>
        /// Builds the bounding box of the two endpoints and grows it by amounts that depend on the
        /// segment's direction. The direction is folded with modPIHalf and used as a fraction f of
        /// π/2: the first inflation is f·r and the second is (1−f)·r. Example: r = 3 and a
        /// direction of π/6 gives f = 1/3, so the inflations are 1 and 2. A direction of 0 makes
        /// the first value 0, which is then replaced by r, so both become r.
        /// </summary>
        private bool IsLocInExtents(NLLocation loc, NLLocation pt1, NLLocation pt2, double searchRadius)
        {
            double distancePoint1 = 0;
            double distancePoint2 = 0;

            double dAngle;
            pt1.Inverse(pt2, out dAngle);

            dAngle = NLMath.modPIHalf(Math.Abs(dAngle));

            distancePoint1 = ((dAngle / (Math.PI / 2)) * searchRadius);
            distancePoint2 = ((1 - (dAngle / (Math.PI / 2))) * searchRadius);

            // Without this, a segment in the zero direction would get no growth on the first
            // inflation axis, and points just beside it would fall outside the box.
            if (distancePoint1 == 0)
            {
                distancePoint1 = searchRadius;
            }

            NLExtents extents = new NLExtents();

            extents.AddPoint(pt1);

            extents.AddPoint(pt2);

            extents.InflateExtents(distancePoint1, distancePoint2);

            return extents.IsPointWithinExtents(loc);
        }

        /// <summary>
        /// Returns every visible vertex of the chosen polylines in order. Unlike the stepping
        /// helpers it does not merge repeated locations, so a vertex shared between polylines can
        /// appear twice. Derived classes may override it to filter by type or to adjust selectedPt.
        /// </summary>
        public virtual List<IGCPoint> GetSelectablePointList(SelectionRoadObjType type, ref IGCPoint selectedPt, bool bUseBasePolyline)
        {
            int j;
            List<IGCPoint> ptList = new List<IGCPoint>();
            {
                IEnumerable<IGCPolyline> polylines;
                if (bUseBasePolyline)
                    polylines = WorkingXSection.GetBasePolylines();
                else
                    polylines = WorkingXSection.GetPolylines();

                foreach (IGCPolyline igcPolyLine in polylines)
                {
                    j = 0;

                    while (j < igcPolyLine.PointCount)
                    {
                        if (igcPolyLine.GetPoint(j).IsVisible() == true)
                        {
                            {
                                ptList.Add(igcPolyLine.GetPoint(j));
                            }
                        }
                        j++;
                    }
                }
                return ptList;
            }
        }

        /// <summary>
        /// The order matters: derived selection is updated while the old section is still current,
        /// and only then are the station, section and azimuth replaced. newXSection must not be
        /// null, since its properties are read directly.
        /// </summary>
        public virtual void UpdateCrossSection(IGCXSection newXSection)
        {
            UpdateSelectedObjects(newXSection);
            WorkingStation = new StationPoint(newXSection.StationLoc, newXSection.Station);
            WorkingXSection = newXSection;
            WorkingStationAzimuth = newXSection.PlanAzimuth;
        }

        /// <summary>
        /// Empty in the base; derived models override these hooks to clear or set their own
        /// selection.
        /// </summary>
        public virtual void ClearSelectedObj()
        { }                                // Unelect Selected Objects

        public virtual void SetSelectedPointFromList(IGCPoint point, SelectionRoadObjType type)
        { }

        /// <summary>
        /// Default plan drawing is the working section's polylines; derived classes may override to
        /// add their selection.
        /// </summary>
        protected virtual List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            return CreateXSectionPolylineObjects(gpsLoc, UI, WorkingXSection);
        }

        /// <summary>
        /// For each polyline, a line is drawn between each pair of neighbouring vertices only when
        /// both are visible. Each visible vertex gets one point marker: the first vertex when j is
        /// 1, and every later vertex as it becomes the current one. A polyline with fewer than two
        /// vertices adds nothing. A null section gives an empty list, and null objects from the
        /// factories are left out.
        /// </summary>
        private List<IMapObject> CreateXSectionPolylineObjects(NLLocation gpsLoc, IGCUIFactory UI, IGCXSection xsection)
        {
            IGCPoint gcPoint;
            NLLocation locEndPt1;
            NLLocation locEndPt2;
            MapLine mapLineObj;
            MapPoint mapXSecPtObj;

            int j;

            List<IMapObject> mapObjectList = new List<IMapObject>();

            if (xsection != null)
            {
                foreach (IGCPolyline igcPolyLine in xsection.GetPolylines())
                {
                    for (j = 1; j < igcPolyLine.PointCount; j++)
                    {
                        gcPoint = igcPolyLine.GetPoint(j);

                        locEndPt1 =
                            igcPolyLine.GetPoint(j - 1)
                                .Location;
                        locEndPt2 = gcPoint.Location;


                        if (igcPolyLine.GetPoint(j - 1).IsVisible() && gcPoint.IsVisible())
                        {
                            mapLineObj =
                                CreateMapLineObject(locEndPt1, locEndPt2, Color.DarkMagenta, true, UI.GetMapPenWidth(UIMapPenWidth.WEDGE_2));
                            if (mapLineObj != null)
                            {
                                mapObjectList.Add(mapLineObj);
                            }
                        }

                        if (j == 1)
                        {
                            if (igcPolyLine.GetPoint(j - 1).IsVisible())
                            {
                                mapXSecPtObj = CreatePointObject(locEndPt1,
                                                                 null, Color.DarkMagenta,
                                                                 false, UI.GetMapPenWidth(UIMapPenWidth.END_VW_1), UI.GetMapPenWidth(UIMapPenWidth.END_VW_2));
                                if (mapXSecPtObj != null)
                                {
                                    mapObjectList.Add(mapXSecPtObj);
                                }
                            }
                        }

                        if (gcPoint.IsVisible())
                        {
                            mapXSecPtObj = CreatePointObject(gcPoint.Location,
                                                             null, Color.DarkMagenta,
                                                             false, UI.GetMapPenWidth(UIMapPenWidth.END_VW_1), UI.GetMapPenWidth(UIMapPenWidth.END_VW_2));
                            if (mapXSecPtObj != null)
                            {
                                mapObjectList.Add(mapXSecPtObj);
                            }
                        }
                    }
                }
            }
            return mapObjectList;
        }

        // For Tempory Points
        private void SetWorkingXSectionFromPoint(IGCPoint newPoint)
        {
            IDesignSurface designSurface = SCS900ShapeObjectDB.Instance.GetDesignSurface();
            if (designSurface != null && designSurface.IsRoad())
            {
                IGCAlignment newAlignment = SCS900ShapeObjectDB.Instance.GetWorkingAlignment();
                if (newAlignment != null && newAlignment.PolyLine.Type == PolylineType.Alignment)
                {
                    object oRefLineInfo;
                    if ((oRefLineInfo = newPoint[PointAttributes.ReferenceLineInfo]) == null)
                        return;

                    // The attribute values are cast directly, so each must hold the JOB_ structure
                    // named here.
                    JOB_REFERENCE_LINE_INFO refLineInfo = (JOB_REFERENCE_LINE_INFO)oRefLineInfo;

                    object oDesignSurfaceInfo;
                    if ((oDesignSurfaceInfo = newPoint[PointAttributes.DesignSurfaceInfo]) == null)
                        return;

                    JOB_DESIGN_SURFACE_INFO designSurfaceInfo = (JOB_DESIGN_SURFACE_INFO)oDesignSurfaceInfo;

                    object oStationOffset;
                    if ((oStationOffset = newPoint[PointAttributes.DesignStationOffset]) == null)
                        return;
                    var designStationOffset = (JOB_STATIONOFFSET)oStationOffset;
                    IGCXSection xsection = null;
                    if (!string.IsNullOrEmpty(designSurfaceInfo.wzDesignName) && !string.IsNullOrEmpty(designSurface.GetDesignName())
                        && designSurfaceInfo.wzDesignName == designSurface.GetDesignName()
                        && !string.IsNullOrEmpty(refLineInfo.wzLineName) && !string.IsNullOrEmpty(newAlignment.FullName)
                        && refLineInfo.wzLineName == newAlignment.FullName)
                    {
                        // The section is looked up by station value alone, so the stored offset of
                        // the design station/offset attribute plays no part.
                        xsection = newAlignment.GetXSection(new StationPoint(null, designStationOffset.dStation));

                        if (xsection == null)
                            return;

                        // A non-zero design offset means the point was staked on an offset
                        // surface, so the section is rebuilt offset vertically or horizontally to
                        // match how it was stored.
                        if (designSurfaceInfo.dDesignOffset != 0)
                            xsection = xsection.CreateGradeOffsetXSection(designSurfaceInfo.dDesignOffset, (designSurfaceInfo.eDesignOffsetType == jobDesignOffsetType.JOB_OFFSET_TYPE_VERTICAL) ? ShapeOffsetType.VERTICAL : ShapeOffsetType.HORIZONTAL);

                        WorkingStation = new StationPoint(xsection.StationLoc, xsection.Station);
                        WorkingStationAzimuth = xsection.PlanAzimuth;

                        WorkingXSection = xsection;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the design and measured station/offset attributes from the stored point onto the
        /// staked-point attributes when present, then switches the working section to the point's
        /// own. In GenerateReport(IGCPoint) this runs before the report items and diagram are
        /// built, so those use the point's section.
        /// </summary>
        protected override void GenerateStakePtAttributes(IGCPoint stkPoint)
        {
            base.GenerateStakePtAttributes(stkPoint);
            if (stkPoint[PointAttributes.DesignStationOffset] != null)
                SetStakedPtAttribute(PointAttributes.DesignStationOffset,
                                             stkPoint[PointAttributes.DesignStationOffset]);

            if (stkPoint[PointAttributes.MeasuredStationOffset] != null)
                SetStakedPtAttribute(PointAttributes.MeasuredStationOffset,
                                             stkPoint[PointAttributes.MeasuredStationOffset]);

            SetWorkingXSectionFromPoint(stkPoint);
        }

        /// <summary>
        /// Records the live measurement as a station/offset pair made of MeasuredStation.Station
        /// and MeasuredStationOffset, written as they stand even if still missing.
        /// </summary>
        protected override void GenerateStakePtAttributes(NLLocation measuredLoc, NLLocation stakeLocation)
        {
            base.GenerateStakePtAttributes(measuredLoc, stakeLocation);

            JOB_STATIONOFFSET jobStationOffset = new JOB_STATIONOFFSET();
            jobStationOffset.dStation = MeasuredStation.Station;
            jobStationOffset.dOffset = MeasuredStationOffset;
            SetStakedPtAttribute(PointAttributes.MeasuredStationOffset,
                                             jobStationOffset);
        }

        // Create a storyboard report
        protected virtual ReportGroupItem GetStoryBoardReport(IGCPoint startPoint, NLSmartString startPtDisplayName, uint displayOp)
        {
            NLSmartString title = SCS900Strings.Lbl_CrossSectionStoryboard;
            if (displayOp == (uint)StakeReportType.StakeFeatureSBReport)
                title = SCS900Strings.Lbl_FeatureStoryboard;



            ReportGroupItem reportGrpItem = new ReportGroupItem(displayOp, title, null);

            IGCPoint prevPoint = startPoint;
            if (prevPoint == null)
            {
                return reportGrpItem;
            }

            NLSmartString curPtDisplayName = startPtDisplayName;
            // Staked-point storyboards pass the name through the report formatter; an empty result
            // becomes the missing-string placeholder.
            if (displayOp == (uint)StakeReportType.StakedPointSBReport)
                curPtDisplayName = Formatters.Instance.GetStringFormatter(StringFormatTypes.STAKEOUT_REPORT_GB_FORMAT).ToString(startPtDisplayName);
            if (curPtDisplayName.IsEmpty())
            {
                curPtDisplayName = NLConstants.NL_MISSING_SMARTSTRING;
            }

            NLLocation locOnXSecPlane;
            // A valid location is projected onto the section. Otherwise, when the elevation is
            // valid and x is set, x is taken as the section offset and z as elevation. That pair
            // is mapped back to plan, and a temporary named point replaces the start so later legs
            // measure from a real plan location.
            if (startPoint.Location.IsValid())
            {
                if (!WorkingXSection.XSectionPlane.MapPointOntoXSection(startPoint.Location, out locOnXSecPlane))
                    return reportGrpItem;
            }
            else if (!startPoint.Location.IsVerticalValid())
                return reportGrpItem;
            else if (startPoint.Location.x == NLConstants.NL_MISSING_DOUBLE)
                return reportGrpItem;
            else
            {
                locOnXSecPlane = new NLLocation(startPoint.Location.x, startPoint.Location.z);

                if (WorkingXSection.XSectionPlane.MapXSectionPtOntoMap(locOnXSecPlane, out NLLocation locOnMap) == false)
                    return reportGrpItem;

                LocationPoint tempPt = new LocationPoint(locOnMap);
                tempPt.Name = prevPoint.Name;
                prevPoint = tempPt;
            }

            IDoubleFormatter dblFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STAKEOUT_REPORT_COORD_FORMAT);

            // A negative offset walks the polylines forward toward the centre line; a zero or
            // positive offset takes the else branch, which walks them in reverse.
            if (locOnXSecPlane.x < 0)
            {
                foreach (IGCPolyline poly in WorkingXSection.GetPolylines())
                {
                    for (int i = 0; i < poly.PointCount; ++i)
                    {
                        NLSmartString strToPtDisplayName;
                        double dSlopeDistance;

                        IGCPoint pt = poly.GetPoint(i);
                        // Identity and equal-location checks skip the start point itself and any
                        // vertex sitting on it.
                        if (pt == prevPoint)
                            continue;

                        if (pt.Location.IsEqual(prevPoint.Location))
                        {
                            // Skip duplicate points
                            continue;
                        }

                        WorkingXSection.XSectionPlane.MapPointOntoXSection(prevPoint.Location, out NLLocation locPrevPt);

                        WorkingXSection.XSectionPlane.MapPointOntoXSection(pt.Location, out NLLocation locCurPt);

                        // Only vertices at or beyond the previous offset, in the walking
                        // direction, are kept, so the legs never step back.
                        if (locCurPt.x < locPrevPt.x)
                            continue;

                        if (NLMath.IsZeroDistance(locCurPt.Inverse(locPrevPt)))
                            continue;

                        // A vertex past the centre line by more than 0.0001 ends the scan of this
                        // polyline only; the outer loop still goes on to the next polyline.
                        // Example: start at x = −10 with vertices at −6, −3, 0 and 2 gives legs
                        // start→−6, −6→−3 and −3→centre line, and the vertex at 2 stops the scan.
                        if (locCurPt.x - 0 > 0.0001)
                            break;

                        // A vertex at zero offset is labelled as the centre line instead of by its
                        // own name.
                        if (NLMath.IsZeroDistance(locCurPt.x))
                            strToPtDisplayName = SCS900Strings.Item_CenterLine;
                        else
                        {
                            strToPtDisplayName =
                                Formatters.Instance.GetStringFormatter(StringFormatTypes.STAKEOUT_REPORT_GB_FORMAT).ToString(NLSmartString.FromFixedText(pt.Name));
                            if (strToPtDisplayName.IsEmpty())
                            {
                                strToPtDisplayName = NLConstants.NL_MISSING_SMARTSTRING;
                            }
                        }

                        Double vOffset = NLConstants.NL_MISSING_DOUBLE;
                        Double hOffset = NLConstants.NL_MISSING_DOUBLE;

                        // The horizontal offset is the value returned by Inverse; the vertical
                        // offset is filled only when both ends are 3D and otherwise stays missing.
                        hOffset = prevPoint.Location.Inverse(pt.Location, out double horizAzimuth, out double slopeDist, out double slope, out double deltaZ);

                        if (prevPoint.Location.Is3d() && pt.Location.Is3d())
                        {
                            vOffset = deltaZ;
                        }

                        double startGrade = WorkingXSection.GetSegmentSlope(prevPoint.Location, pt.Location, 0, out double endGrade);
                        prevPoint.Location.SlopeDistance(pt.Location, out dSlopeDistance);

                        ReportGroupItem reportGroupItem = new ReportGroupItem(0, SCS900Strings.Value_PtToPtFormat(curPtDisplayName, strToPtDisplayName), null);

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STAKEOUT_REPORT_COORD_FORMAT);
                        reportGroupItem.AddItem(SCS900Strings.Column_HorizOffset, dblFormatter.ToString(hOffset));

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STAKEOUT_REPORT_GRADE_FORMAT);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_VOffset, dblFormatter.ToString(vOffset));

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(startGrade));
                        reportGroupItem.AddItem(SCS900Strings.Slope_Prompt, dblFormatter.ToString(startGrade));

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STAKEOUT_REPORT_COORD_FORMAT);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_SlopeDistance, dblFormatter.ToString(dSlopeDistance));

                        reportGrpItem.AddItem(reportGroupItem);

                        // A feature storyboard measures every leg from the start point, so it does
                        // not move prevPoint forward. The other report types chain each leg from
                        // the vertex before it.
                        if (displayOp == (uint)StakeReportType.StakeFeatureSBReport)
                            continue;

                        prevPoint = pt;
                        curPtDisplayName = strToPtDisplayName;
                    }
                }
            }
            else
            {
                // Mirror of the branch above for a start at zero or positive offset: polylines and
                // vertices run in reverse, and the scan of a polyline ends once a vertex lies
                // below −0.0001.
                foreach (IGCPolyline poly in WorkingXSection.GetPolylines().Reverse())
                {
                    for (int i = poly.PointCount - 1; i >= 0; i--)
                    {
                        NLSmartString strToPtDisplayName;
                        double dSlopeDistance;

                        IGCPoint pt = poly.GetPoint(i);
                        if (pt == prevPoint)
                            continue;

                        if (pt.Location.IsEqual(prevPoint.Location))
                        {
                            // Skip duplicate points
                            continue;
                        }

                        WorkingXSection.XSectionPlane.MapPointOntoXSection(prevPoint.Location, out NLLocation locPrevPt);

                        WorkingXSection.XSectionPlane.MapPointOntoXSection(pt.Location, out NLLocation locCurPt);

                        if (locCurPt.x > locPrevPt.x)
                            continue;

                        if (NLMath.IsZeroDistance(locCurPt.Inverse(locPrevPt)))
                            continue;

                        if (locCurPt.x - 0 < -0.0001)
                            break;

                        if (NLMath.IsZeroDistance(locCurPt.x))
                            strToPtDisplayName = SCS900Strings.Item_CenterLine;
                        else
                        {
                            strToPtDisplayName =
                                Formatters.Instance.GetStringFormatter(StringFormatTypes.STAKEOUT_REPORT_GB_FORMAT).ToString(NLSmartString.FromFixedText(pt.Name));
                            if (strToPtDisplayName.IsEmpty())
                            {
                                strToPtDisplayName = NLConstants.NL_MISSING_SMARTSTRING;
                            }
                        }

                        Double vOffset = NLConstants.NL_MISSING_DOUBLE;
                        Double hOffset = NLConstants.NL_MISSING_DOUBLE;
                        hOffset = prevPoint.Location.Inverse(pt.Location, out double horizAzimuth, out double slopeDist, out double slope, out double deltaZ);

                        if (prevPoint.Location.Is3d() && pt.Location.Is3d())
                        {
                            vOffset = deltaZ;
                        }

                        double startGrade = WorkingXSection.GetSegmentSlope(prevPoint.Location, pt.Location, 0, out double endGrade);
                        prevPoint.Location.SlopeDistance(pt.Location, out dSlopeDistance);

                        ReportGroupItem reportGroupItem = new ReportGroupItem(0, SCS900Strings.Value_PtToPtFormat(curPtDisplayName, strToPtDisplayName), null);

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STAKEOUT_REPORT_COORD_FORMAT);
                        reportGroupItem.AddItem(SCS900Strings.Column_HorizOffset, dblFormatter.ToString(hOffset));

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STAKEOUT_REPORT_GRADE_FORMAT);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_VOffset, dblFormatter.ToString(vOffset));

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DisplaySlopeValueSettingsArgs.GetUserDisplayGradeFormatterType(startGrade));
                        reportGroupItem.AddItem(SCS900Strings.Slope_Prompt, dblFormatter.ToString(startGrade));

                        dblFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STAKEOUT_REPORT_COORD_FORMAT);
                        reportGroupItem.AddItem(SCS900Strings.Lbl_SlopeDistance, dblFormatter.ToString(dSlopeDistance));

                        reportGrpItem.AddItem(reportGroupItem);

                        if (displayOp == (uint)StakeReportType.StakeFeatureSBReport)
                            continue;

                        prevPoint = pt;
                        curPtDisplayName = strToPtDisplayName;
                    }
                }
            }
            return reportGrpItem;
        }

        /// <summary>
        /// Formats a station with the formatter of the selected road station setting, so it matches
        /// how that setting is shown.
        /// </summary>
        public NLSmartString FormatStation(double dStation)
        {
            return StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Formatter.ToString(dStation, false);
        }

        //////////////////////////////////////////////////////////////////
        // IStakeoutModel Interface Methods
        //////////////////////////////////////////////////////////////////
        public override bool IsPointStakeable(NLLocation gpsLoc)
        {
            if (!IsObjectValid())
                return false;

            if (!gpsLoc.IsValid())
                return false;

            if (!gpsLoc.Is3d())
                return false;

            if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue -
                                              WorkingStation.Station))
                return false;

            return true;
        }

        /// <summary>
        /// A null section returns null without reaching the derived factory.
        /// </summary>
        public IStakeoutRoadModel CreateNewStakeoutRoadModel(IGCXSection xsection)
        {
            if (xsection == null)
                return null;

            return CreateRoadModel(xsection);
        }

        /// <summary>
        /// These are iterators, so the station gate and the read of WorkingStation run only when
        /// enumeration starts, not when the method is called. If the selected station differs from
        /// the working station, the sequence is empty.
        /// </summary>
        public IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
                yield break;

            foreach (IMapObject iMapObject in CreateMapObjects(gpsLoc, UI, bSelection))
            {
                yield return iMapObject;
            }
        }

        /// <summary>
        /// Draws any given section in plan with the same style as the working one, with no station
        /// gate; a null section gives an empty sequence.
        /// </summary>
        public IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI, IGCXSection xsection)
        {
            if (xsection == null)
                yield break;

            foreach (IMapObject iMapObject in CreateXSectionPolylineObjects(gpsLoc, UI, xsection))
            {
                yield return iMapObject;
            }
        }

        public IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI, bool bSelection)
        {
            if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
                yield break;

            foreach (IMapObject iMapObject in CreateXSecObjects(gpsLoc, UI, bSelection))
            {
                yield return iMapObject;
            }
        }

        /// <summary>
        /// No station gate and no null check here; the section goes straight to the derived
        /// CreateXSecObjects.
        /// </summary>
        public IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCXSection xsection, IGCUIFactory UI)
        {
            foreach (IMapObject iMapObject in CreateXSecObjects(gpsLoc, xsection, UI))
            {
                yield return iMapObject;
            }
        }

        /// <summary>
        /// Base-class plan drawing, always without the selection flag, behind the same station
        /// gate.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
                yield break;

            foreach (IMapObject iMapObject in CreateMapObjects(gpsLoc, UI, false))
            {
                yield return iMapObject;
            }
        }

        public override IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
                yield break;

            foreach (IMapObject iMapObject in CreateXSecObjects(gpsLoc, UI, false))
            {
                yield return iMapObject;
            }
        }

        /// <summary>
        /// Returns null when the selected station is not the working one. The stake attributes are
        /// generated first, from the measured location and its stakeout location, so the report
        /// items and diagram built next can use them.
        /// </summary>
        public override Report GenerateReport(NLLocation measuredLoc)
        {
            if (!NLMath.IsZeroStationDistance(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue - WorkingStation.Station))
                return null;

            GenerateStakePtAttributes(measuredLoc, GetStakeoutLoc(measuredLoc));
            Report report = new Report();

            foreach (ReportGroupItem reportItem in CreateReportGroupItems(measuredLoc))
                report.AddGroupItem(reportItem);

            GenerateReportDiagram(report, measuredLoc);

            return report;
        }

        /// <summary>
        /// A null point gives an empty report rather than null, and there is no station gate.
        /// ReportOnlyModel is set to true and left set. The attribute step may switch the working
        /// section to the point's own before the report items and diagram are built.
        /// </summary>
        public override Report GenerateReport(IGCPoint stkPoint)
        {
            Report report = new Report();

            if (stkPoint == null)
                return report;
            ReportOnlyModel = true;

            GenerateStakePtAttributes(stkPoint);
            {
                foreach (ReportGroupItem reportItem in CreateReportGroupItems(stkPoint.Location))
                    report.AddGroupItem(reportItem);

                GenerateReportDiagram(report, stkPoint.Location);
            }

            return report;
        }

        //////////////////////////////////////////////////////////////////
        // Function from BaseRoadStakeObjModel
        //////////////////////////////////////////////////////////////////
        protected void AddSlopeXSectionMapObject(IXSectionSlope slope, IGCUIFactory UI, bool bSelected, ref List<IMapObject> list)
        {
            if (slope == null)
                return;

            if (slope.GetType() == typeof(SingleNodeXSectionSlope))
            {
                MapInfiniteLine infLine = CreateMapInfiniteLineObject(slope as SingleNodeXSectionSlope, bSelected, UI);
                if (infLine != null)
                    list.Add(infLine);
                return;
            }
            if (slope.GetType() == typeof(MultiNodeXSectionSlope))
            {
                foreach (IMapObject iMapObject in
                    CreateMapObject4MultiNodeXSectionSlope(slope as MultiNodeXSectionSlope, bSelected, UI))
                {
                    list.Add(iMapObject);
                }
                return;
            }

            if (slope.GetType() == typeof(CutFillXSectionSlope))
            {
                AddSlopeXSectionMapObject(((CutFillXSectionSlope)slope).FillSlope, UI, bSelected, ref list);
                AddSlopeXSectionMapObject(((CutFillXSectionSlope)slope).CutSlope, UI, bSelected, ref list);
                return;
            }

            if (slope.GetType() == typeof(ConditionalXSectionSlope))
            {
                IXSectionSlope childSlope = ((ConditionalXSectionSlope)slope).GetSlopes().LastOrDefault();
                AddSlopeXSectionMapObject(childSlope, UI, bSelected, ref list);
            }
        }

        /// <summary>
        /// The colour is red for a horizontal or cut slope and blue otherwise. The wider pen is
        /// used when selected. The line runs from the hinge location along the slope azimuth.
        /// </summary>
        private MapInfiniteLine CreateMapInfiniteLineObject(SingleNodeXSectionSlope slope, bool bSelected, IGCUIFactory UI)
        {
            if (slope == null)
                return null;

            SlopeType slopeType = slope.SlopeType;
            Color sColor = (slopeType == SlopeType.HORIZONTAL || slope.IsCut()) ? Color.Red : Color.Blue;
            int iPenwidth = (bSelected) ? UI.GetMapPenWidth(UIMapPenWidth.WEDGE_9) : UI.GetMapPenWidth(UIMapPenWidth.WEDGE_8);

            return CreateMapInfiniteLineObject(slope.HingePoint.xHingeLoc, slope.GetSlopeAzimuth(), sColor, bSelected,
                iPenwidth);
        }

        /// <summary>
        /// Draws a marker at each slope node and a line between each pair of consecutive nodes. It
        /// then adds an open-ended line from the last node along the slope azimuth. All objects are
        /// built into a list before the first one is yielded, so creation happens when enumeration
        /// begins.
        /// </summary>
        private IEnumerable<IMapObject> CreateMapObject4MultiNodeXSectionSlope(MultiNodeXSectionSlope slope, bool bSelected, IGCUIFactory UI)
        {
            if (slope == null)
                yield break;

            SlopeType slopeType = slope.SlopeType;
            Color sColor = (slopeType == SlopeType.HORIZONTAL || slope.IsCut()) ? Color.Red : Color.Blue;
            int iPenwidth = ((bSelected == true) ? UI.GetMapPenWidth(UIMapPenWidth.WEDGE_9) : UI.GetMapPenWidth(UIMapPenWidth.WEDGE_8));

            NLLocation locPrevious = null;
            List<IMapObject> lstMapObject = new List<IMapObject>();
            foreach (NLLocation locpt in slope.GetSlopeNodeLocations())
            {
                MapPoint mapTestPtObj = CreateXSectionMapPointObject(locpt, sColor, false, UI);
                lstMapObject.Add(mapTestPtObj);
                if (locPrevious != null)
                {
                    MapLine mapLineObj = CreateMapLineObject(locPrevious, locpt, sColor, bSelected, iPenwidth);
                    lstMapObject.Add(mapLineObj);
                }
                locPrevious = locpt;
            }

            MapInfiniteLine mapInfLine = CreateMapInfiniteLineObject(locPrevious, slope.GetSlopeAzimuth(), sColor, bSelected, iPenwidth);
            lstMapObject.Add(mapInfLine);

            foreach (IMapObject mapObj in lstMapObject)
            {
                yield return mapObj;
            }
        }
    }
}
