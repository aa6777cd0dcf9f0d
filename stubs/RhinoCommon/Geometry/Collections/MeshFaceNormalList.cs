// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    /// <summary>The unit normal of each face, computed from its corners, so it always follows the geometry.</summary>
    public class MeshFaceNormalList : IEnumerable<Vector3f>
    {
        readonly Mesh _mesh;
        internal MeshFaceNormalList(Mesh mesh) { _mesh = mesh; }

        public IEnumerator<Vector3f> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public Vector3f this[int index]
        {
            get
            {
                var v = Mesh.AreaVector(_mesh.Vertices.Points, _mesh.Faces.Items[index]);
                v.Unitize();
                return (Vector3f)v;
            }
        }

        public int Count => _mesh.Faces.Count;
    }
}
