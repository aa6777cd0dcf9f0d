// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    public struct Line
    {
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d direction, double length)
        {
            var d = direction;
            d.Unitize();
            From = start;
            To = start + d * length;
        }

        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Vector3d Direction => To - From;
        public double Length => From.DistanceTo(To);
        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public Point3d PointAt(double t) => From + (To - From) * t;

        /// <summary>The parameter of the closest point on the infinite line, or clamped to the segment.</summary>
        public double ClosestParameter(Point3d p)
        {
            var d = Direction;
            double dd = d * d;
            return dd == 0 ? 0 : ((p - From) * d) / dd;
        }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(new[] { From, To });
    }

    public struct Ray3d
    {
        public Ray3d(Point3d position, Vector3d direction) { Position = position; Direction = direction; }
        public Point3d Position { get; }
        public Vector3d Direction { get; }
    }
}
