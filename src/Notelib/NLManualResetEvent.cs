using System.Threading;

namespace Brimeto.Notelib
{
    /// <summary>
    /// An event that stays signalled once it is set, until it is reset: a long computation polls
    /// it to learn that the user cancelled.
    /// </summary>
    public class NLManualResetEvent
    {
        private readonly ManualResetEvent signal;

        public NLManualResetEvent(bool initialState)
        {
            signal = new ManualResetEvent(initialState);
        }

        /// <summary>The wait handle that the surface library polls.</summary>
        public WaitHandle Handle
        {
            get { return signal; }
        }

        public void Set()
        {
            signal.Set();
        }

        public void Reset()
        {
            signal.Reset();
        }

        /// <summary>True when the event is set within the time (milliseconds; 0 only looks).</summary>
        public bool WaitOne(int millisecondsTimeout)
        {
            return signal.WaitOne(millisecondsTimeout);
        }
    }
}
