/*
 * Protected factory helpers that build map drawing objects (points, lines, infinite lines, arcs
 * and polylines) from locations, colors and widths. Each call returns a new, fully set up object,
 * and the class keeps no state between calls. The plan and cross-section point overloads differ
 * only in which pen widths they ask the UI factory for. Colored points go through
 * CreatePointObject, while icon and bitmap points go through the private CreateMapPointObject. The
 * overloads that read widths call UI.GetMapPenWidth, so they need a non-null UI.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.Notelib;
using System.Drawing;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Implement common functions for data model
    /// </summary>
    public class BaseModel
    {
        #region Public/Internal Methods

        // Summary:
        //     Obtain a map point representing the location for the plan view
        //
        // Parameters:
        //   loc:
        //     A location within the GrdCtrl coordinate space
        //
        //   ptname:
        //     Name of the point to draw on the map
        //
        // Returns:
        //     MapPoint for that location
        protected MapPoint CreatePlanMapPointObject(NLLocation loc, String ptname, Color color, bool bSelected, IGCUIFactory UI )
        {
            // The normal and selected widths both come from the UI factory, MapPointWidth and
            // MapSelectedPointWidth, so plan points keep a consistent size across callers.
            return CreatePointObject (loc, ptname, color, bSelected, 
                                            UI.GetMapPenWidth (UIMapPenWidth.MapPointWidth),
                                            UI.GetMapPenWidth (UIMapPenWidth.MapSelectedPointWidth) );
        }

        /// <summary>
        /// Create plan map point object 
        /// </summary>
        protected MapPoint CreatePlanMapPointObject(NLLocation loc, Color color, bool bSelected, IGCUIFactory UI)
        {
            // Passes a null name, so CreatePointObject leaves MapPoint.Name unset.
            return CreatePointObject(loc, null, color, bSelected,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapPointWidth),
                                            UI.GetMapPenWidth(UIMapPenWidth.MapSelectedPointWidth));
        }

        /// <summary>
        /// Create a new map point object with input IGCPoint
        /// </summary>
        /// <param name="point">point to be created, must be a valid point</param>
        /// <returns>valid map point object or null</returns>
        protected MapPoint CreateSelectedPlanMapPointObject(IGCPoint point, Color color, IGCUIFactory UI)
        {
            // A null point returns null instead of throwing, so callers must check the result. A
            // LocationPoint gets MapLargeSelectedPointWidth as its selected width, and any other
            // point gets MapSelectedPointWidth. The point is always created with bSelected true.
            if (point != null)
            {
                // The selected point is a marked point, set it with large point width.
                int width = (point as LocationPoint != null)? UI.GetMapPenWidth(UIMapPenWidth.MapLargeSelectedPointWidth) :
                    UI.GetMapPenWidth(UIMapPenWidth.MapSelectedPointWidth);

                // Selected points should always be painted, independent of their visibility
                return CreatePointObject(point.Location, null, color, true,
                                                UI.GetMapPenWidth(UIMapPenWidth.MapPointWidth), width);

            }

            // Reached only when point is null.
            return null;

        }

        /// <summary>
        /// Create the point object in x-section
        /// </summary>
        protected MapPoint CreateXSectionMapPointObject (NLLocation loc, String ptname, Color color, bool bSelected,IGCUIFactory  UI )
        {
            // Same as the plan overload but with the cross-section widths MapXSectionPointWidth
            // and MapXSectionSelectedPointWidth.
            return CreatePointObject(loc, ptname, color, bSelected,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionPointWidth),
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionSelectedPointWidth));
        }

        /// <summary>
        /// Create XSection map point object
        /// </summary>
        protected MapPoint CreateXSectionMapPointObject(NLLocation loc, Color color, bool bSelected, IGCUIFactory UI)
        {
            return CreatePointObject(loc, null, color, bSelected,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionPointWidth),
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionSelectedPointWidth));
        }

        /// <summary>
        /// Create XSection map point object
        /// </summary>
        protected MapPoint CreateXSectionMapPointObject(NLLocation loc, Color color, bool bSelected, int nPtWidth, IGCUIFactory UI)
        {
            // The caller's nPtWidth replaces the UI's normal cross-section width. Only the
            // selected width still comes from the UI factory.
            return CreatePointObject(loc, null, color, bSelected,
                                            nPtWidth,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionSelectedPointWidth));
        }


        #region creating map point object with icon or Bitmap

        /// <summary>
        /// Shared builder for the icon and bitmap overloads. Unlike CreatePointObject, it takes no
        /// color and always sets Color.Transparent and AlwaysDrawFlag true.
        /// </summary>
        private MapPoint CreateMapPointObject(NLLocation loc, String ptname, System.Drawing.Icon icon, Bitmap bitmap, bool bSelected, IGCUIFactory UI, int nPtWidth, int nSelPtWidth)
        {
            MapPoint mapPt = new MapPoint();

            mapPt.Location = loc;
            // When both an icon and a bitmap are given, only the icon is assigned. When both are
            // null, the point has neither.
            if (icon != null)
                mapPt.Icon = icon;
            else if (bitmap != null)
                mapPt.Bitmap = bitmap;
            // Both a null name and an empty name leave Name unset, so "" never overwrites the
            // MapPoint default.
            if (ptname != null)
                if (ptname.Length > 0) mapPt.Name = ptname;

            mapPt.IsFilled = true;
            mapPt.PointWidth = nPtWidth;
            mapPt.SelectedWidth = nSelPtWidth;
            mapPt.Color = Color.Transparent;
            mapPt.SelectFlag = bSelected;
            mapPt.AlwaysDrawFlag = true; ;

            return mapPt;
        }

        protected MapPoint CreateXSectionMapPointObject(NLLocation loc, String ptname, System.Drawing.Icon icon, bool bSelected, IGCUIFactory UI)
        {
            // Passes a null bitmap, so only the icon branch can apply. The widths are the
            // cross-section pair.
            return CreateMapPointObject(loc, ptname, icon, null, bSelected, UI,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionPointWidth),
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionSelectedPointWidth));


        }

        protected MapPoint CreatePlanMapPointObject(NLLocation loc, String ptname, System.Drawing.Icon icon, bool bSelected, IGCUIFactory UI)
        {
            // Icon variant using the plan widths MapPointWidth and MapSelectedPointWidth.
            return CreateMapPointObject(loc, ptname, icon, null, bSelected, UI,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapPointWidth),
                                            UI.GetMapPenWidth(UIMapPenWidth.MapSelectedPointWidth));


        }

        protected MapPoint CreateXSectionMapPointObject(NLLocation loc, String ptname, System.Drawing.Bitmap bitmap, bool bSelected, IGCUIFactory UI)
        {
            // Passes a null icon, so the bitmap is what gets assigned when it is non-null.
            return CreateMapPointObject(loc, ptname, null, bitmap, bSelected, UI,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionPointWidth),
                                            UI.GetMapPenWidth(UIMapPenWidth.MapXSectionSelectedPointWidth));


        }

        protected MapPoint CreatePlanMapPointObject(NLLocation loc, String ptname, System.Drawing.Bitmap bitmap, bool bSelected, IGCUIFactory UI)
        {
            // Bitmap variant using the plan widths.
            return CreateMapPointObject(loc, ptname, null, bitmap, bSelected, UI,
                                            UI.GetMapPenWidth(UIMapPenWidth.MapPointWidth),
                                            UI.GetMapPenWidth(UIMapPenWidth.MapSelectedPointWidth));


        }

        #endregion

        /// <summary>
        /// Create the map point object
        /// </summary>
        protected MapPoint CreatePointObject (NLLocation loc, String ptname, Color color, bool bSelected, 
                                                int nPtWidth, int nSelPtWidth)
        {
            // Every colored plan and cross-section point overload in this class ends up here, so
            // all of them are drawn with AlwaysDrawFlag true.
            return CreatePointObject(loc, ptname, color, bSelected, nPtWidth, nSelPtWidth, true); // always paint by default
        }

        /// <summary>
        /// Create the map point object
        /// </summary>
        protected MapPoint CreatePointObject (NLLocation loc, String ptname, Color color, bool bSelected, 
                                                int nPtWidth, int nSelPtWidth, bool bAlwaysDrawFlag)
        {
            // Core colored-point builder. Each argument is copied onto a new MapPoint, and
            // IsFilled is always true.
            MapPoint mapPt = new MapPoint ();

            mapPt.Location = loc;
            // The same null-or-empty name rule as CreateMapPointObject: only a name with at least
            // one character is stored.
            if (ptname != null) if (ptname.Length > 0 ) mapPt.Name = ptname;

            mapPt.IsFilled = true;
            mapPt.PointWidth = nPtWidth;
            mapPt.SelectedWidth = nSelPtWidth;
            mapPt.Color = color;
            mapPt.SelectFlag = bSelected;
            // Only this overload lets the caller choose the always-draw flag. The others fix it to
            // true.
            mapPt.AlwaysDrawFlag = bAlwaysDrawFlag;

            return mapPt;
        }

        /// <summary>
        /// Create map line object
        /// </summary>
        protected MapLine CreateMapLineObject (NLLocation loc1, NLLocation loc2, Color color, bool bSelected, int nWidth)
        {
            // A straight line with solid default styling and AlwaysDrawFlag true. DrawArrowsFlag
            // is not set, so MapLine's own default applies.
            MapLine	 line = new MapLine ();

            line.Location1 = loc1;
            line.Location2 = loc2;
            line.Color = color;
            line.SelectFlag = bSelected;
            line.LineWidth = nWidth;
            line.AlwaysDrawFlag = true;

            return line;
        }

        /// <summary>
        /// Create map line object
        /// </summary>
        protected MapLine CreateMapLineObject(NLLocation loc1, NLLocation loc2, Color color, bool bSelected, int nWidth, bool bDrawArrow)
        {
            // Identical to the five-argument overload except that it also sets DrawArrowsFlag from
            // bDrawArrow.
            MapLine line = new MapLine();

            line.Location1 = loc1;
            line.Location2 = loc2;
            line.Color = color;
            line.SelectFlag = bSelected;
            line.LineWidth = nWidth;
            line.AlwaysDrawFlag = true;
            line.DrawArrowsFlag = bDrawArrow;

            return line;
        }

        /// <summary>
        /// Create map line object with dash style
        /// </summary>
        protected MapLine CreateMapDottedLineObject (NLLocation loc1, NLLocation loc2, Color color, bool bSelected, int nWidth)
        {
            // Like CreateMapLineObject, but DashStyle is set to Dot.
            MapLine	 line = new MapLine ();

            line.Location1 = loc1;
            line.Location2 = loc2;
            line.Color = color;
            line.SelectFlag = bSelected;
            line.LineWidth = nWidth;
            line.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            line.AlwaysDrawFlag = true;

            return line;
        }

        /// <summary>
        /// Create Infinit line
        /// </summary>
        protected MapInfiniteLine CreateMapInfiniteLineObject (NLLocation loc, double dAzimuth, Color color, bool bSelected, int nWidth)
        {
            // Defined by a start location and an azimuth rather than two end points. The azimuth
            // is passed through unchanged.
            MapInfiniteLine line = new MapInfiniteLine ();
            line.StartLocation = loc;
            line.Azimuth = dAzimuth;
            line.Color = color;
            line.SelectFlag = bSelected;
            line.LineWidth = nWidth;
            line.AlwaysDrawFlag = true;

            return line;
        }

        /// <summary>
        /// Create arco object
        /// </summary>
        protected MapArc CreateMapArcToObject(NLLocation startLoc, NLLocation radiusLoc, NLLocation endLoc, bool left, bool bDrawWithDash, Color rgbColor, bool bSelected)
        {
            // startLoc becomes Location1, endLoc becomes Location2 and radiusLoc becomes
            // RadiusLocation. Unlike the other builders, no width or AlwaysDrawFlag is set, so
            // MapArc's defaults apply.
            MapArc	 arc = new MapArc ();
            arc.Location1 = startLoc;
            arc.Location2 = endLoc;
            arc.RadiusLocation = radiusLoc;
            arc.Left = left;
            arc.Color = rgbColor;
            arc.DrawWithDash = bDrawWithDash;
            arc.SelectFlag = bSelected;

            return arc;

        }


        /// <summary>
        /// Create a polyline map object. 
        /// </summary>
        protected MapPolyline CreateMapPolylineObject(IEnumerable<NLLocation> points, Color rgbColor, bool bSelected)
        {
            MapPolyline mpoly = new MapPolyline();

            // Points are added in enumeration order, so the polyline follows the sequence as
            // given. An empty sequence gives a polyline with no points, and a null sequence throws
            // NullReferenceException in the foreach.
            foreach (NLLocation loc in points)
            {
                mpoly.AddPoint(loc);
            }

            mpoly.Color = rgbColor;
            mpoly.AlwaysDrawFlag = true;
            // Arrows are turned off explicitly, and always-draw is on, whatever MapPolyline's
            // defaults are.
            mpoly.DrawArrowsFlag = false;
            mpoly.SelectFlag = bSelected;
            return mpoly;
        }
        #endregion
    }
}
