// Part of the stand-in for the Rhino host: intersections and projections with meshes, surfaces and breps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public static partial class Intersection
    {
        /// <summary>
        /// Where the line origin + t·direction (t from tMin to tMax) meets the mesh's faces (quads
        /// as two triangles), edges and corners included: (t, face) by increasing t, one hit where
        /// it passes through an edge or corner that faces share. Faces lying along the line are not hit.
        /// Reads the mesh only, so it may run on several threads at once.
        /// </summary>
        internal static List<(double T, int Face)> MeshHits(Mesh mesh, Point3d origin, Vector3d direction, double tMin, double tMax)
        {
            const double eps = 1e-9;
            var pts = mesh.Vertices.Points;
            var faces = mesh.Faces.Items;
            var hits = new List<(double T, int Face)>();
            for (int fi = 0; fi < faces.Count; fi++)
                foreach (var (ia, ib, ic) in Mesh.Triangles(faces[fi]))
                {
                    var a = pts[ia];
                    var e1 = pts[ib] - a;
                    var e2 = pts[ic] - a;
                    var p = Vector3d.CrossProduct(direction, e2);
                    double det = e1 * p;
                    if (Math.Abs(det) <= 1e-12 * e1.Length * e2.Length * direction.Length) continue;
                    var s = origin - a;
                    double u = (s * p) / det;
                    if (u < -eps || u > 1 + eps) continue;
                    var q = Vector3d.CrossProduct(s, e1);
                    double v = (direction * q) / det;
                    if (v < -eps || u + v > 1 + eps) continue;
                    double t = (e2 * q) / det;
                    double slack = eps * Math.Max(1, Math.Abs(t));
                    if (t < tMin - slack || t > tMax + slack) continue;
                    hits.Add((Math.Min(tMax, Math.Max(tMin, t)), fi));
                }
            hits.Sort((x, y) => x.T != y.T ? x.T.CompareTo(y.T) : x.Face.CompareTo(y.Face));
            var result = new List<(double T, int Face)>();
            foreach (var h in hits)
                if (result.Count == 0 || Math.Abs(h.T - result[^1].T) > eps * Math.Max(1, Math.Abs(h.T))) result.Add(h);
            return result;
        }

        /// <summary>The parameters (t from tMin to tMax, increasing) where origin + t·direction meets the brep: exactly for a sphere, else its mesh.</summary>
        internal static List<double> BrepHits(Brep brep, Point3d origin, Vector3d direction, double tMin, double tMax)
        {
            if (!brep.IsSphere) return MeshHits(brep.Shape, origin, direction, tMin, tMax).Select(h => h.T).ToList();
            var oc = origin - brep.Center;
            double a = direction * direction, b = direction * oc, c = oc * oc - brep.Radius * brep.Radius;
            double disc = b * b - a * c;
            var result = new List<double>();
            if (a == 0 || disc < 0) return result;
            double root = Math.Sqrt(disc);
            foreach (var t in disc == 0 ? new[] { -b / a } : new[] { (-b - root) / a, (-b + root) / a })
                if (t >= tMin && t <= tMax) result.Add(t);
            return result;
        }

        /// <summary>Where the segment meets the mesh (see MeshHits), with the index of the face hit at each point.</summary>
        public static Point3d[] MeshLine(Mesh mesh, Line line, out int[] faceIds)
        {
            var hits = MeshHits(mesh, line.From, line.Direction, 0, 1);
            faceIds = hits.Select(h => h.Face).ToArray();
            return hits.Select(h => line.PointAt(h.T)).ToArray();
        }

        /// <summary>The ray parameter of the first face hit, or -1 when there is none.</summary>
        public static double MeshRay(Mesh mesh, Ray3d ray)
        {
            var hits = MeshHits(mesh, ray.Position, ray.Direction, 0, double.MaxValue);
            return hits.Count == 0 ? -1 : hits[0].T;
        }

        /// <summary>Every point where a line through one of the points, along the direction either way, meets a mesh; repeats within the tolerance dropped.</summary>
        public static Point3d[] ProjectPointsToMeshes(IEnumerable<Mesh> meshes, IEnumerable<Point3d> points, Vector3d direction, double tolerance)
        {
            var found = new List<Point3d>();
            foreach (var p in points)
                foreach (var m in meshes)
                    found.AddRange(MeshHits(m, p, direction, double.MinValue, double.MaxValue).Select(h => p + direction * h.T));
            return Point3d.CullDuplicates(found, tolerance);
        }

        /// <summary>As ProjectPointsToMeshes, for breps.</summary>
        public static Point3d[] ProjectPointsToBreps(IEnumerable<Brep> breps, IEnumerable<Point3d> points, Vector3d direction, double tolerance)
        {
            var found = new List<Point3d>();
            foreach (var p in points)
                foreach (var b in breps)
                    found.AddRange(BrepHits(b, p, direction, double.MinValue, double.MaxValue).Select(t => p + direction * t));
            return Point3d.CullDuplicates(found, tolerance);
        }

        /// <summary>The curve's segments against a shape: (curve parameter, point), increasing, repeats at segment ends dropped.</summary>
        static List<(double T, Point3d Point)> CurveHits(Curve curve, Func<Point3d, Vector3d, List<double>> hitsOnSegment)
        {
            var v = curve.Vertices;
            var ps = curve.Parameters;
            var result = new List<(double T, Point3d Point)>();
            for (int i = 0; i + 1 < v.Count; i++)
            {
                var d = v[i + 1] - v[i];
                if (d.IsZero) continue;
                foreach (var s in hitsOnSegment(v[i], d))
                {
                    double t = ps[i] + (ps[i + 1] - ps[i]) * s;
                    if (result.Count > 0 && Math.Abs(t - result[^1].T) <= 1e-9 * Math.Max(1, Math.Abs(t))) continue;
                    result.Add((t, v[i] + d * s));
                }
            }
            return result;
        }

        /// <summary>The curve parameters where the curve crosses the brep; true when worked out.</summary>
        public static bool CurveBrep(Curve curve, Brep brep, double tolerance, double angleTolerance, out double[] t)
        {
            t = CurveHits(curve, (o, d) => BrepHits(brep, o, d, 0, 1)).Select(h => h.T).ToArray();
            return true;
        }

        /// <summary>Each point where the curve crosses the surface, as a point event with its curve parameter.</summary>
        public static CurveIntersections CurveSurface(Curve curve, Surface surface, double tolerance, double overlapTolerance)
        {
            var events = CurveHits(curve, (o, d) => MeshHits(surface.Shape, o, d, 0, 1).Select(h => h.T).ToList())
                .Select(h => new IntersectionEvent { IsPoint = true, PointA = h.Point, PointB = h.Point, ParameterA = h.T });
            return new CurveIntersections(events);
        }
    }
}
