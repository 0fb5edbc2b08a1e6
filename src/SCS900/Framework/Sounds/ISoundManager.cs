namespace Brimeto.SCS900.Framework.Sounds
{
    /// <summary>Plays the program's sounds.</summary>
    public interface ISoundManager
    {
        /// <summary>Starts the sound and returns at once.</summary>
        void PlayAsyncSound(SoundType sound);
    }
}
