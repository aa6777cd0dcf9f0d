// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>
    /// Only the breps callers build: a sphere (held exactly as centre and radius) or the faces of
    /// a surface; either way also as a mesh of its faces.
    /// </summary>
    public class Brep : GeometryBase
    {
        internal Mesh Shape;
        internal Point3d Center;
        internal double Radius; // > 0 for a sphere

        internal Brep(Mesh shape) { Shape = shape; }

        internal bool IsSphere => Radius > 0;

        private protected override void CopyInto() { Shape = Shape?.DuplicateMesh(); }

        private protected override void ApplyTransform(Transform xform)
        {
            Shape?.Transform(xform);
            if (!IsSphere) return;
            // a sphere stays one under the moves and uniform scales callers use
            var rim = xform * (Center + Vector3d.XAxis * Radius);
            Center = xform * Center;
            Radius = Center.DistanceTo(rim);
        }

        private protected override IEnumerable<Point3d> BoxPoints()
        {
            if (IsSphere)
                return new[] { Center - new Vector3d(Radius, Radius, Radius), Center + new Vector3d(Radius, Radius, Radius) };
            return Shape?.Vertices.Points ?? (IEnumerable<Point3d>)Array.Empty<Point3d>();
        }

        /// <summary>
        /// Inside a sphere: nearer its centre than the radius (less the tolerance when strictly in,
        /// plus it when not). Otherwise inside the closed mesh, by counting crossings of a ray.
        /// </summary>
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (IsSphere)
            {
                double d = point.DistanceTo(Center);
                return strictlyIn ? d < Radius - tolerance : d <= Radius + tolerance;
            }
            if (Shape == null || !Shape.IsClosed) return false;
            // an odd number of crossings along a direction unlikely to graze an edge
            var ray = new Ray3d(point, new Vector3d(0.5773, 0.4082, 0.7071));
            return Intersect.Intersection.MeshHits(Shape, ray.Position, ray.Direction, 0, double.MaxValue).Count % 2 == 1;
        }
    }
}
