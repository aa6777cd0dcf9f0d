// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
    /// <summary>
    /// Every curve is held as a polyline: its vertices, with one increasing parameter per vertex.
    /// </summary>
    public class Curve : GeometryBase
    {
        internal List<Point3d> Vertices = new List<Point3d>();
        internal List<double> Parameters = new List<double>();

        internal Curve() { }

        internal Curve(IEnumerable<Point3d> points)
        {
            Vertices.AddRange(points);
            for (int i = 0; i < Vertices.Count; i++) Parameters.Add(i);
        }

        private protected override void CopyInto()
        {
            Vertices = new List<Point3d>(Vertices);
            Parameters = new List<double>(Parameters);
        }

        private protected override void ApplyTransform(Transform xform)
        {
            for (int i = 0; i < Vertices.Count; i++) Vertices[i] = xform * Vertices[i];
        }

        private protected override IEnumerable<Point3d> BoxPoints() => Vertices;

        public override bool IsValid => Vertices.Count >= 2 && GetLength() > 0;
        public Curve DuplicateCurve() => (Curve)Duplicate();
        public Interval Domain
        {
            get => Parameters.Count == 0 ? new Interval(0, 0) : new Interval(Parameters[0], Parameters[Parameters.Count - 1]);
            set
            {
                var d = Domain;
                for (int i = 0; i < Parameters.Count; i++)
                    Parameters[i] = d.Length == 0 ? value.T0 : value.ParameterAt(d.NormalizedParameterAt(Parameters[i]));
            }
        }

        public Point3d PointAtStart => Vertices.Count == 0 ? Point3d.Unset : Vertices[0];
        public Point3d PointAtEnd => Vertices.Count == 0 ? Point3d.Unset : Vertices[Vertices.Count - 1];
        public bool IsClosed => Vertices.Count > 2 && PointAtStart.DistanceTo(PointAtEnd) <= RhinoMath.ZeroTolerance;
        public double GetLength() { double l = 0; for (int i = 1; i < Vertices.Count; i++) l += Vertices[i - 1].DistanceTo(Vertices[i]); return l; }
        public bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(Vertices); return Vertices.Count >= 2; }
        public NurbsCurve ToNurbsCurve() => new NurbsCurve(Vertices) { Parameters = new List<double>(Parameters) };

        public bool Reverse()
        {
            Vertices.Reverse();
            var d = Domain;
            var ps = new List<double>();
            for (int i = Parameters.Count - 1; i >= 0; i--) ps.Add(d.T0 + d.T1 - Parameters[i]);
            Parameters = ps;
            return true;
        }

        /// <summary>The segment that holds the parameter, and where on it (0..1).</summary>
        internal int SegmentAt(double t, out double s)
        {
            int n = Vertices.Count;
            s = 0;
            if (n < 2) return -1;
            if (t <= Parameters[0]) return 0;
            for (int i = 0; i < n - 1; i++)
                if (t <= Parameters[i + 1])
                {
                    double len = Parameters[i + 1] - Parameters[i];
                    s = len == 0 ? 0 : (t - Parameters[i]) / len;
                    return i;
                }
            s = 1;
            return n - 2;
        }

        public Point3d PointAt(double t)
        {
            int i = SegmentAt(t, out var s);
            if (i < 0) return Vertices.Count == 1 ? Vertices[0] : Point3d.Unset;
            return Vertices[i] + (Vertices[i + 1] - Vertices[i]) * s;
        }

        public Vector3d TangentAt(double t)
        {
            int i = SegmentAt(t, out var s);
            if (i < 0) return Vector3d.Zero;
            // at a vertex, the segment that leaves it (the last one at the end)
            if (s >= 1 && i + 2 < Vertices.Count) i++;
            var v = Vertices[i + 1] - Vertices[i];
            v.Unitize();
            return v;
        }

        public Vector3d TangentAtStart => TangentAt(Domain.T0);
        public Vector3d TangentAtEnd => TangentAt(Domain.T1);
        /// <summary>Each vertex dropped onto the plane along its normal; null when nothing of length is left.</summary>
        public static Curve ProjectToPlane(Curve curve, Plane plane)
        {
            if (curve == null) return null;
            var c = (Curve)curve.Duplicate();
            for (int i = 0; i < c.Vertices.Count; i++) c.Vertices[i] = plane.ClosestPoint(c.Vertices[i]);
            return c.GetLength() > RhinoMath.ZeroTolerance ? c : null;
        }

        /// <summary>
        /// Moves each vertex toward the average of its two neighbours by the factor, along the chosen axes of the
        /// coordinate system (world, or the plane's). Fixed boundaries keep the ends of an open curve; a closed curve
        /// has no boundary, its seam is smoothed like any vertex and stays closed.
        /// </summary>
        public Curve Smooth(double smoothFactor, bool bXSmooth, bool bYSmooth, bool bZSmooth, bool bFixBoundaries, SmoothingCoordinateSystem coordinateSystem, Plane plane)
        {
            var frame = coordinateSystem == SmoothingCoordinateSystem.World ? Plane.WorldXY : plane;
            var c = (Curve)Duplicate();
            int n = Vertices.Count;
            bool closed = IsClosed;
            for (int i = 0; i < n; i++)
            {
                Point3d average;
                if (i > 0 && i < n - 1) average = (Vertices[i - 1] + Vertices[i + 1]) / 2;
                else if (closed) average = (Vertices[n - 2] + Vertices[1]) / 2;
                else if (bFixBoundaries || n < 2) continue;
                else average = Vertices[i == 0 ? 1 : n - 2];
                var d = (average - Vertices[i]) * smoothFactor;
                var move = (bXSmooth ? frame.XAxis * (d * frame.XAxis) : Vector3d.Zero)
                         + (bYSmooth ? frame.YAxis * (d * frame.YAxis) : Vector3d.Zero)
                         + (bZSmooth ? frame.ZAxis * (d * frame.ZAxis) : Vector3d.Zero);
                c.Vertices[i] = Vertices[i] + move;
            }
            return c;
        }

        /// <summary>The part between two parameters, with its parameters kept; null unless t0 &lt; t1 inside the domain.</summary>
        public Curve Trim(double t0, double t1)
        {
            var d = Domain;
            t0 = Math.Max(t0, d.T0);
            t1 = Math.Min(t1, d.T1);
            return t0 < t1 ? Piece(t0, t1) : null;
        }

        /// <summary>
        /// The pieces between the parameters that lie inside the domain, parameters kept. A closed curve is cut into as many
        /// pieces as parameters: the piece across the seam runs on past the end with its parameters shifted by the domain length.
        /// </summary>
        public Curve[] Split(IEnumerable<double> t)
        {
            var d = Domain;
            double eps = 1e-9 * Math.Max(1, d.Length);
            var cuts = new List<double>();
            foreach (var x in t)
                if (x > d.T0 + eps && x < d.T1 - eps) cuts.Add(x);
            cuts.Sort();
            for (int i = cuts.Count - 1; i > 0; i--)
                if (cuts[i] - cuts[i - 1] <= eps) cuts.RemoveAt(i);
            if (cuts.Count == 0) return new[] { DuplicateCurve() };
            var pieces = new List<Curve>();
            if (!IsClosed) pieces.Add(Piece(d.T0, cuts[0]));
            for (int i = 0; i + 1 < cuts.Count; i++) pieces.Add(Piece(cuts[i], cuts[i + 1]));
            if (!IsClosed) pieces.Add(Piece(cuts[cuts.Count - 1], d.T1));
            else
            {
                var wrap = Piece(cuts[cuts.Count - 1], d.T1);
                var head = Piece(d.T0, cuts[0]);
                for (int i = 1; i < head.Vertices.Count; i++)
                {
                    wrap.Vertices.Add(head.Vertices[i]);
                    wrap.Parameters.Add(head.Parameters[i] + d.Length);
                }
                pieces.Add(wrap);
            }
            return pieces.ToArray();
        }

        /// <summary>A copy of this curve between t0 &lt; t1: the points there and the vertices strictly between.</summary>
        Curve Piece(double t0, double t1)
        {
            var c = (Curve)Duplicate();
            c.Vertices = new List<Point3d> { PointAt(t0) };
            c.Parameters = new List<double> { t0 };
            for (int i = 0; i < Vertices.Count; i++)
                if (Parameters[i] > t0 && Parameters[i] < t1) { c.Vertices.Add(Vertices[i]); c.Parameters.Add(Parameters[i]); }
            c.Vertices.Add(PointAt(t1));
            c.Parameters.Add(t1);
            return c;
        }

        /// <summary>A degree-1 curve of pointCount points spaced evenly by length, ends included, over the same domain.</summary>
        public NurbsCurve Rebuild(int pointCount, int degree, bool preserveTangents)
        {
            if (pointCount < 2 || Vertices.Count < 2) return null;
            double length = GetLength();
            var d = Domain;
            var points = new List<Point3d>();
            var parameters = new List<double>();
            for (int i = 0; i < pointCount; i++)
            {
                points.Add(PointAt(ParameterAtLength(length * i / (pointCount - 1))));
                parameters.Add(d.ParameterAt((double)i / (pointCount - 1)));
            }
            return new NurbsCurve(points) { Parameters = parameters };
        }

        /// <summary>The parameter at an arc length from the start (clamped to the curve).</summary>
        internal double ParameterAtLength(double s)
        {
            if (Vertices.Count < 2) return Domain.T0;
            for (int i = 0; i + 1 < Vertices.Count; i++)
            {
                double len = Vertices[i].DistanceTo(Vertices[i + 1]);
                if (s <= len && len > 0)
                    return Parameters[i] + (Parameters[i + 1] - Parameters[i]) * Math.Max(0, s) / len;
                s -= len;
            }
            return Domain.T1;
        }

        public Point3d PointAtNormalizedLength(double length) => PointAt(ParameterAtLength(Math.Max(0, Math.Min(1, length)) * GetLength()));

        /// <summary>Where a point lies against this closed curve, both seen in the plane: within the tolerance of the curve is Coincident.</summary>
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return PointContainment.Unset;
            var side = PlanSide(InPlane(this, plane), plane.ToLocal(testPoint), tolerance);
            return side > 0 ? PointContainment.Inside : side < 0 ? PointContainment.Outside : PointContainment.Coincident;
        }

        /// <summary>1 inside the ring in plan (even-odd rule), 0 within the tolerance of it, -1 outside.</summary>
        internal static int PlanSide(IReadOnlyList<Point3d> ring, Point3d p, double tolerance)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                var a = ring[j]; var b = ring[i];
                double dx = b.X - a.X, dy = b.Y - a.Y, len2 = dx * dx + dy * dy;
                double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2));
                double ex = a.X + dx * t - p.X, ey = a.Y + dy * t - p.Y;
                if (ex * ex + ey * ey <= tolerance * tolerance) return 0;
                // count the edges crossed by a ray from the point toward +x
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (p.Y - a.Y) / (b.Y - a.Y) * (b.X - a.X)) inside = !inside;
            }
            return inside ? 1 : -1;
        }

        /// <summary>The vertices in the plane's coordinates, flattened onto it.</summary>
        static List<Point3d> InPlane(Curve curve, Plane plane)
        {
            var list = new List<Point3d>();
            foreach (var v in curve.Vertices) { var p = plane.ToLocal(v); p.Z = 0; list.Add(p); }
            return list;
        }

        /// <summary>
        /// The polyline as a polyline curve, every vertex kept: a segment longer than maximumLength (above 0) is split
        /// into the fewest equal parts not longer than it, but not into parts shorter than minimumLength (above 0).
        /// Parameters follow the vertices. Null when it has fewer than two vertices.
        /// </summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            if (Vertices.Count < 2) return null;
            var points = new List<Point3d> { Vertices[0] };
            var parameters = new List<double> { Parameters[0] };
            for (int i = 1; i < Vertices.Count; i++)
            {
                double length = Vertices[i - 1].DistanceTo(Vertices[i]);
                int parts = maximumLength > 0 ? (int)Math.Ceiling(length / maximumLength) : 1;
                if (minimumLength > 0) parts = Math.Min(parts, (int)Math.Floor(length / minimumLength));
                parts = Math.Max(parts, 1);
                for (int k = 1; k <= parts; k++)
                {
                    double s = (double)k / parts;
                    points.Add(Vertices[i - 1] + (Vertices[i] - Vertices[i - 1]) * s);
                    parameters.Add(Parameters[i - 1] + (Parameters[i] - Parameters[i - 1]) * s);
                }
            }
            return new PolylineCurve(points) { Parameters = parameters };
        }

        /// <summary>How two closed curves lie in the plane: crossing or touching (MutualIntersection), one inside the other, or apart.</summary>
        public static RegionContainment PlanarClosedCurveRelationship(Curve curveA, Curve curveB, Plane testPlane, double tolerance)
        {
            var a = new PolylineCurve(InPlane(curveA, testPlane));
            var b = new PolylineCurve(InPlane(curveB, testPlane));
            if (Intersection.CurveCurve(a, b, tolerance, tolerance).Count > 0) return RegionContainment.MutualIntersection;
            if (b.Contains(a.PointAtStart, Plane.WorldXY, tolerance) == PointContainment.Inside) return RegionContainment.AInsideB;
            if (a.Contains(b.PointAtStart, Plane.WorldXY, tolerance) == PointContainment.Inside) return RegionContainment.BInsideA;
            return RegionContainment.Disjoint;
        }

        /// <summary>The parameter of the point of the curve closest to the test point.</summary>
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = Parameters.Count > 0 ? Parameters[0] : 0;
            double best = double.MaxValue;
            for (int i = 0; i + 1 < Vertices.Count; i++)
            {
                var ab = Vertices[i + 1] - Vertices[i];
                double s = ab.SquareLength == 0 ? 0 : Math.Max(0, Math.Min(1, ((testPoint - Vertices[i]) * ab) / ab.SquareLength));
                double dist = (Vertices[i] + ab * s).DistanceToSquared(testPoint);
                if (dist < best) { best = dist; t = Parameters[i] + (Parameters[i + 1] - Parameters[i]) * s; }
            }
            return Vertices.Count > 0;
        }

        /// <summary>
        /// A frame at the parameter: X along the tangent, Y across it level with the world (Z up for a level tangent).
        /// A polyline has no curvature to give Y, so the world Z axis orients it.
        /// </summary>
        public bool FrameAt(double t, out Plane plane)
        {
            var x = TangentAt(t);
            var y = Vector3d.CrossProduct(Vector3d.ZAxis, x);
            if (!y.Unitize()) y = Vector3d.CrossProduct(x, Vector3d.XAxis);
            plane = x.IsZero ? Plane.Unset : new Plane(PointAt(t), x, y);
            return !x.IsZero;
        }

        /// <summary>A frame at the parameter whose Z axis is the tangent.</summary>
        public bool PerpendicularFrameAt(double t, out Plane plane)
        {
            var z = TangentAt(t);
            var x = Vector3d.CrossProduct(Vector3d.ZAxis, z);
            if (!x.Unitize()) x = Vector3d.XAxis;
            plane = z.IsZero ? Plane.Unset : new Plane(PointAt(t), x, Vector3d.CrossProduct(z, x));
            return !z.IsZero;
        }

        /// <summary>The parameter of the next inner vertex after t0 (up to t1) where the curve turns: a polyline is smooth elsewhere.</summary>
        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            t = RhinoMath.UnsetValue;
            for (int i = 1; i + 1 < Vertices.Count; i++)
            {
                if (Parameters[i] <= t0 || Parameters[i] > t1) continue;
                double angle = Vector3d.VectorAngle(Vertices[i] - Vertices[i - 1], Vertices[i + 1] - Vertices[i]);
                if (angle != RhinoMath.UnsetValue && angle > RhinoMath.SqrtEpsilon) { t = Parameters[i]; return true; }
            }
            return false;
        }

        public bool CombineShortSegments(double tolerance) => DropShortSegments(tolerance);
        public bool RemoveShortSegments(double tolerance) => DropShortSegments(tolerance);

        /// <summary>Drops inner vertices, in place, until no segment is shorter than the tolerance; the ends stay.</summary>
        bool DropShortSegments(double tolerance)
        {
            int n = Vertices.Count;
            if (n < 3) return false;
            var keep = new List<int> { 0 };
            for (int i = 1; i < n - 1; i++)
                if (Vertices[i].DistanceTo(Vertices[keep[keep.Count - 1]]) >= tolerance) keep.Add(i);
            while (keep.Count > 1 && Vertices[n - 1].DistanceTo(Vertices[keep[keep.Count - 1]]) < tolerance) keep.RemoveAt(keep.Count - 1);
            keep.Add(n - 1);
            if (keep.Count == n) return false;
            var vs = new List<Point3d>();
            var ps = new List<double>();
            foreach (var i in keep) { vs.Add(Vertices[i]); ps.Add(Parameters[i]); }
            Vertices = vs;
            Parameters = ps;
            return true;
        }

        /// <summary>Parameters of count equal-length pieces: the inner division points, and the ends too when asked (a closed curve's end is its start).</summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1 || Vertices.Count < 2) return null;
            double length = GetLength();
            var ts = new List<double>();
            int last = includeEnds && !IsClosed ? segmentCount : segmentCount - 1;
            for (int i = includeEnds ? 0 : 1; i <= last; i++)
                ts.Add(i == segmentCount ? Domain.T1 : ParameterAtLength(length * i / segmentCount));
            return ts.ToArray();
        }

        /// <summary>Parameters every segmentLength along the curve from its start, with the start when asked (and the end when it falls on a division); null when the curve is shorter than one segment.</summary>
        public double[] DivideByLength(double segmentLength, bool includeEnds)
        {
            double length = GetLength();
            if (!(segmentLength > 0) || segmentLength > length || Vertices.Count < 2) return null;
            double eps = 1e-9 * Math.Max(1, length);
            var ts = new List<double>();
            if (includeEnds) ts.Add(Domain.T0);
            int k = 1;
            for (; k * segmentLength < length - eps; k++) ts.Add(ParameterAtLength(k * segmentLength));
            if (includeEnds && k * segmentLength <= length + eps) ts.Add(Domain.T1);
            return ts.ToArray();
        }
    }
}
