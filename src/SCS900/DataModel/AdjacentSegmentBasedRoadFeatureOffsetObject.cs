/*
 * Holds a road-staking horizontal offset that is tied to a neighbouring segment, and reports its
 * offset kind as Adjacent. The constructor hands the horizontal offset to the base class and
 * starts with no segment and the previous flag false.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.DataModel
{
  public class AdjacentSegmentBasedRoadFeatureOffsetObject : RoadStakeOffsetObject
  {
    private IGCSegment m_AdjacentSegment;
    private bool m_AdjPreviousSegment;   

    public IGCSegment AdjacentSegment
    {
      get { return m_AdjacentSegment; }
    }

    public bool AdjPreviousSegment
    {
      get { return m_AdjPreviousSegment; }
    }

    /// <summary>
    /// Sets the segment and the previous flag together, so one cannot be replaced without restating
    /// the other.
    /// </summary>
    public void SetAdjacentSegment(IGCSegment segment, bool bPrevious)
    {
      m_AdjacentSegment = segment;
      m_AdjPreviousSegment = bPrevious;
    }    

    public override RoadStakeOffsetType OffsetType
    {
      get { return RoadStakeOffsetType.Adjacent; }
    }

    public AdjacentSegmentBasedRoadFeatureOffsetObject(HorizontalOffset horizontalOffset)
      : base(horizontalOffset)
    {
      m_AdjacentSegment = null;
      m_AdjPreviousSegment = false;      
    }
  }
}
