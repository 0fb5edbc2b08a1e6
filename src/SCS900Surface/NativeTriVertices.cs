/*
 * Collects a boundary's vertices as locations in the order they are added; Vertices hands out that
 * same list, so callers can read or change it.
 */
using System.Collections.Generic;
using Brimeto.Notelib;

namespace SCS900SurfaceUnmanaged
{
    /// <summary>
    /// The vertices of a boundary, in order.
    /// </summary>
    public class NativeTriVertices
    {
        private readonly List<NLLocation> vertices = new List<NLLocation>();

        public IList<NLLocation> Vertices
        {
            get { return vertices; }
        }

        public void AddVertex(double x, double y, double z)
        {
            vertices.Add(new NLLocation(x, y, z));
        }
    }
}
