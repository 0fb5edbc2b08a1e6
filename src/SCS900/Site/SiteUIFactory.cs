using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The program's UI factory: the map pen widths, in pixels.
    /// </summary>
    public class SiteUIFactory : IGCUIFactory, IGCApplication, IGCGUISettings
    {
        private readonly ISoundManager soundManager = new SoundPlayer();

        public IGCApplication Application
        {
            get { return this; }
        }

        public ISoundManager SoundManager
        {
            get { return soundManager; }
        }

        public int GetMapPenWidth(UIMapPenWidth penWidth)
        {
            switch (penWidth)
            {
                case UIMapPenWidth.MapPointWidth:
                case UIMapPenWidth.MapXSectionPointWidth:
                    return 3;
                case UIMapPenWidth.MapSelectedPointWidth:
                case UIMapPenWidth.MapXSectionSelectedPointWidth:
                    return 5;
                case UIMapPenWidth.MapLargeSelectedPointWidth:
                case UIMapPenWidth.LARGE:
                    return 7;
                // The road stakeout pens.
                case UIMapPenWidth.Thin:
                case UIMapPenWidth.LineWidth1:
                case UIMapPenWidth.SelectedDash:
                case UIMapPenWidth.RoadNodeHLine:
                case UIMapPenWidth.RoadNodeVLineNormal:
                    return 1;
                case UIMapPenWidth.LineWidth2:
                case UIMapPenWidth.WEDGE_2:
                case UIMapPenWidth.Medium:
                case UIMapPenWidth.SelectedSolid:
                case UIMapPenWidth.END_VW_1:
                    return 2;
                case UIMapPenWidth.LineWidth3:
                case UIMapPenWidth.RoadNodePointNormal:
                case UIMapPenWidth.StakePointMarkerNormal:
                case UIMapPenWidth.END_VW_2:
                    return 3;
                case UIMapPenWidth.RoadNodePointSelected:
                    return 5;
                case UIMapPenWidth.normal:
                    return 2;
                case UIMapPenWidth.thick:
                    return 3;
                case UIMapPenWidth.Thickest:
                    return 4;
                case UIMapPenWidth.WEDGE_8:
                    return 8;
                case UIMapPenWidth.WEDGE_9:
                    return 9;
                case UIMapPenWidth.Light:
                    return 1;
                default:
                    throw new ArgumentOutOfRangeException("penWidth", penWidth, "no pen width");
            }
        }
    
        public IGCGUISettings GetGUISettings()
        {
            return this;
        }

        /// <summary>Directions are shown as bearings.</summary>
        public DirectionsUnits AngleDirectionUnit
        {
            get { return DirectionsUnits.bearing; }
        }

        /// <summary>A blank placeholder icon, as the map's icons are not part of the program.</summary>
        public Icon GetJobPointIcon(jobPointRecType recordType, jobDataGroup dataGroup)
        {
            using (Bitmap blank = new Bitmap(16, 16))
            {
                return Icon.FromHandle(blank.GetHicon());
            }
        }

        /// <summary>The same blank placeholder icon, for a road feature's stake offset point.</summary>
        public Icon GetRoadFeatureStakeOffsetIcon()
        {
            return GetJobPointIcon(default(jobPointRecType), default(jobDataGroup));
        }

        public IMapObject GetPolyLine(IList<NLPointF> points, MapColorType color, bool bSelected)
        {
            MapPolyline polyline = new MapPolyline { Color = Color.Gray, SelectFlag = bSelected };
            foreach (NLPointF point in points)
            {
                polyline.AddPoint(new NLLocation(point.X, point.Y));
            }
            return polyline;
        }
    }
}
