/*
 * Describes how a stake is offset sideways from a road by pairing an offset type with a fixed
 * distance. A slope-based stake offset carries a slope value on top of that horizontal offset.
 */
using System;
using Brimeto.SCS900.Framework.Model;
using Brimeto.Notelib;

namespace Brimeto.SCS900.DataModel
{
    #region HorizontalOffset Class
    public class HorizontalOffset
    {
        #region Member Variables
        #endregion

        #region Properties

        public StakeHorizontalOffset HorizontalOffsetType { get; set; }
        public Double FixedHorizontalOffset { get; set; }

        #endregion

        #region Constructors

        public HorizontalOffset(StakeHorizontalOffset eHorizontalOffsetType, Double dFixedHorizontalOffset)
        {
            HorizontalOffsetType = eHorizontalOffsetType;
            FixedHorizontalOffset = dFixedHorizontalOffset;
        }

        #endregion

        #region Public Methods

        #endregion
    }
    #endregion

    #region SlopeBasedRoadStakeOffsetObject Class
    public class SlopeBasedRoadStakeOffsetObject : RoadStakeOffsetObject
    {
        #region Member Variables

        #endregion

        #region Properties
        public double Slope { get; set; }
        /// <summary>
        /// Fixed for this class, so every instance reports the slope offset type whatever its Slope
        /// value is.
        /// </summary>
        public override RoadStakeOffsetType OffsetType { get { return RoadStakeOffsetType.Slope; } }

        #endregion
        #region constructors

        public SlopeBasedRoadStakeOffsetObject(HorizontalOffset horizontalOffset)
            : base(horizontalOffset)
        {
            // Starts at zero until the caller sets it; the horizontal offset is handed to the base
            // constructor.
            Slope = 0.0;            
        }
        #endregion
    }
    #endregion
}
