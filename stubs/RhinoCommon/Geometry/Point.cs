// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }

        private protected override void ApplyTransform(Transform xform) => Location = xform * Location;
        private protected override IEnumerable<Point3d> BoxPoints() => new[] { Location };
    }
}
