// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using System.Drawing;

namespace Rhino.Geometry.Collections
{
    /// <summary>One colour per vertex, or none.</summary>
    public class MeshVertexColorList
    {
        readonly Mesh _mesh;
        internal List<Color> Items = new List<Color>();
        internal MeshVertexColorList(Mesh mesh) { _mesh = mesh; }

        public int Count => Items.Count;
        public Color this[int index] => Items[index];

        public bool CreateMonotoneMesh(Color color)
        {
            Items = new List<Color>();
            for (int i = 0; i < _mesh.Vertices.Count; i++) Items.Add(color);
            return true;
        }

        /// <summary>Sets one colour per vertex; false (and nothing changes) unless there is one for each vertex.</summary>
        public bool SetColors(Color[] colors)
        {
            if (colors == null || colors.Length != _mesh.Vertices.Count) return false;
            Items = new List<Color>(colors);
            return true;
        }
    }
}
