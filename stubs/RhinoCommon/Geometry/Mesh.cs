// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>
    /// Triangles and quads over a list of vertices (double precision inside, Point3f outside).
    /// Face normals are computed from the corners on demand; vertex normals and vertex colours
    /// are either one per vertex or absent.
    /// </summary>
    public partial class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList(this);
            Faces = new MeshFaceList(this);
            FaceNormals = new MeshFaceNormalList(this);
            Normals = new MeshVertexNormalList(this);
            VertexColors = new MeshVertexColorList(this);
        }

        public MeshVertexList Vertices { get; private set; }
        public MeshFaceList Faces { get; private set; }
        public MeshFaceNormalList FaceNormals { get; private set; }
        public MeshVertexNormalList Normals { get; private set; }
        public MeshVertexColorList VertexColors { get; private set; }

        private protected override void CopyInto()
        {
            var (pts, faces, normals, colors) = (Vertices.Points, Faces.Items, Normals.Items, VertexColors.Items);
            Vertices = new MeshVertexList(this) { Points = new List<Point3d>(pts) };
            Faces = new MeshFaceList(this) { Items = new List<MeshFace>(faces) };
            FaceNormals = new MeshFaceNormalList(this);
            Normals = new MeshVertexNormalList(this) { Items = new List<Vector3f>(normals) };
            VertexColors = new MeshVertexColorList(this) { Items = new List<Color>(colors) };
        }

        private protected override void ApplyTransform(Transform xform)
        {
            var pts = Vertices.Points;
            for (int i = 0; i < pts.Count; i++) pts[i] = xform * pts[i];
            FacesChanged();
        }

        private protected override IEnumerable<Point3d> BoxPoints() => Vertices.Points;

        public override bool IsValid
        {
            get
            {
                int n = Vertices.Count;
                return n > 0 && Faces.Count > 0 && Faces.Items.All(f => f.Corners.All(i => i >= 0 && i < n));
            }
        }

        public Mesh DuplicateMesh() => (Mesh)Duplicate();

        #region helpers for this area

        /// <summary>The face's normal scaled by its area (for a quad, half the cross product of its diagonals).</summary>
        internal static Vector3d AreaVector(List<Point3d> pts, MeshFace f)
        {
            var a = pts[f.A]; var b = pts[f.B]; var c = pts[f.C];
            var v = f.IsQuad ? Vector3d.CrossProduct(c - a, pts[f.D] - b) : Vector3d.CrossProduct(b - a, c - a);
            return v * 0.5;
        }

        /// <summary>An area below which the face counts as having none, relative to its size.</summary>
        internal static double ZeroArea(List<Point3d> pts, MeshFace f)
        {
            double size = 0;
            foreach (var i in f.Corners) size = Math.Max(size, pts[i].DistanceToSquared(pts[f.A]));
            return 1e-12 * size;
        }

        /// <summary>The face as one or two triangles of vertex indices (a quad is split along A-C).</summary>
        internal static IEnumerable<(int A, int B, int C)> Triangles(MeshFace f)
        {
            yield return (f.A, f.B, f.C);
            if (f.IsQuad) yield return (f.A, f.C, f.D);
        }

        /// <summary>Vertices at the same place share one id: the mesh's topology, whatever its welding.</summary>
        internal int[] TopologyIds()
        {
            var ids = new Dictionary<Point3d, int>();
            var pts = Vertices.Points;
            var result = new int[pts.Count];
            for (int i = 0; i < pts.Count; i++)
            {
                if (!ids.TryGetValue(pts[i], out var id)) ids[pts[i]] = id = ids.Count;
                result[i] = id;
            }
            return result;
        }

        /// <summary>Keeps the vertices whose map entry is not negative, at that new index, and renumbers the faces.</summary>
        internal void Renumber(int[] map, int count)
        {
            List<T> Remap<T>(List<T> items)
            {
                if (items.Count != map.Length) return new List<T>();
                var r = new T[count];
                for (int i = 0; i < map.Length; i++) if (map[i] >= 0) r[map[i]] = items[i];
                return r.ToList();
            }
            Vertices.Points = Remap(Vertices.Points);
            Normals.Items = Remap(Normals.Items);
            VertexColors.Items = Remap(VertexColors.Items);
            Faces.Items = Faces.Items.Select(f => new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D])).ToList();
        }

        /// <summary>A new mesh of the given faces and the vertices they use, with their normals and colours.</summary>
        internal Mesh Subset(IEnumerable<int> faceIndices)
        {
            var m = DuplicateMesh();
            m.Faces.Items = faceIndices.Select(i => Faces.Items[i]).ToList();
            m.Vertices.CullUnused();
            return m;
        }

        /// <summary>Keeps computed vertex normals in step after faces or vertices changed.</summary>
        internal void FacesChanged()
        {
            if (Normals.Items.Count > 0) Normals.ComputeNormals();
        }

        #endregion

        public void Append(Mesh other)
        {
            if (other == null) return;
            bool wasEmpty = Vertices.Count == 0;
            int offset = Vertices.Count;
            bool normals = wasEmpty ? other.Normals.Items.Count > 0 : Normals.Items.Count > 0 && other.Normals.Items.Count == other.Vertices.Count;
            bool colors = wasEmpty ? other.VertexColors.Count > 0 : VertexColors.Count > 0 && other.VertexColors.Count == other.Vertices.Count;
            Vertices.Points.AddRange(other.Vertices.Points);
            foreach (var f in other.Faces.Items) Faces.Items.Add(new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset));
            if (normals) Normals.Items.AddRange(other.Normals.Items); else Normals.Items.Clear();
            if (colors) VertexColors.Items.AddRange(other.VertexColors.Items); else VertexColors.Items.Clear();
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            foreach (var m in meshes) Append(m);
        }

        /// <summary>Removes faces that refer to missing vertices and vertices no face uses.</summary>
        public bool Compact()
        {
            int n = Vertices.Count;
            Faces.Items.RemoveAll(f => f.Corners.Any(i => i < 0 || i >= n));
            Vertices.CullUnused();
            return true;
        }

        /// <summary>
        /// Reverses the faces' corner order (so their normals, which are computed from it, turn
        /// over) and turns stored vertex normals over.
        /// </summary>
        public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            if (faceOrientation) Faces.Items = Faces.Items.Select(f => f.Flipped).ToList();
            if (vertexNormals) Normals.Items = Normals.Items.Select(v => new Vector3f(-v.X, -v.Y, -v.Z)).ToList();
        }

        /// <summary>Face normals are always current; this recomputes the vertex normals.</summary>
        public void RebuildNormals() => Normals.ComputeNormals();

        /// <summary>
        /// Gives faces their own copies of a shared vertex where their normals differ by the angle
        /// (radians) or more, so an angle of 0 gives every face its own vertices.
        /// </summary>
        public void Unweld(double angleToleranceRadians, bool modifyNormals)
        {
            var pts = Vertices.Points;
            bool hasNormals = Normals.Items.Count == pts.Count && pts.Count > 0;
            bool hasColors = VertexColors.Count == pts.Count && pts.Count > 0;
            var faceNormal = Faces.Items.Select(f => AreaVector(pts, f)).ToList();
            var newPts = new List<Point3d>();
            var newNormals = new List<Vector3f>();
            var newColors = new List<Color>();
            // per vertex: the groups of faces that keep sharing one copy, by first face's normal
            var groups = new Dictionary<int, List<(int Face, int NewIndex)>>();
            var faces = Faces.Items.ToList();
            for (int fi = 0; fi < faces.Count; fi++)
            {
                var corners = faces[fi].Corners;
                for (int k = 0; k < corners.Length; k++)
                {
                    int v = corners[k];
                    if (!groups.TryGetValue(v, out var list)) groups[v] = list = new List<(int, int)>();
                    int index = -1;
                    foreach (var g in list)
                        if (Vector3d.VectorAngle(faceNormal[g.Face], faceNormal[fi]) < angleToleranceRadians) { index = g.NewIndex; break; }
                    if (index < 0)
                    {
                        index = newPts.Count;
                        newPts.Add(pts[v]);
                        if (hasNormals) newNormals.Add(modifyNormals ? (Vector3f)Unit(faceNormal[fi]) : Normals.Items[v]);
                        if (hasColors) newColors.Add(VertexColors.Items[v]);
                        list.Add((fi, index));
                    }
                    corners[k] = index;
                }
                faces[fi] = corners.Length == 4 ? new MeshFace(corners[0], corners[1], corners[2], corners[3]) : new MeshFace(corners[0], corners[1], corners[2]);
            }
            Vertices.Points = newPts;
            Faces.Items = faces;
            Normals.Items = newNormals;
            VertexColors.Items = newColors;
        }

        static Vector3d Unit(Vector3d v) { v.Unitize(); return v; }

        /// <summary>The enclosed volume by the divergence theorem (positive when the faces point outwards).</summary>
        public double Volume()
        {
            var pts = Vertices.Points;
            if (pts.Count == 0) return 0;
            var o = pts[0];
            double sum = 0;
            foreach (var f in Faces.Items)
                foreach (var (a, b, c) in Triangles(f))
                    sum += (pts[a] - o) * Vector3d.CrossProduct(pts[b] - o, pts[c] - o);
            return sum / 6;
        }

        /// <summary>Edges (between places, whatever the welding) that one face uses, each as it runs in that face.</summary>
        internal List<(int From, int To)> NakedEdges()
        {
            var topo = TopologyIds();
            var count = new Dictionary<(int, int), int>();
            var directed = new List<(int From, int To, int Ta, int Tb)>();
            foreach (var f in Faces.Items)
            {
                var c = f.Corners;
                for (int k = 0; k < c.Length; k++)
                {
                    int a = c[k], b = c[(k + 1) % c.Length];
                    int ta = topo[a], tb = topo[b];
                    if (ta == tb) continue;
                    var key = (Math.Min(ta, tb), Math.Max(ta, tb));
                    count[key] = count.TryGetValue(key, out var n) ? n + 1 : 1;
                    directed.Add((a, b, ta, tb));
                }
            }
            return directed.Where(e => count[(Math.Min(e.Ta, e.Tb), Math.Max(e.Ta, e.Tb))] == 1).Select(e => (e.From, e.To)).ToList();
        }

        public bool IsClosed => Faces.Count > 0 && NakedEdges().Count == 0;

        /// <summary>The naked edges joined end to end into polylines; a closed loop repeats its first point.</summary>
        public Polyline[] GetNakedEdges()
        {
            var pts = Vertices.Points;
            var edges = NakedEdges().Select(e => (pts[e.From], pts[e.To])).ToList();
            var chains = JoinSegments(edges);
            return chains.Select(c => new Polyline(c)).ToArray();
        }

        /// <summary>
        /// Joins segments that meet end to end (at equal keys, either way round) into chains:
        /// open chains start at a free end; a closed chain repeats its first key.
        /// </summary>
        internal static List<List<T>> JoinSegments<T>(List<(T From, T To)> segments)
        {
            var at = new Dictionary<T, List<int>>();
            void Note(T p, int i) { if (!at.TryGetValue(p, out var l)) at[p] = l = new List<int>(); l.Add(i); }
            for (int i = 0; i < segments.Count; i++) { Note(segments[i].From, i); Note(segments[i].To, i); }
            var used = new bool[segments.Count];
            var chains = new List<List<T>>();
            List<T> Walk(T start)
            {
                var chain = new List<T> { start };
                var p = start;
                while (true)
                {
                    int next = at[p].FirstOrDefault(i => !used[i], -1);
                    if (next < 0) break;
                    used[next] = true;
                    p = EqualityComparer<T>.Default.Equals(segments[next].From, p) ? segments[next].To : segments[next].From;
                    chain.Add(p);
                }
                return chain;
            }
            // open chains first, from ends where an odd number of segments meet
            foreach (var kv in at.Where(kv => kv.Value.Count % 2 == 1).ToList())
                while (kv.Value.Any(i => !used[i])) chains.Add(Walk(kv.Key));
            for (int i = 0; i < segments.Count; i++)
                if (!used[i]) chains.Add(Walk(segments[i].From));
            return chains;
        }

        /// <summary>
        /// A copy moved by the distance against its vertex normals (the area-weighted normals of the
        /// faces around each place), as Rhino documents it and as cut/fill relies on (a positive
        /// cut height goes down from an upward surface). Solidified, the copy and the original,
        /// turned to face outwards, are joined by walls along the naked edges into one closed mesh.
        /// </summary>
        public Mesh Offset(double distance, bool solidify)
        {
            var pts = Vertices.Points;
            var topo = TopologyIds();
            var sums = new Vector3d[pts.Count];
            foreach (var f in Faces.Items)
            {
                var n = AreaVector(pts, f);
                foreach (var i in f.Corners) sums[topo[i]] += n;
            }
            var moved = new Mesh();
            for (int i = 0; i < pts.Count; i++) moved.Vertices.Add(pts[i] - Unit(sums[topo[i]]) * distance);
            moved.Faces.Items.AddRange(Faces.Items);
            if (!solidify) return moved;

            int n0 = pts.Count;
            var result = new Mesh();
            result.Vertices.Points.AddRange(pts);
            result.Vertices.Points.AddRange(moved.Vertices.Points);
            foreach (var f in Faces.Items)
            {
                var copy = new MeshFace(f.A + n0, f.B + n0, f.C + n0, f.D + n0);
                result.Faces.Items.Add(distance > 0 ? f : f.Flipped);
                result.Faces.Items.Add(distance > 0 ? copy.Flipped : copy);
            }
            foreach (var (a, b) in NakedEdges())
                result.Faces.Items.Add(distance > 0 ? new MeshFace(b, a, a + n0, b + n0) : new MeshFace(a, b, b + n0, a + n0));
            return result;
        }

        /// <summary>A grid of quads on the plane over the two intervals, counter-clockwise about the plane's normal.</summary>
        public static Mesh CreateFromPlane(Plane plane, Interval xInterval, Interval yInterval, int xCount, int yCount)
        {
            if (xCount < 1 || yCount < 1) return null;
            var m = new Mesh();
            for (int j = 0; j <= yCount; j++)
                for (int i = 0; i <= xCount; i++)
                    m.Vertices.Add(plane.PointAt(xInterval.ParameterAt((double)i / xCount), yInterval.ParameterAt((double)j / yCount)));
            for (int j = 0; j < yCount; j++)
                for (int i = 0; i < xCount; i++)
                {
                    int a = j * (xCount + 1) + i;
                    m.Faces.AddFace(a, a + 1, a + xCount + 2, a + xCount + 1);
                }
            return m;
        }

        /// <summary>The brep's mesh, as one piece.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep?.Shape == null) return Array.Empty<Mesh>();
            return new[] { brep.Shape.DuplicateMesh() };
        }
    }
}
