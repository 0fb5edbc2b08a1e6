using System;
using System.IO;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// A TTM file opened for reading its triangles.
    /// </summary>
    public class SCS900TTMCutFill
    {
        private SCS900TinFile tin;

        /// <summary>Reads the file; false when it cannot be read as a TTM file.</summary>
        public bool OpenTTM(string path)
        {
            try
            {
                tin = SCS900TinFile.Load(path);
                return true;
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
            {
                tin = null;
                return false;
            }
        }

        /// <summary>The surface read, or null.</summary>
        public SCS900TinFile TinFile()
        {
            return tin;
        }

        public void Close()
        {
            tin = null;
        }
    }
}
