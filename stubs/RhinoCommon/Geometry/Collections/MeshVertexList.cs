// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    /// <summary>The mesh's vertices, kept in double precision and shown as Point3f.</summary>
    public class MeshVertexList
    {
        readonly Mesh _mesh;
        internal List<Point3d> Points = new List<Point3d>();

        internal MeshVertexList(Mesh mesh) { _mesh = mesh; }

        public Point3f this[int index] { get => (Point3f)Points[index]; set => Points[index] = value; }
        public int Count => Points.Count;

        public int Add(double x, double y, double z) => Add(new Point3d(x, y, z));
        public int Add(Point3d vertex) { Points.Add(vertex); return Points.Count - 1; }

        /// <summary>Removes the vertices no face uses; returns how many went.</summary>
        public int CullUnused()
        {
            var used = new bool[Points.Count];
            foreach (var f in _mesh.Faces.Items)
                foreach (var i in f.Corners) used[i] = true;
            var map = new int[Points.Count];
            int n = 0;
            for (int i = 0; i < used.Length; i++) map[i] = used[i] ? n++ : -1;
            int removed = Points.Count - n;
            if (removed > 0) _mesh.Renumber(map, n);
            return removed;
        }
    }
}
