namespace Brimeto.SCS900.UI
{
    /// <summary>A control a model adds to its screen; the command program shows none.</summary>
    public interface IGCUIControl
    {
    }
}
