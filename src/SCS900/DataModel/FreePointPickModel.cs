/*
 * Collects any number of freely picked points, shows each on the plan map as a blue marker, and
 * supports undoing the latest pick or clearing them all. The model counts as ready to save as soon
 * as one point exists, and it produces no report.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel
{
    #region FreePointPickModel Class

    public class FreePointPickModel : BaseCogoModel
    {
        #region Member Variables

        private List<IGCPoint> m_points;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the internal list itself, so callers see and can change the same points that the
        /// model draws and counts.
        /// </summary>
        public List<IGCPoint> Points { get { return m_points; } }
        public override bool IsIntialState { get { return (m_points.Count <= 0); } }
        public override bool IsReadyToSave { get { return (m_points.Count >= 1); } }

        #endregion

        #region Constructors

        public FreePointPickModel()
            : base()
        {
            m_points = new List<IGCPoint>();
        }

        #endregion

        #region Base Overloads

        /// <summary>
        /// Appends every point with no limit or check and always returns false, unlike the
        /// three-point model, which returns true.
        /// </summary>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;

            m_points.Add(point);

            return false;
        }

        public override void Reset()
        {
            m_points.Clear();
        }

        public override void Undo()
        {
            if (m_points.Count <= 0)
                return;

            m_points.RemoveAt(m_points.Count - 1);
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> objList = new List<IMapObject>();

            for (int i = 0; i < m_points.Count; i++)
            {
                objList.Add(CreateSelectedPlanMapPointObject(m_points[i], System.Drawing.Color.Blue, UI));
            }

            return objList;
        }

        /// <summary>
        /// No report is built; callers get null.
        /// </summary>
        public override Report GenerateReport()
        {
            return null;
        }

        #endregion
    }

    #endregion
}
