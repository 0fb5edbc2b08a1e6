/*
 * Abstract base for models that place a point relative to a station on a selected alignment. It
 * holds a horizontal offset, a slope, and a height given either as a vertical offset or as an
 * absolute elevation. Each setter that changes a value calls NotifyDataChanged, which by default
 * runs Reset, so the computed result must be rebuilt after any input change. Derived classes
 * supply Point and do the computing.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.DataModel
{
    public abstract class BaseLineStationOffsetModel : BaseCogoModel
    {
        #region private members

        /// <summary>
        /// Marks whichever of the vertical offset or the elevation is not in use.
        /// </summary>
        protected const double NullValue = NLConstants.NL_MISSING_DOUBLE;

        protected AlignmentSelectionModel m_alignmentSelectionModel;
        private double m_hOffset;
        private bool m_shouldUseOffset;
        private double m_vOffset;
        private double m_elevation;
        private double m_slope;

        #endregion

        #region Properties
        public AlignmentSelectionModel AlignmentSelectionModel
        {
            get { return m_alignmentSelectionModel; }
            // Notifies even when the same selection is assigned again.
            set
            {
                m_alignmentSelectionModel = value;
                NotifyDataChanged();
            }
        }

        public abstract IGCPoint Point { get; }

        /// <summary>
        /// Reads through m_alignmentSelectionModel with no null check, so a selection model must be
        /// set before this is used.
        /// </summary>
        protected IGCAlignment Alignment {
            get { return m_alignmentSelectionModel.Alignment; }
        }

        public double HOffset { 
            get { return m_hOffset; }
            set
            {
                if (m_hOffset == value)
                    return;
                m_hOffset = value;
                NotifyDataChanged();
            }
        }

        public bool ShouldUseOffset
        {
            get { return m_shouldUseOffset; }
        }

        public double VOffset
        {
            get { return m_vOffset; }
            set
            {
                // Returns early only when the value is unchanged and offset mode is already on.
                // Setting the same value while in elevation mode still switches to offset mode and
                // clears the elevation.
                if (m_vOffset == value && m_shouldUseOffset)
                    return;
                m_vOffset = value;
                m_elevation = NullValue;
                m_shouldUseOffset = true;
                NotifyDataChanged();
            }
        }

        public double Elevation
        {
            get { return m_elevation; }
            set
            {
                // This mirrors VOffset: a repeated value still switches from offset mode to
                // elevation mode and sets VOffset to NullValue.
                if (m_elevation == value && !m_shouldUseOffset)
                    return;
                m_elevation = value;
                m_shouldUseOffset = false;
                m_vOffset = NullValue;
                NotifyDataChanged();
            }
        }

        public double Slope
        {
            get { return m_slope; }
            set
            {
                if (m_slope == value)
                    return;
                m_slope = value;
                NotifyDataChanged();
            }
        }

        #endregion Properties

        #region Constructors

        public BaseLineStationOffsetModel(AlignmentSelectionModel alignmentSelectionModel)
        {
            // Starts in offset mode with zero vertical and horizontal offsets and a slope of 1.
            // The elevation is 0 here, not NullValue.
            m_alignmentSelectionModel = alignmentSelectionModel;
            m_hOffset = 0;
            m_shouldUseOffset = true;
            m_vOffset = 0;
            m_elevation = 0;
            m_slope = 1;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// Overrides that skip calling this base version stop inputs from clearing the computed
        /// result.
        /// </summary>
        protected virtual void NotifyDataChanged()
        {
            Reset();
        }

        #endregion
    }
}
