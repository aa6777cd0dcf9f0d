// Part of the stand-in for the Rhino host: contours of a mesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Mesh
    {
        /// <summary>The mesh cut by the plane.</summary>
        public static Curve[] CreateContourCurves(Mesh meshToContour, Plane sectionPlane)
        {
            var axis = sectionPlane.ZAxis;
            axis.Unitize();
            return Contours(meshToContour, sectionPlane.Origin, axis, new[] { 0.0 });
        }

        public static Curve[] CreateContourCurves(Mesh meshToContour, Point3d contourStart, Point3d contourEnd, double interval, double tolerance) =>
            CreateContourCurves(meshToContour, contourStart, contourEnd, interval);

        /// <summary>
        /// The mesh cut by planes square to start→end, at the start and every interval from it up
        /// to the end.
        /// </summary>
        public static Curve[] CreateContourCurves(Mesh meshToContour, Point3d contourStart, Point3d contourEnd, double interval)
        {
            var axis = contourEnd - contourStart;
            double length = axis.Length;
            if (meshToContour == null || meshToContour.Vertices.Count == 0 || !(length > 0) || !(interval > 0)) return Array.Empty<Curve>();
            axis.Unitize();
            var heights = meshToContour.Vertices.Points.Select(p => (p - contourStart) * axis).ToList();
            long first = Math.Max(0, (long)Math.Ceiling(heights.Min() / interval));
            long last = (long)Math.Floor(Math.Min(heights.Max(), length) / interval + 1e-9);
            var levels = new List<double>();
            for (long k = first; k <= last; k++) levels.Add(k * interval);
            return Contours(meshToContour, contourStart, axis, levels);
        }

        /// <summary>
        /// Cuts every face (quads as two triangles) at each level along the unit axis from the
        /// origin and joins the cuts into polylines. A corner counts as above a level when it is at
        /// or over it, so a cut through a corner passes through that corner once; an edge with both
        /// corners on the level is cut whichever side the third corner lies. Every point lies
        /// exactly on its level; for an axis along Z its Z is the level's own value.
        /// </summary>
        static Curve[] Contours(Mesh mesh, Point3d origin, Vector3d axis, IEnumerable<double> levels)
        {
            var pts = mesh.Vertices.Points;
            var topo = mesh.TopologyIds();
            bool alongZ = axis.X == 0 && axis.Y == 0;
            // heights along the axis; along Z, the signed Z itself so levels compare exactly
            var h = pts.Select(p => alongZ ? axis.Z * p.Z : (p - origin) * axis).ToArray();
            var result = new List<Curve>();
            foreach (var step in levels)
            {
                double levelZ = origin.Z + axis.Z * step;
                double level = alongZ ? axis.Z * levelZ : step;
                Point3d OnLevel(Point3d p) => alongZ ? new Point3d(p.X, p.Y, levelZ) : p + axis * (level - (p - origin) * axis);

                // a cut point is a corner on the level, or a place on an edge between a corner below and one above
                var points = new Dictionary<(int, int), Point3d>();
                (int, int) Cut(int below, int above)
                {
                    if (h[above] == level) { points[(topo[above], -1)] = OnLevel(pts[above]); return (topo[above], -1); }
                    var key = (Math.Min(topo[below], topo[above]), Math.Max(topo[below], topo[above]));
                    if (!points.ContainsKey(key))
                    {
                        double t = (level - h[below]) / (h[above] - h[below]);
                        points[key] = OnLevel(pts[below] + (pts[above] - pts[below]) * t);
                    }
                    return key;
                }

                var segments = new HashSet<((int, int), (int, int))>();
                foreach (var f in mesh.Faces.Items)
                    foreach (var (a, b, c) in Triangles(f))
                    {
                        var corner = new[] { a, b, c };
                        var cuts = new List<(int, int)>();
                        for (int k = 0; k < 3; k++)
                        {
                            int i = corner[k], j = corner[(k + 1) % 3];
                            bool ai = h[i] >= level, aj = h[j] >= level;
                            if (ai != aj) cuts.Add(ai ? Cut(j, i) : Cut(i, j));
                        }
                        var on = corner.Where(i => h[i] == level).ToArray();
                        if (on.Length == 2) cuts = on.Select(i => Cut(i, i)).ToList();
                        if (cuts.Count != 2 || cuts[0] == cuts[1]) continue;
                        var s = cuts[0].CompareTo(cuts[1]) < 0 ? (cuts[0], cuts[1]) : (cuts[1], cuts[0]);
                        segments.Add(s);
                    }

                foreach (var chain in JoinSegments(segments.ToList()))
                    if (chain.Count > 1) result.Add(new PolylineCurve(chain.Select(k => points[k])));
            }
            return result.ToArray();
        }
    }
}
