// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    /// <summary>A 4x4 matrix that acts on points as columns.</summary>
    public struct Transform
    {
        public double M00 { get; set; } public double M01 { get; set; } public double M02 { get; set; } public double M03 { get; set; }
        public double M10 { get; set; } public double M11 { get; set; } public double M12 { get; set; } public double M13 { get; set; }
        public double M20 { get; set; } public double M21 { get; set; } public double M22 { get; set; } public double M23 { get; set; }
        public double M30 { get; set; } public double M31 { get; set; } public double M32 { get; set; } public double M33 { get; set; }

        public Transform(double diagonal) : this() { M00 = M11 = M22 = M33 = diagonal; }

        public static Transform Identity => new Transform(1);

        public static Transform Translation(Vector3d motion)
        {
            var t = Identity;
            t.M03 = motion.X; t.M13 = motion.Y; t.M23 = motion.Z;
            return t;
        }


        public static Transform Scale(Point3d anchor, double factor)
        {
            var t = Identity;
            t.M00 = t.M11 = t.M22 = factor;
            t.M03 = anchor.X * (1 - factor); t.M13 = anchor.Y * (1 - factor); t.M23 = anchor.Z * (1 - factor);
            return t;
        }
        /// <summary>
        /// Element access by row and column is private here, unlike RhinoCommon, where this indexer
        /// is public.
        /// </summary>
        double this[int r, int c]
        {
            get => (r * 4 + c) switch { 0 => M00, 1 => M01, 2 => M02, 3 => M03, 4 => M10, 5 => M11, 6 => M12, 7 => M13, 8 => M20, 9 => M21, 10 => M22, 11 => M23, 12 => M30, 13 => M31, 14 => M32, _ => M33 };
            set { switch (r * 4 + c) { case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break; case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break; case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break; case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break; } }
        }

        public static Transform operator *(Transform a, Transform b)
        {
            var r = new Transform();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i, j] = s;
                }
            return r;
        }

        public static Point3d operator *(Transform t, Point3d p)
        {
            double w = t.M30 * p.X + t.M31 * p.Y + t.M32 * p.Z + t.M33;
            if (w == 0) w = 1;
            return new Point3d((t.M00 * p.X + t.M01 * p.Y + t.M02 * p.Z + t.M03) / w,
                               (t.M10 * p.X + t.M11 * p.Y + t.M12 * p.Z + t.M13) / w,
                               (t.M20 * p.X + t.M21 * p.Y + t.M22 * p.Z + t.M23) / w);
        }

        public static Vector3d operator *(Transform t, Vector3d v) =>
            new Vector3d(t.M00 * v.X + t.M01 * v.Y + t.M02 * v.Z, t.M10 * v.X + t.M11 * v.Y + t.M12 * v.Z, t.M20 * v.X + t.M21 * v.Y + t.M22 * v.Z);

        public static bool operator ==(Transform a, Transform b)
        {
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) if (a[i, j] != b[i, j]) return false;
            return true;
        }
        public static bool operator !=(Transform a, Transform b) => !(a == b);
        public override bool Equals(object obj) => obj is Transform t && this == t;
        public override int GetHashCode() => System.HashCode.Combine(M00, M11, M22, M03, M13, M23);
    }
}
