/*
 * Picks the vertices of a poly alignment's polyline to serve as the line's points: every vertex of
 * an open polyline, or all but the final vertex of a closed one.
 */
using System.Collections.Generic;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.DataModel
{
    /// <summary>
    /// Endpoints of line model
    /// </summary>
    public class EndPointsOfLineModel : BaseLineCogoModel
    {
        #region Constructor

        public EndPointsOfLineModel()
        {

        }

        #endregion

        protected override List<IGCPoint> GeneratePoints(SCS900PolyAlignment alignment)
        {
            List<IGCPoint> points = new List<IGCPoint>();
            // Adds every vertex except the last; with zero or one vertex nothing is added here.
            // For example, four vertices add indices 0 to 2.
            for (int i = 0; i < alignment.PolyLine.PointCount - 1; i++)
            {
                points.Add(alignment.PolyLine.GetPoint(i));
            }

            // The last vertex is added only for an open polyline, so four vertices give four
            // points when open and three when closed.
            if (!alignment.PolyLine.Closed)
            {
                if (alignment.PolyLine.PointCount > 0)
                {
                    points.Add(alignment.PolyLine.GetPoint(alignment.PolyLine.PointCount - 1));
                }
            }

            return points;
        }
    }
}
