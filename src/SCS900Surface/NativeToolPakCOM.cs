using System;
using System.IO;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// The surface library's working context: the surface layers made while it is initialised
    /// belong to it, and it can write out the last one triangulated.
    /// </summary>
    public class NativeToolPakCOM : IDisposable
    {
        /// <summary>The context initialised last and not yet disposed, or null.</summary>
        internal static NativeToolPakCOM Current { get; private set; }

        /// <summary>How many vertices the surfaces are sized for.</summary>
        internal int Capacity { get; private set; }

        /// <summary>The surface triangulated last in the context.</summary>
        internal SCS900TinFile LastSurface { get; set; }

        /// <param name="capacity">How many vertices the surfaces are sized for.</param>
        /// <param name="roadContext">The road whose surface model is open beside the job (-1: none); the
        /// library keeps no road surface model, so a plane or contour surface stands on its own.</param>
        public void Initialize(int capacity, int roadContext)
        {
            Capacity = capacity;
            Current = this;
        }

        /// <summary>Writes the last surface triangulated, as a TTM file of the name in the temporary folder.</summary>
        public void OutputPRO(string fileName)
        {
            if (LastSurface != null)
            {
                LastSurface.Save(Path.Combine(SCS900SurfaceUnmanagedLib.GetWindowTempFolder().GetText(), fileName));
            }
        }

        public void Dispose()
        {
            if (Current == this)
            {
                Current = null;
            }
        }
    }
}
