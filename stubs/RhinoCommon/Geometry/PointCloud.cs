// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public class PointCloud : GeometryBase
    {
        internal List<Point3d> Points = new List<Point3d>();

        public PointCloud(IEnumerable<Point3d> points) { Points.AddRange(points); }

        public Point3d[] GetPoints() => Points.ToArray();

        private protected override void CopyInto() { Points = new List<Point3d>(Points); }
        private protected override void ApplyTransform(Transform xform) { for (int i = 0; i < Points.Count; i++) Points[i] = xform * Points[i]; }
        private protected override IEnumerable<Point3d> BoxPoints() => Points;
    }
}
