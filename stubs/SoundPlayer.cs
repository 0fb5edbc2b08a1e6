// Stand-in for the sound player (the device's speaker): it names each sound on standard error
// instead of playing it.
using System;

namespace Brimeto.SCS900.Framework.Sounds
{
    public class SoundPlayer : ISoundManager
    {
        public void PlayAsyncSound(SoundType sound)
        {
            Console.Error.WriteLine("sound: " + sound);
        }
    }
}
