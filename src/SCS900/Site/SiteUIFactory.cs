using System;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Site
{
    /// <summary>
    /// The program's UI factory: the map pen widths, in pixels.
    /// </summary>
    public class SiteUIFactory : IGCUIFactory, IGCApplication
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

        /// <summary>The console program is no named platform.</summary>
        public string PlatformInternalName
        {
            get { return "Site"; }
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
                    return 7;
                default:
                    throw new ArgumentOutOfRangeException("penWidth", penWidth, "no pen width");
            }
        }
    }
}
