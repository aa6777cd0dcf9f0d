// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    /// <summary>One unit normal per vertex once computed (none before).</summary>
    public class MeshVertexNormalList
    {
        readonly Mesh _mesh;
        internal List<Vector3f> Items = new List<Vector3f>();
        internal MeshVertexNormalList(Mesh mesh) { _mesh = mesh; }

        /// <summary>Each vertex's normal: the area-weighted sum of the normals of the faces around it, unitized.</summary>
        public bool ComputeNormals()
        {
            var pts = _mesh.Vertices.Points;
            var sums = new Vector3d[pts.Count];
            foreach (var f in _mesh.Faces.Items)
            {
                var n = Mesh.AreaVector(pts, f);
                foreach (var i in f.Corners) sums[i] += n;
            }
            Items = new List<Vector3f>();
            foreach (var s in sums) { var v = s; v.Unitize(); Items.Add((Vector3f)v); }
            return true;
        }
    }
}
