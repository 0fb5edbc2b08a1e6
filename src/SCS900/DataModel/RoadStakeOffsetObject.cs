/*
 * Describes how a road stake is offset from its station. The offset type and fixed distance are
 * both read through the HorizontalOffset given to the constructor. OffsetType is Simple here, and
 * subclasses override it to choose the other branches of GetStakeoutLoc.
 */
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;

namespace Brimeto.SCS900.DataModel
{
  public class RoadStakeOffsetObject
  {
    private HorizontalOffset horizontalOffset;
    private IGCPoint stakeOffsetPoint;

    public HorizontalOffset HorizontalOffset
    {
      get
      {
        return this.horizontalOffset;
      }
      private set
      {
        this.horizontalOffset = value;
      }
    }

    public StakeHorizontalOffset HorizontalOffsetType
    {
      get
      {
        return this.HorizontalOffset.HorizontalOffsetType;
      }
    }

    public double FixedHorizontalOffset
    {
      get
      {
        return this.HorizontalOffset.FixedHorizontalOffset;
      }
    }

    public virtual RoadStakeOffsetType OffsetType
    {
      get
      {
        return RoadStakeOffsetType.Simple;
      }
    }

    public IGCPoint StakeOffsetPoint
    {
      get
      {
        return this.stakeOffsetPoint;
      }
      private set
      {
        this.stakeOffsetPoint = value;
      }
    }

    public RoadStakeOffsetObject(HorizontalOffset horizontalOffset)
    {
      this.HorizontalOffset = horizontalOffset;
      // No stake offset point exists until SetStakeOffsetPoint is called, and that call is the
      // only way to change it.
      this.StakeOffsetPoint = null;
    }

    public void SetStakeOffsetPoint(IGCPoint pt)
    {
      this.StakeOffsetPoint = pt;
    }
  }
}
