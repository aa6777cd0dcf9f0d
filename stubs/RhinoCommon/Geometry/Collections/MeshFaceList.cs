// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Collections
{
    public class MeshFaceList : IEnumerable<MeshFace>
    {
        readonly Mesh _mesh;
        internal List<MeshFace> Items = new List<MeshFace>();

        internal MeshFaceList(Mesh mesh) { _mesh = mesh; }

        public IEnumerator<MeshFace> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public MeshFace this[int index] { get => Items[index]; set => Items[index] = value; }
        public int Count => Items.Count;

        public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));
        public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));
        public int AddFace(MeshFace face) { Items.Add(face); return Items.Count - 1; }

        /// <summary>The average of the face's corners.</summary>
        public Point3d GetFaceCenter(int index)
        {
            var corners = Items[index].Corners;
            var sum = new Point3d(0, 0, 0);
            foreach (var i in corners) sum += _mesh.Vertices.Points[i];
            return sum / corners.Length;
        }

        /// <summary>Takes the listed faces out of this mesh and returns them, with the vertices they use, as a new mesh.</summary>
        public Mesh ExtractFaces(IEnumerable<int> faceIndices)
        {
            var take = new HashSet<int>(faceIndices.Where(i => i >= 0 && i < Items.Count));
            var result = _mesh.Subset(take.OrderBy(i => i));
            var kept = new List<MeshFace>();
            for (int i = 0; i < Items.Count; i++) if (!take.Contains(i)) kept.Add(Items[i]);
            Items = kept;
            _mesh.FacesChanged();
            return result;
        }

        /// <summary>
        /// Quads with a repeated corner become triangles; faces left with fewer than three
        /// distinct corners, or with no area, are removed. Returns how many were removed.
        /// </summary>
        public int CullDegenerateFaces()
        {
            var pts = _mesh.Vertices.Points;
            var kept = new List<MeshFace>();
            foreach (var f in Items)
            {
                // corners in order, each one at a new place; the last may not return to the first
                var c = new List<int>();
                foreach (var i in f.Corners) if (c.Count == 0 || pts[i] != pts[c[c.Count - 1]]) c.Add(i);
                while (c.Count > 1 && pts[c[c.Count - 1]] == pts[c[0]]) c.RemoveAt(c.Count - 1);
                if (c.Count < 3) continue;
                var face = c.Count == 4 ? new MeshFace(c[0], c[1], c[2], c[3]) : new MeshFace(c[0], c[1], c[2]);
                if (Mesh.AreaVector(pts, face).Length <= Mesh.ZeroArea(pts, face)) continue;
                kept.Add(face);
            }
            int removed = Items.Count - kept.Count;
            Items = kept;
            _mesh.FacesChanged();
            return removed;
        }
    }
}
