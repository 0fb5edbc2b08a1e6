using System;
using System.Drawing;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Data;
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
    }
}
