/*
 * Stake offset that also moves the stake vertically: GetStakeoutLoc adds VOffset to the stake
 * height. VOffset starts at 0.0 and can be changed later.
 */
namespace Brimeto.SCS900.DataModel
{
  public class VOffsetBasedRoadStakeOffsetObject : RoadStakeOffsetObject
  {
    private double dVOffset;

    public double VOffset
    {
      get
      {
        return this.dVOffset;
      }
      set
      {
        this.dVOffset = value;
      }
    }

    public override RoadStakeOffsetType OffsetType
    {
      get
      {
        return RoadStakeOffsetType.VOffset;
      }
    }

    public VOffsetBasedRoadStakeOffsetObject(HorizontalOffset horizontalOffset)
      : base(horizontalOffset)
    {
      this.dVOffset = 0.0;
    }
  }
}
