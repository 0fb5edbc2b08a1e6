/*
 * Extends the adjacent-segment offset with a reference segment and that segment's offset distance
 * and offset type, and reports its offset kind as Dual. Each of these three values has its own
 * public setter, unlike the adjacent segment, which is only set through SetAdjacentSegment.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
  public class DualSegmentsBasedRoadFeatureOffsetObject :
    AdjacentSegmentBasedRoadFeatureOffsetObject
  {
    private IGCSegment m_ReferenceSegment;
    private ShapeOffsetType m_SegmentOffsetType;
    private double m_SegmentOffset;

    public IGCSegment ReferenceSegment
    {
      get { return m_ReferenceSegment; }
      set { m_ReferenceSegment = value; }
    }

    public ShapeOffsetType SegmentOffsetType
    {
      get { return m_SegmentOffsetType; }
      set { m_SegmentOffsetType = value; }
    }

    public double SegmentOffset
    {
      get { return m_SegmentOffset; }
      set { m_SegmentOffset = value; }
    }

    public override RoadStakeOffsetType OffsetType
    {
      get { return RoadStakeOffsetType.Dual; }
    }

    public DualSegmentsBasedRoadFeatureOffsetObject(HorizontalOffset horizontalOffset)
      : base(horizontalOffset)
    {
      // Until a caller sets them, there is no reference segment, the offset type is Undefined and
      // the distance is zero.
      m_ReferenceSegment = null;
      m_SegmentOffsetType = ShapeOffsetType.Undefined;
      m_SegmentOffset = 0;
    }
  }
}
