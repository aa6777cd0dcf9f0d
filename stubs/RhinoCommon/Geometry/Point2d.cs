// Part of the stand-in for the Rhino host.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public Point2d(Point2d point) : this(point.X, point.Y) { }
        public Point2d(Point3d point) : this(point.X, point.Y) { }
        public Point2d(Vector2d vector) : this(vector.X, vector.Y) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double DistanceTo(Point2d other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));

        public static Point2d operator +(Point2d a, Point2d b) => new Point2d(a.X + b.X, a.Y + b.Y);
        public static Point2d operator +(Point2d a, Vector2d b) => new Point2d(a.X + b.X, a.Y + b.Y);
        public static Point2d operator +(Vector2d a, Point2d b) => b + a;
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator /(Point2d a, double t) => new Point2d(a.X / t, a.Y / t);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
    }

    public struct Vector2d
    {
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Length => Math.Sqrt(X * X + Y * Y);

        public bool Unitize()
        {
            double l = Length;
            if (!(l > 0)) return false;
            X /= l; Y /= l;
            return true;
        }

        /// <summary>Rotates anticlockwise by an angle in radians.</summary>
        public bool Rotate(double angleRadians)
        {
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
            (X, Y) = (X * c - Y * s, X * s + Y * c);
            return true;
        }

        public static Vector2d operator *(Vector2d a, double t) => new Vector2d(a.X * t, a.Y * t);
    }
}
