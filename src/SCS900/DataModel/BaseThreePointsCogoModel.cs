/*
 * Collects up to three picked points for a cogo calculation in pick order, lets the caller undo
 * the last pick or clear them all, and draws each one as a coloured plan-map marker. The m_points
 * list is the only state. Its count decides whether the model is in its initial state (zero
 * points) or ready to save (exactly three). Once the set is full, AddNewPoint replaces the last
 * point, so points added through it never push the count past three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel
{
    #region BaseThreePointsCogoModel Class

    public abstract class BaseThreePointsCogoModel : BaseCogoModel
	{
		#region Member Variables

        /// <summary>
        /// Picked points in pick order. The list is protected, so derived models share this same
        /// list.
        /// </summary>
        protected List<IGCPoint> m_points;

		#endregion

		#region Properties

		public override bool IsIntialState { get { return (m_points.Count == 0); } }
        public override bool IsReadyToSave { get { return (m_points.Count == 3); } }
        
		#endregion

        #region Constructors

        public BaseThreePointsCogoModel()
            : base()
        {
            m_points = new List<IGCPoint>();
        }

        #endregion

        #region Base Overloads

        /// <summary>
        /// Always returns true and leaves errorMsg null. With zero, one or two points, the new
        /// point is appended; a count of two falls to the default branch and becomes three.
        /// </summary>
        public override bool AddNewPoint(IGCPoint point, out NLSmartString errorMsg)
        {
            errorMsg = null;
            
            switch (m_points.Count)
            {
                case 0:
                {
                    m_points.Add(point);

                    break;
                }
                case 1:
                {
                    m_points.Add(point);

                    break;
                }
                // With a full set, the third point is dropped and the new one takes its place, so
                // picking again re-picks only the last point. For example, [A,B,C] plus D gives
                // [A,B,D].
                case 3:
                {
                    m_points.RemoveAt(2);
                    m_points.Add(point);

                    break;
                }
                default:
                {
                    m_points.Add(point);

                    break;
                }
            }

            return true;
        }

        public override void Reset()
        {
            m_points.Clear();
        }

        /// <summary>
        /// Removes only the most recent point; on an empty list it does nothing.
        /// </summary>
        public override void Undo()
        {
            if (m_points.Count <= 0)
                return;

            m_points.RemoveAt(m_points.Count - 1);
        }

        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            List<IMapObject> objList = new List<IMapObject>();

            // The index picks the colour: the first point is lime, the second blue and the third
            // red. Any entry past the third gets no marker.
            for (int i = 0; i < m_points.Count; i++)
            {
                switch (i)
                {
                    case 0:
                    {
                        objList.Add(CreateSelectedPlanMapPointObject(m_points[i], System.Drawing.Color.Lime, UI ));

                        break;
                    }
                    case 1:
                    {
                        objList.Add(CreateSelectedPlanMapPointObject(m_points[i], System.Drawing.Color.Blue, UI ));

                        break;
                    }
                    case 2:
                    {
                        objList.Add(CreateSelectedPlanMapPointObject(m_points[i], System.Drawing.Color.Red, UI ));

                        break;
                    }
                }
            }

            return objList;
        }

        #endregion
    }

    #endregion
}
