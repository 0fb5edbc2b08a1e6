/*
 * Stakes a catch point against a referenced catch point model, holding the measured location and a
 * cross-section plane that derived classes use. Derived classes supply the in-tolerance report
 * block and the plan-map objects, and this base builds reports, map output and extents around
 * them. A report first has the reference model generate stake-point attributes for this model. It
 * then adds the derived tolerance block, followed by the reference model's staked-point-name
 * block. Extents are built on the staking location and widened to reach the working catch point.
 */
namespace Brimeto.SCS900.DataModel
{
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework;
    using System.Collections.Generic;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.Notelib;

    public abstract class BaseMultiStakeCatchPointModel :
        BasePositionMapModel,
        IPositionMapModel,
        IStakeoutMultiStakeCatchpointModel
    {
        #region Class Data Members

        private readonly IXSectionPlane m_XPlane;
        private readonly IStakeoutCatchPointModel m_RefCatchPointModel;
        private readonly NLLocation m_MeasuredLoc;

        /// <summary>
        /// Derived classes set this. While it is null, or its catch point is invalid,
        /// GetModelExtent does not inflate the extents.
        /// </summary>
        protected StakedCatchPointLocation m_WorkingCatchPoint = null;

        #endregion

        #region Class Properties & Accessors

        protected IXSectionPlane XPlane { get { return m_XPlane; } }

        public IStakeoutCatchPointModel RefCatchPointModel { get { return m_RefCatchPointModel; } }

        #endregion

        #region Constructors

        public BaseMultiStakeCatchPointModel(IStakeoutCatchPointModel catchPointModel, NLLocation measuredLoc, IXSectionPlane xPlane)
        {
            m_RefCatchPointModel = catchPointModel;
            m_XPlane = xPlane;
            m_MeasuredLoc = measuredLoc;
        }

        #endregion

        #region Abstract Methods

        protected abstract ReportGroupItem GetInToleranceReport(NLLocation gpsLoc);
        protected abstract List<IMapObject> CreateMapObjects(NLLocation gpsLoc, IGCUIFactory UI);

        #endregion

        #region Public Methods

        public NLLocation MeasuredCatchPointLocation { get { return m_MeasuredLoc; } }

        /// <summary>
        /// The base returns an invalid location, so GetModelExtent returns empty extents unless a
        /// derived class overrides this.
        /// </summary>
        public virtual NLLocation StakingLocation
        {
            get
            {
                return NLLocation.GetInvalidLoc();
            }
        }

        public virtual NLExtents GetModelExtent()
        {
            NLExtents extents = new NLExtents();
            NLLocation tempLoc = StakingLocation;
            if ((tempLoc != null) && (StakingLocation.IsValid()))
            {
                extents.AddPoint(StakingLocation);
            }
            // Inflation needs both a valid working catch point and a valid staking location,
            // because the distance is measured between them.
            if ((m_WorkingCatchPoint != null) && m_WorkingCatchPoint.IsValidCatchPoint() && (tempLoc != null) && tempLoc.IsValid())
            {
                // The distance to the catch point plus a 1.5 margin gives the inflation. For
                // example, a catch point 4.0 away passes 5.5 as both inflate arguments.
                double ptDistance = tempLoc.Inverse(m_WorkingCatchPoint.CatchPointLoc) + 1.5;
                extents.InflateExtents(ptDistance, ptDistance);
            }
            return extents;
        }

        public override Report GenerateReport(NLLocation gpsLoc)
        {
            // Runs before either report block is gathered, so the reference model generates
            // stake-point attributes for this model first.
            RefCatchPointModel.GenerateStakePtAttributes(this);
            Report report = new Report();

            report.AddGroupItem(GetInToleranceReport(gpsLoc));
            // The reference model's block is limited to the staked point name display item and
            // follows the tolerance block.
            ReportGroupItem catchPointReportBlock = RefCatchPointModel.GetReportGroupItem((uint)StakeoutDisplayOptions.DISPLAY_ITEM_STAKED_POINT_NAME, gpsLoc);
            report.AddGroupItem(catchPointReportBlock);

            return report;
        }

        public abstract void GenerateExtraLogInformation(Report report);

        #endregion

        #region Map Methods

        /// <summary>
        /// A lazy iterator. With no reference model it yields nothing and never calls
        /// CreateMapObjects; otherwise it streams the derived class's objects in order.
        /// </summary>
        public override IEnumerable<IMapObject> GetPlanMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            if (m_RefCatchPointModel == null)
            {
                yield break;
            }
            foreach (IMapObject curMapObject in CreateMapObjects(gpsLoc, UI))
            {
                yield return curMapObject;
            }
        }

        /// <summary>
        /// Yields no cross-section objects at this level.
        /// </summary>
        public override IEnumerable<IMapObject> GetXSectionMapObjects(NLLocation gpsLoc, IGCUIFactory UI)
        {
            yield break;
        }

        #endregion

        #region Helper Structs

        /// <summary>
        /// Pairs the measured location with its computed catch point; the two are checked for
        /// validity separately, and either may be null.
        /// </summary>
        protected class StakedCatchPointLocation
        {
            #region Class Data Members

            private readonly NLLocation m_CatchPointLoc;
            private readonly NLLocation m_MeasuredLoc;

            #endregion

            #region Class Properties & Accessors

            public NLLocation MeasuredLoc { get { return m_MeasuredLoc; } }

            public NLLocation CatchPointLoc { get { return m_CatchPointLoc; } }

            #endregion

            #region Constructors

            public StakedCatchPointLocation(NLLocation measuredLoc, NLLocation catchLoc)
            {
                m_MeasuredLoc = measuredLoc;
                m_CatchPointLoc = catchLoc;
            }

            #endregion

            #region Helper Methods

            public bool IsValidCatchPoint()
            {
                return (CatchPointLoc != null) && (CatchPointLoc.IsValid());
            }

            public bool IsValidMeasuredPoint()
            {
                return (MeasuredLoc != null) && (MeasuredLoc.IsValid());
            }

            #endregion
        }

        #endregion
    }
}
