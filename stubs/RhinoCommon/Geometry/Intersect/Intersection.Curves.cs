// Part of the stand-in for the Rhino host: intersections of curves with curves, lines and planes.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry.Intersect
{
    /// <summary>
    /// Curves are polylines, so every test is segment against segment (or plane) in 3D, within the tolerance.
    /// An overlap is reported as point events at its two ends.
    /// </summary>
    public static partial class Intersection
    {
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var events = new List<IntersectionEvent>();
            for (int i = 0; i + 1 < curveA.Vertices.Count; i++)
                for (int j = 0; j + 1 < curveB.Vertices.Count; j++)
                    SegmentHits(curveA, i, curveB, j, tolerance, events);
            return Sorted(events);
        }

        /// <summary>The line is taken as the finite segment from its start to its end (parameters 0 to 1).</summary>
        public static CurveIntersections CurveLine(Curve curve, Line line, double tolerance, double overlapTolerance)
            => CurveCurve(curve, new LineCurve(line), tolerance, overlapTolerance);

        /// <summary>Crossings with non-adjacent segments of the same curve (the first and last segments of a closed curve are adjacent).</summary>
        public static CurveIntersections CurveSelf(Curve curve, double tolerance)
        {
            var events = new List<IntersectionEvent>();
            // segments no longer than the tolerance are left out, so the ones on either side count as adjacent
            var segs = new List<int>();
            for (int i = 0; i + 1 < curve.Vertices.Count; i++)
                if (curve.Vertices[i].DistanceTo(curve.Vertices[i + 1]) > tolerance) segs.Add(i);
            bool closed = curve.IsClosed;
            for (int k = 0; k < segs.Count; k++)
                for (int m = k + 2; m < segs.Count; m++)
                    if (!(closed && k == 0 && m == segs.Count - 1))
                        SegmentHits(curve, segs[k], curve, segs[m], tolerance, events);
            return Sorted(events);
        }

        /// <summary>Every crossing of the plane; a vertex within the tolerance of it is a touch, and a run lying in it is reported at its ends.
        /// ParameterB is the plane's X coordinate of the point.</summary>
        public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
        {
            var events = new List<IntersectionEvent>();
            var v = curve.Vertices;
            int n = v.Count;
            var dist = new double[n];
            for (int i = 0; i < n; i++) dist[i] = plane.DistanceTo(v[i]);
            for (int i = 0; i < n; i++)
            {
                bool on = Math.Abs(dist[i]) <= tolerance;
                if (on)
                {
                    // inside a run of vertices on the plane only the run's ends are events
                    bool prevOn = i > 0 && Math.Abs(dist[i - 1]) <= tolerance;
                    bool nextOn = i + 1 < n && Math.Abs(dist[i + 1]) <= tolerance;
                    if (!(prevOn && nextOn)) AddPlaneEvent(events, plane, v[i], curve.Parameters[i], tolerance);
                }
                else if (i + 1 < n && Math.Abs(dist[i + 1]) > tolerance && (dist[i] > 0) != (dist[i + 1] > 0))
                {
                    double s = dist[i] / (dist[i] - dist[i + 1]);
                    AddPlaneEvent(events, plane, v[i] + (v[i + 1] - v[i]) * s,
                        curve.Parameters[i] + (curve.Parameters[i + 1] - curve.Parameters[i]) * s, tolerance);
                }
            }
            return Sorted(events);
        }

        static void AddPlaneEvent(List<IntersectionEvent> events, Plane plane, Point3d p, double t, double tolerance)
        {
            plane.ClosestParameter(p, out var u, out _);
            Add(events, new IntersectionEvent { IsPoint = true, PointA = p, PointB = plane.ClosestPoint(p), ParameterA = t, ParameterB = u }, tolerance);
        }

        static CurveIntersections Sorted(List<IntersectionEvent> events)
        {
            events.Sort((x, y) => x.ParameterA.CompareTo(y.ParameterA));
            return new CurveIntersections(events);
        }

        /// <summary>
        /// Adds the event unless one at the same place on both curves is already there (a crossing through a shared
        /// vertex); a point there that is also the end of an overlap belongs to the overlap.
        /// </summary>
        static void Add(List<IntersectionEvent> events, IntersectionEvent e, double tolerance)
        {
            foreach (var o in events)
                if (o.PointA.DistanceTo(e.PointA) <= tolerance && o.PointB.DistanceTo(e.PointB) <= tolerance)
                {
                    o.IsPoint &= e.IsPoint;
                    return;
                }
            events.Add(e);
        }

        /// <summary>The meetings of segment i of A and segment j of B, as events with curve parameters.</summary>
        static void SegmentHits(Curve a, int i, Curve b, int j, double tolerance, List<IntersectionEvent> events)
        {
            Point3d a0 = a.Vertices[i], a1 = a.Vertices[i + 1], b0 = b.Vertices[j], b1 = b.Vertices[j + 1];
            // boxes apart by more than the tolerance cannot meet
            if (Math.Min(a0.X, a1.X) - tolerance > Math.Max(b0.X, b1.X) || Math.Min(b0.X, b1.X) - tolerance > Math.Max(a0.X, a1.X) ||
                Math.Min(a0.Y, a1.Y) - tolerance > Math.Max(b0.Y, b1.Y) || Math.Min(b0.Y, b1.Y) - tolerance > Math.Max(a0.Y, a1.Y) ||
                Math.Min(a0.Z, a1.Z) - tolerance > Math.Max(b0.Z, b1.Z) || Math.Min(b0.Z, b1.Z) - tolerance > Math.Max(a0.Z, a1.Z))
                return;
            foreach (var (sa, sb, point) in SegmentSegment(a0, a1, b0, b1, tolerance))
                Add(events, new IntersectionEvent
                {
                    IsPoint = point,
                    PointA = a0 + (a1 - a0) * sa,
                    PointB = b0 + (b1 - b0) * sb,
                    ParameterA = a.Parameters[i] + (a.Parameters[i + 1] - a.Parameters[i]) * sa,
                    ParameterB = b.Parameters[j] + (b.Parameters[j + 1] - b.Parameters[j]) * sb,
                }, tolerance);
        }

        static double Clamp01(double x) => Math.Max(0, Math.Min(1, x));

        /// <summary>Where two segments come within the tolerance, as positions (0..1) on each: one point, or the two ends of an overlap (not points).</summary>
        static List<(double, double, bool)> SegmentSegment(Point3d a0, Point3d a1, Point3d b0, Point3d b1, double tolerance)
        {
            var hits = new List<(double, double, bool)>();
            Vector3d u = a1 - a0, v = b1 - b0, w = a0 - b0;
            double uu = u * u, vv = v * v, uv = u * v;
            if (uu == 0 || vv == 0) return hits; // a zero-length segment: its neighbours hold its point
            double onB(Point3d p) => Clamp01(((p - b0) * v) / vv);
            double denom = uu * vv - uv * uv;
            if (denom <= 1e-12 * uu * vv)
            {
                // parallel: they meet only if collinear within the tolerance, over the shared stretch
                double ub0 = ((b0 - a0) * u) / uu, ub1 = ((b1 - a0) * u) / uu;
                if ((a0 + u * ub0).DistanceTo(b0) > tolerance) return hits;
                double lo = Math.Max(0, Math.Min(ub0, ub1)), hi = Math.Min(1, Math.Max(ub0, ub1));
                double len = Math.Sqrt(uu);
                if ((lo - hi) * len > tolerance) return hits;
                if ((hi - lo) * len <= tolerance) { double s = Clamp01((lo + hi) / 2); hits.Add((s, onB(a0 + u * s), true)); }
                else { hits.Add((lo, onB(a0 + u * lo), false)); hits.Add((hi, onB(a0 + u * hi), false)); }
                return hits;
            }
            double uw = u * w, vw = v * w;
            double sa = Clamp01((uv * vw - vv * uw) / denom);
            double tb = ((a0 + u * sa) - b0) * v / vv;
            if (tb < 0 || tb > 1) { tb = Clamp01(tb); sa = Clamp01(((b0 + v * tb) - a0) * u / uu); }
            if ((a0 + u * sa).DistanceTo(b0 + v * tb) <= tolerance) hits.Add((sa, tb, true));
            return hits;
        }
    }
}
