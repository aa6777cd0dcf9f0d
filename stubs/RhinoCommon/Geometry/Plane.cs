// Part of the stand-in for the Rhino host.
using System;

namespace Rhino.Geometry
{
    public struct Plane
    {
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = xDirection; x.Unitize();
            var z = Vector3d.CrossProduct(xDirection, yDirection); z.Unitize();
            var y = Vector3d.CrossProduct(z, x); y.Unitize();
            Origin = origin; XAxis = x; YAxis = y; ZAxis = z;
        }

        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal; z.Unitize();
            // any direction perpendicular to the normal serves as X
            var x = Math.Abs(z.Z) < 0.9 ? Vector3d.CrossProduct(Vector3d.ZAxis, z) : Vector3d.CrossProduct(z, Vector3d.XAxis);
            if (Math.Abs(z.Z) >= 0.9) x = Vector3d.CrossProduct(Vector3d.YAxis, z);
            x.Unitize();
            var y = Vector3d.CrossProduct(z, x); y.Unitize();
            Origin = origin; XAxis = x; YAxis = y; ZAxis = z;
        }


        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;
        public double OriginZ { get => Origin.Z; set => Origin = new Point3d(Origin.X, Origin.Y, value); }

        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };
        /// <summary>
        /// Checks only that the values are set and Z is nonzero; RhinoCommon's IsValid also
        /// requires orthonormal axes.
        /// </summary>
        public bool IsValid => Origin.IsValid && XAxis.IsValid && YAxis.IsValid && ZAxis.IsValid && !ZAxis.IsZero;

        public Plane Clone() => this;
        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;

        public bool ClosestParameter(Point3d p, out double u, out double v)
        {
            var d = p - Origin;
            u = d * XAxis; v = d * YAxis;
            return true;
        }

        public Point3d ClosestPoint(Point3d p) { ClosestParameter(p, out var u, out var v); return PointAt(u, v); }
        public double DistanceTo(Point3d p) => (p - Origin) * ZAxis;

        /// <summary>The plane's coordinates of a world point.</summary>
        internal Point3d ToLocal(Point3d p) { var d = p - Origin; return new Point3d(d * XAxis, d * YAxis, d * ZAxis); }

    }
}
