// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public class PolylineCurve : Curve
    {
        public PolylineCurve() { }
        public PolylineCurve(IEnumerable<Point3d> points) : base(points) { }
        public int PointCount => Vertices.Count;
        public Polyline ToPolyline() => new Polyline(Vertices);
    }

    public class LineCurve : Curve
    {
        public LineCurve(Line line) : base(new[] { line.From, line.To }) { }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
    }

    /// <summary>Joined segments, held like any other curve as one polyline.</summary>
    public class PolyCurve : Curve
    {
        public PolyCurve() { }
    }

    /// <summary>A degree-1 NURBS curve: a polyline with its knots at the vertices.</summary>
    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points) { }
        public NurbsCurveKnotList Knots => new NurbsCurveKnotList(this);
    }
}
