namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// The map panel: the view's scale.
    /// </summary>
    public interface IGCPanelMapControl
    {
        /// <summary>The distance on the ground that the distance in pixels on the screen covers.</summary>
        double DeviceDistanceToView(int pixels);
    }
}
