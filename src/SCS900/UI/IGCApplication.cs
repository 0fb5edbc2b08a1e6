using Brimeto.SCS900.Framework.Sounds;

namespace Brimeto.SCS900.UI
{
    /// <summary>The running program, as the models reach it.</summary>
    public interface IGCApplication
    {
        ISoundManager SoundManager { get; }

        /// <summary>The internal name of the platform the program runs on (an AppInternalName).</summary>
        string PlatformInternalName { get; }
    }
}
