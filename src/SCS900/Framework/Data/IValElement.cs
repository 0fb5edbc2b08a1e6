namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// A point of a road's vertical alignment (VAL): its station and elevation.
    /// </summary>
    public interface IValElement
    {
        double Station { get; }

        double Elevation { get; }
    }
}
