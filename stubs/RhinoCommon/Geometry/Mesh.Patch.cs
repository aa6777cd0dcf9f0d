// Part of the stand-in for the Rhino host: Mesh.CreatePatch, a constrained Delaunay triangulation in plan.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Mesh
    {
        /// <summary>
        /// Triangulates in plan (XY) the region inside the outer boundary and outside the inner
        /// boundaries (holes; those not within the outer boundary are ignored), through the
        /// boundaries' vertices, the vertices of the both-side curves and the points, keeping their Z.
        /// Boundary and curve segments are edges of the result (split where they cross or pass
        /// through a vertex); elsewhere the triangles are Delaunay. Faces run counter-clockwise in
        /// plan, so their normals point up. The angle tolerance, surface, trimback and divisions
        /// play no part. Null when the outer boundary encloses nothing.
        /// </summary>
        public static Mesh CreatePatch(Polyline outerBoundary, double angleToleranceRadians, Surface pullbackSurface, IEnumerable<Curve> innerBoundaryCurves, IEnumerable<Curve> innerBothSideCurves, IEnumerable<Point3d> innerPoints, bool trimback, int divisions)
        {
            var outer = Ring(outerBoundary);
            if (outer.Count < 3) return null;
            var holes = (innerBoundaryCurves ?? Enumerable.Empty<Curve>()).Where(c => c != null).Select(c => Ring(c.Vertices)).Where(r => r.Count >= 3).ToList();
            var lines = (innerBothSideCurves ?? Enumerable.Empty<Curve>()).Where(c => c != null && c.Vertices.Count >= 2).Select(c => c.Vertices.ToList()).ToList();
            var points = (innerPoints ?? Enumerable.Empty<Point3d>()).ToList();

            var all = outer.Concat(holes.SelectMany(h => h)).Concat(lines.SelectMany(l => l)).Concat(points).ToList();
            var box = new BoundingBox(all);
            double size = Math.Max(box.Max.X - box.Min.X, box.Max.Y - box.Min.Y);
            if (!(size > 0)) return null;
            double tol = 1e-9 * size;

            holes = holes.Where(h => h.All(p => Curve.PlanSide(outer, p, tol) >= 0)).ToList();
            var rings = new List<List<Point3d>> { outer };
            rings.AddRange(holes);

            // constraint chains: each ring closed, each line open
            var chains = rings.Select(r => r.Append(r[0]).ToList()).Concat(lines).ToList();
            var segments = chains.SelectMany(c => c.Zip(c.Skip(1), (a, b) => (A: a, B: b))).ToList();

            var cdt = new PlanTriangulation(box.Min, size, tol);
            var chainIndices = chains.Select(c => c.Select(cdt.Insert).ToList()).ToList();
            // where constraint segments cross, a vertex at the crossing (Z along the earlier one)
            for (int i = 0; i < segments.Count; i++)
                for (int j = i + 1; j < segments.Count; j++)
                    if (PlanCrossing(segments[i].A, segments[i].B, segments[j].A, segments[j].B, out var at)) cdt.Insert(at);
            foreach (var p in points) cdt.Insert(p);
            foreach (var c in chainIndices)
                for (int k = 0; k + 1 < c.Count; k++) cdt.Constrain(c[k], c[k + 1]);

            var mesh = new Mesh();
            var map = new Dictionary<int, int>();
            int V(int i) { if (!map.TryGetValue(i, out var m)) map[i] = m = mesh.Vertices.Add(cdt.Points[i]); return m; }
            foreach (var (a, b, c) in cdt.Triangles())
            {
                var pa = cdt.Points[a]; var pb = cdt.Points[b]; var pc = cdt.Points[c];
                var centroid = new Point3d((pa.X + pb.X + pc.X) / 3, (pa.Y + pb.Y + pc.Y) / 3, 0);
                if (Curve.PlanSide(outer, centroid, 0) <= 0 || holes.Any(h => Curve.PlanSide(h, centroid, 0) > 0)) continue;
                mesh.Faces.AddFace(V(a), V(b), V(c));
            }
            return mesh.Faces.Count > 0 ? mesh : null;
        }

        /// <summary>A closed polyline's distinct corners in order, without the closing repeat.</summary>
        static List<Point3d> Ring(IEnumerable<Point3d> polyline)
        {
            var r = new List<Point3d>();
            foreach (var p in polyline)
                if (r.Count == 0 || p.X != r[^1].X || p.Y != r[^1].Y) r.Add(p);
            while (r.Count > 1 && r[^1].X == r[0].X && r[^1].Y == r[0].Y) r.RemoveAt(r.Count - 1);
            return r;
        }

        /// <summary>Whether two segments cross in plan at a point inside both; the point has Z along the first.</summary>
        static bool PlanCrossing(Point3d a, Point3d b, Point3d c, Point3d d, out Point3d at)
        {
            at = Point3d.Unset;
            double rx = b.X - a.X, ry = b.Y - a.Y, sx = d.X - c.X, sy = d.Y - c.Y;
            double den = rx * sy - ry * sx;
            if (den == 0) return false;
            double t = ((c.X - a.X) * sy - (c.Y - a.Y) * sx) / den;
            double u = ((c.X - a.X) * ry - (c.Y - a.Y) * rx) / den;
            const double e = 1e-9;
            if (t <= e || t >= 1 - e || u <= e || u >= 1 - e) return false;
            at = a + (b - a) * t;
            return true;
        }

        /// <summary>
        /// A triangulation of points in plan, held as a map from each directed edge of a
        /// counter-clockwise triangle to the triangle's third corner. Points go in first (each one
        /// splits the triangle or edge it lands on, then edges are flipped until Delaunay); then
        /// constraint segments are brought in by flipping the edges that cross them, and the
        /// triangulation is made Delaunay again except across constraints. Three far corners
        /// enclose everything; triangles on them are left out at the end.
        /// </summary>
        sealed class PlanTriangulation
        {
            internal readonly List<Point3d> Points = new List<Point3d>();
            readonly List<double> _x = new List<double>(), _y = new List<double>();
            readonly Dictionary<(int, int), int> _apex = new Dictionary<(int, int), int>();
            readonly HashSet<(int, int)> _fixed = new HashSet<(int, int)>();
            readonly Point3d _origin;
            readonly double _tol;
            (int, int) _last;

            internal PlanTriangulation(Point3d origin, double size, double tolerance)
            {
                _origin = origin;
                _tol = tolerance;
                // the far corners (indices 0, 1, 2) enclose the box [0, size]² by a wide margin
                Add(-10 * size, -10 * size, Point3d.Origin);
                Add(30 * size, -10 * size, Point3d.Origin);
                Add(-10 * size, 30 * size, Point3d.Origin);
                AddTriangle(0, 1, 2);
            }

            int Add(double x, double y, Point3d p) { _x.Add(x); _y.Add(y); Points.Add(p); return Points.Count - 1; }

            void AddTriangle(int a, int b, int c) { _apex[(a, b)] = c; _apex[(b, c)] = a; _apex[(c, a)] = b; _last = (a, b); }
            void RemoveTriangle(int a, int b, int c) { _apex.Remove((a, b)); _apex.Remove((b, c)); _apex.Remove((c, a)); }

            double Orient(int a, int b, int c) => (_x[b] - _x[a]) * (_y[c] - _y[a]) - (_y[b] - _y[a]) * (_x[c] - _x[a]);
            double Length(int a, int b) => Math.Sqrt((_x[b] - _x[a]) * (_x[b] - _x[a]) + (_y[b] - _y[a]) * (_y[b] - _y[a]));

            /// <summary>Whether d is clearly inside the circle through the counter-clockwise a, b, c.</summary>
            bool InCircle(int a, int b, int c, int d)
            {
                double adx = _x[a] - _x[d], ady = _y[a] - _y[d], bdx = _x[b] - _x[d], bdy = _y[b] - _y[d], cdx = _x[c] - _x[d], cdy = _y[c] - _y[d];
                double al = adx * adx + ady * ady, bl = bdx * bdx + bdy * bdy, cl = cdx * cdx + cdy * cdy;
                double det = al * (bdx * cdy - cdx * bdy) + bl * (cdx * ady - adx * cdy) + cl * (adx * bdy - bdx * ady);
                double scale = al * (Math.Abs(bdx * cdy) + Math.Abs(cdx * bdy)) + bl * (Math.Abs(cdx * ady) + Math.Abs(adx * cdy)) + cl * (Math.Abs(adx * bdy) + Math.Abs(bdx * ady));
                return det > 1e-12 * scale;
            }

            /// <summary>Adds a point (or finds the vertex already within the tolerance of it in plan); returns its index.</summary>
            internal int Insert(Point3d p)
            {
                int q = Add(p.X - _origin.X, p.Y - _origin.Y, p);
                var (a, b, c) = Locate(q);
                foreach (var v in new[] { a, b, c })
                    if (v > 2 && Length(v, q) <= _tol) { Drop(q); return v; }
                // on an edge (within the tolerance): move onto it and split both triangles there
                foreach (var (u, v, w) in new[] { (a, b, c), (b, c, a), (c, a, b) })
                {
                    if (Math.Abs(Orient(u, v, q)) > _tol * Length(u, v)) continue;
                    double t = ((_x[q] - _x[u]) * (_x[v] - _x[u]) + (_y[q] - _y[u]) * (_y[v] - _y[u])) / (Length(u, v) * Length(u, v));
                    _x[q] = _x[u] + (_x[v] - _x[u]) * t;
                    _y[q] = _y[u] + (_y[v] - _y[u]) * t;
                    RemoveTriangle(u, v, w);
                    var stack = new Stack<(int, int)>();
                    AddTriangle(q, v, w); stack.Push((v, w));
                    AddTriangle(q, w, u); stack.Push((w, u));
                    if (_apex.TryGetValue((v, u), out var d))
                    {
                        RemoveTriangle(v, u, d);
                        AddTriangle(q, u, d); stack.Push((u, d));
                        AddTriangle(q, d, v); stack.Push((d, v));
                    }
                    Legalize(q, stack);
                    return q;
                }
                RemoveTriangle(a, b, c);
                AddTriangle(q, a, b); AddTriangle(q, b, c); AddTriangle(q, c, a);
                Legalize(q, new Stack<(int, int)>(new[] { (a, b), (b, c), (c, a) }));
                return q;
            }

            void Drop(int q) { _x.RemoveAt(q); _y.RemoveAt(q); Points.RemoveAt(q); }

            /// <summary>The triangle holding the vertex q (on or within the tolerance of its edges), walking from the last one made.</summary>
            (int, int, int) Locate(int q)
            {
                var e = _apex.ContainsKey(_last) ? _last : _apex.Keys.First();
                var (a, b) = e;
                int c = _apex[e];
                for (int step = 0, limit = 4 * _apex.Count + 100; step < limit; step++)
                {
                    bool moved = false;
                    foreach (var (u, v) in new[] { (a, b), (b, c), (c, a) }.Skip(step % 3).Concat(new[] { (a, b), (b, c), (c, a) }.Take(step % 3)))
                    {
                        if (Orient(u, v, q) >= 0 || Math.Abs(Orient(u, v, q)) <= _tol * Length(u, v)) continue;
                        if (!_apex.TryGetValue((v, u), out var w)) continue;
                        (a, b, c) = (v, u, w);
                        moved = true;
                        break;
                    }
                    if (!moved) return (a, b, c);
                }
                // fallback: the triangle the point is least outside of
                return _apex.Where(kv => kv.Key.Item1 < kv.Key.Item2 && kv.Key.Item1 < kv.Value)
                    .Select(kv => (kv.Key.Item1, kv.Key.Item2, kv.Value))
                    .OrderByDescending(t => Math.Min(Orient(t.Item1, t.Item2, q), Math.Min(Orient(t.Item2, t.Item3, q), Orient(t.Item3, t.Item1, q))))
                    .First();
            }

            /// <summary>Flips the edges (u, v) of triangles (q, u, v) while the vertex across them is in the circle.</summary>
            void Legalize(int q, Stack<(int, int)> stack)
            {
                while (stack.Count > 0)
                {
                    var (u, v) = stack.Pop();
                    if (!_apex.TryGetValue((u, v), out var w) || w != q || _fixed.Contains(Key(u, v))) continue;
                    if (!_apex.TryGetValue((v, u), out var d) || !InCircle(q, u, v, d)) continue;
                    Flip(u, v);
                    stack.Push((u, d));
                    stack.Push((d, v));
                }
            }

            static (int, int) Key(int u, int v) => u < v ? (u, v) : (v, u);

            /// <summary>Replaces the edge (u, v) of the two triangles beside it by the other diagonal; returns that diagonal.</summary>
            (int, int) Flip(int u, int v)
            {
                int w1 = _apex[(u, v)], w2 = _apex[(v, u)];
                RemoveTriangle(u, v, w1);
                RemoveTriangle(v, u, w2);
                AddTriangle(w1, u, w2);
                AddTriangle(w2, v, w1);
                return (w1, w2);
            }

            bool Crosses(int a, int b, int u, int v)
            {
                double o1 = Orient(a, b, u), o2 = Orient(a, b, v), o3 = Orient(u, v, a), o4 = Orient(u, v, b);
                return ((o1 > 0 && o2 < 0) || (o1 < 0 && o2 > 0)) && ((o3 > 0 && o4 < 0) || (o3 < 0 && o4 > 0));
            }

            /// <summary>Makes the segment between two vertices a fixed edge (split at any vertex on it).</summary>
            internal void Constrain(int a, int b)
            {
                var pending = new Stack<(int, int)>();
                pending.Push((a, b));
                while (pending.Count > 0)
                {
                    (a, b) = pending.Pop();
                    if (a == b) continue;
                    if (_apex.ContainsKey((a, b)) || _apex.ContainsKey((b, a))) { _fixed.Add(Key(a, b)); continue; }
                    // a vertex on the segment splits it
                    double len = Length(a, b);
                    int on = -1; double best = double.MaxValue;
                    for (int v = 3; v < _x.Count; v++)
                    {
                        if (v == a || v == b || Math.Abs(Orient(a, b, v)) > _tol * len) continue;
                        double t = ((_x[v] - _x[a]) * (_x[b] - _x[a]) + (_y[v] - _y[a]) * (_y[b] - _y[a])) / (len * len);
                        if (t > 0 && t < 1 && t < best) { best = t; on = v; }
                    }
                    if (on >= 0) { pending.Push((on, b)); pending.Push((a, on)); continue; }

                    var crossing = new Queue<(int, int)>(_apex.Keys.Where(k => k.Item1 < k.Item2 && Crosses(a, b, k.Item1, k.Item2)));
                    var made = new List<(int, int)>();
                    for (int guard = 0, limit = 50 * crossing.Count + 1000; crossing.Count > 0 && guard < limit; guard++)
                    {
                        var (u, v) = crossing.Dequeue();
                        if (!_apex.TryGetValue((u, v), out var w1) || !_apex.TryGetValue((v, u), out var w2)) continue;
                        double o1 = Orient(w1, w2, u), o2 = Orient(w1, w2, v);
                        // only a strictly convex quadrilateral can take the other diagonal
                        if (!((o1 > 0 && o2 < 0) || (o1 < 0 && o2 > 0)) || _fixed.Contains(Key(u, v))) { crossing.Enqueue((u, v)); continue; }
                        var n = Flip(u, v);
                        if (Crosses(a, b, n.Item1, n.Item2)) crossing.Enqueue(n); else made.Add(n);
                    }
                    if (!_apex.ContainsKey((a, b)) && !_apex.ContainsKey((b, a))) continue; // could not be brought in
                    _fixed.Add(Key(a, b));
                    // Delaunay again among the new edges, never across a constraint
                    bool again = true;
                    for (int pass = 0; again && pass < 1000; pass++)
                    {
                        again = false;
                        for (int i = 0; i < made.Count; i++)
                        {
                            var (u, v) = made[i];
                            if (_fixed.Contains(Key(u, v)) || !_apex.TryGetValue((u, v), out var w1) || !_apex.TryGetValue((v, u), out var w2)) continue;
                            if (!InCircle(u, v, w1, w2)) continue;
                            made[i] = Flip(u, v);
                            again = true;
                        }
                    }
                }
            }

            /// <summary>The triangles that do not use a far corner, each once, counter-clockwise.</summary>
            internal IEnumerable<(int, int, int)> Triangles() =>
                _apex.Where(kv => kv.Key.Item1 < kv.Key.Item2 && kv.Key.Item1 < kv.Value && kv.Key.Item1 > 2)
                    .Select(kv => (kv.Key.Item1, kv.Key.Item2, kv.Value));
        }
    }
}
