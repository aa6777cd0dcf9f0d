// Part of the stand-in for the Rhino host: how the display reads a mesh's vertex colours.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    static class MeshVertexColours
    {
        /// <summary>The mesh's vertex colours, one per vertex (empty when it has none).</summary>
        internal static IReadOnlyList<Color> VertexColourList(this Mesh mesh) =>
            throw new NotImplementedException("Reading a mesh's vertex colours waits for the mesh's colour list (meshes).");
    }
}
