namespace Brimeto.Notelib
{
    /// <summary>
    /// Anything that stands at a location.
    /// </summary>
    public interface INLPointLocation
    {
        NLLocation Location { get; }
    }
}
