/*
 * Model built from a key-in road builder. The constructor has the builder fill a polyline and a
 * dictionary of station points to alignment point types through ref arguments. Those two values
 * are the model's only data. Its other overrides do nothing, return null, or report a fixed state.
 */
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using System.Collections.Generic;

namespace Brimeto.SCS900.DataModel
{
    public class CreateRoadwayValMapModel : BaseCogoModel
    {
        #region private members

        private IKeyInRoadBuilder m_keyInRoadBuilder;
        private SCS900Polyline m_polyline;
        private Dictionary<StationPoint, AlignmentPointType> m_tangentPoints;

        #endregion


        #region Properties

        /// <summary>
        /// Always reports the initial state and never reports ready to save, because nothing here
        /// changes after construction.
        /// </summary>
        public override bool IsIntialState
        {
            get { return true; }
        }

        public override bool IsReadyToSave
        {
            get { return false; }
        }

        public SCS900Polyline Polyline
        {
            get { return m_polyline; }
        }

        public Dictionary<StationPoint, AlignmentPointType> TangentPoints
        {
            get { return m_tangentPoints; }
        }

        #endregion

        #region Constructors

        public CreateRoadwayValMapModel(IKeyInRoadBuilder keyInRoadBuilder)
        {
            m_keyInRoadBuilder = keyInRoadBuilder;

            // With a null builder, Polyline and TangentPoints stay null.
            if(m_keyInRoadBuilder != null)
                m_keyInRoadBuilder.ConvertValToPolyline(ref m_polyline, ref m_tangentPoints);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Reset and Undo are empty since there is no editable state to clear.
        /// </summary>
        public override void Reset()
        {
        }

        public override void Undo()
        {
        }

        /// <summary>
        /// Both map methods and GenerateReport return null rather than an empty result.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory UI)
        {
            return null;
        }

        public override IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory UI)
        {
            return null;
        }

        public override Report GenerateReport()
        {
            return null;
        }
        #endregion
    }
}
