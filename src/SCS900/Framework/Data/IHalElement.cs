namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>
    /// An element of a road's horizontal alignment (HAL), in the order keyed in.
    /// </summary>
    public interface IHalElement
    {
    }
}
