// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;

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

        /// <summary>A new curve of the same kind through other vertices, parameters by index.</summary>
        internal Curve WithVertices(IEnumerable<Point3d> points)
        {
            var c = (Curve)MemberwiseClone();
            c.Vertices = new List<Point3d>(points);
            c.Parameters = new List<double>();
            for (int i = 0; i < c.Vertices.Count; i++) c.Parameters.Add(i);
            return c;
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
        public static Curve ProjectToPlane(Curve p0, Plane p1) => throw new NotImplementedException();
        public Curve Smooth(double p0, bool p1, bool p2, bool p3, bool p4, SmoothingCoordinateSystem p5, Plane p6) => throw new NotImplementedException();
        public Curve Trim(double p0, double p1) => throw new NotImplementedException();
        public Curve[] Split(IEnumerable<double> p0) => throw new NotImplementedException();
        public NurbsCurve Rebuild(int p0, int p1, bool p2) => throw new NotImplementedException();
        public Point3d PointAtNormalizedLength(double p0) => throw new NotImplementedException();
        public PointContainment Contains(Point3d p0, Plane p1, double p2) => throw new NotImplementedException();
        public PolylineCurve ToPolyline(double p0, double p1, double p2, double p3) => throw new NotImplementedException();
        public static RegionContainment PlanarClosedCurveRelationship(Curve p0, Curve p1, Plane p2, double p3) => throw new NotImplementedException();
        public bool ClosestPoint(Point3d p0, out double p1) => throw new NotImplementedException();
        public bool FrameAt(double p0, out Plane p1) => throw new NotImplementedException();
        public bool GetNextDiscontinuity(Continuity p0, double p1, double p2, out double p3) => throw new NotImplementedException();
        public bool PerpendicularFrameAt(double p0, out Plane p1) => throw new NotImplementedException();
        public bool CombineShortSegments(double p0) => throw new NotImplementedException();
        public bool RemoveShortSegments(double p0) => throw new NotImplementedException();
        public double[] DivideByCount(int p0, bool p1) => throw new NotImplementedException();
        public double[] DivideByLength(double p0, bool p1) => throw new NotImplementedException();
    }
}
