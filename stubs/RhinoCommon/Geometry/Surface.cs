// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>Only the surfaces callers build: a polyline swept along a vector, held as quads.</summary>
    public class Surface : GeometryBase
    {
        internal Mesh Shape = new Mesh();

        private protected override void CopyInto() { Shape = Shape.DuplicateMesh(); }
        private protected override void ApplyTransform(Transform xform) => Shape.Transform(xform);
        private protected override IEnumerable<Point3d> BoxPoints() => Shape.Vertices.Points;

        public Brep ToBrep() => new Brep(Shape.DuplicateMesh());

        /// <summary>One quad for each segment of the curve, between it and its copy moved by the vector.</summary>
        public static Surface CreateExtrusion(Curve profileCurve, Vector3d direction)
        {
            if (profileCurve == null || profileCurve.Vertices.Count < 2 || direction.IsZero) return null;
            var s = new Surface();
            var pts = profileCurve.Vertices;
            foreach (var p in pts) s.Shape.Vertices.Add(p);
            foreach (var p in pts) s.Shape.Vertices.Add(p + direction);
            int n = pts.Count;
            for (int i = 0; i < n - 1; i++) s.Shape.Faces.AddFace(i, i + 1, n + i + 1, n + i);
            return s;
        }
    }
}
