using System.IO;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// The surface library's system calls.
    /// </summary>
    public static class SCS900SurfaceUnmanagedLib
    {
        /// <summary>The folder for temporary files.</summary>
        public static CStringWrapper GetWindowTempFolder()
        {
            return new CStringWrapper(Path.GetTempPath());
        }
    }
}
