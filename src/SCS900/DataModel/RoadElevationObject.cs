/*
 * Holds a road elevation and whether it was entered. The entered flag is fixed at construction,
 * but the elevation can be changed later.
 */
namespace Brimeto.SCS900.DataModel
{
  public class RoadElevationObject
  {
    private readonly bool bEntered;
    private double dElevation;

    public bool Entered
    {
      get
      {
        return this.bEntered;
      }
    }

    public double Elevation
    {
      get
      {
        return this.dElevation;
      }
      set
      {
        this.dElevation = value;
      }
    }

    public RoadElevationObject(double dElevation, bool bEntered)
    {
      this.dElevation = dElevation;
      this.bEntered = bEntered;
    }
  }
}
