namespace Brimeto.SCS900.Framework.Sounds
{
    /// <summary>The sounds the program plays.</summary>
    public enum SoundType
    {
        SoundTypeMovedToNextPoint
    }
}
