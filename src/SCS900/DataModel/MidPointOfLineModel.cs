/*
 * Finds the midpoint along each picked line or segment. The base class handles picking, duplicate
 * rejection and undo, while this subclass supplies one point per alignment and also marks segment
 * endpoints on the plan map.
 */
#region

using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

#endregion

namespace Brimeto.SCS900.DataModel
{
    public class MidPointOfLineModel : BaseLineCogoModel
    {
        #region Constructors

        public MidPointOfLineModel()
        {
        }

        #endregion

        #region Methods

        protected override List<IGCPoint> GeneratePoints(SCS900PolyAlignment alignment)
        {
            var pts = new List<IGCPoint>();
            // Half the total length gives the middle station; for example, a polyline 100 long
            // yields station 50, measured along its segments.
            double midStation = alignment.GetLength() / 2;
            pts.Add(new LocationPoint(alignment.GetOffsetLocToOriginal(midStation, 0)));

            return pts;
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            // Keeps the base lines and red result points, then appends red markers at both ends of
            // each segment, so a polyline of n segments adds 2n markers.
            var mapObjects = new List<IMapObject>(base.GetPlanMapObjects(UI));
            foreach (SCS900PolyAlignment alignment in m_alignments)
            {
                for (int t = 0; t < alignment.PolyLine.SegmentCount; t++)
                {
                    IGCSegment itm = alignment.PolyLine.GetSegment(t);
                    mapObjects.Add(CreatePlanMapPointObject(itm.Point1.Location, Color.Red, false, UI));
                    mapObjects.Add(CreatePlanMapPointObject(itm.Point2.Location, Color.Red, false, UI));
                }
            }
            return mapObjects;
        }

        #endregion
    }
}
