// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    public struct Point3f
    {
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public double DistanceTo(Point3f other) => new Point3d(this).DistanceTo(new Point3d(other));
        public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
        /// <summary>
        /// Widens to double first, so 0.1f prints extra digits; RhinoCommon's Point3f formats its
        /// floats directly.
        /// </summary>
        public override string ToString() => new Point3d(this).ToString();
    }

    public struct Vector3f
    {
        public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public static implicit operator Vector3d(Vector3f v) => new Vector3d(v.X, v.Y, v.Z);
        public static explicit operator Vector3f(Vector3d v) => new Vector3f((float)v.X, (float)v.Y, (float)v.Z);
    }
}
