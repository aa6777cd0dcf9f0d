// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>A text dot: text shown at a point, the same size on screen at any zoom.</summary>
    public class TextDot : GeometryBase
    {
        internal TextDot(string text, Point3d location) { Text = text ?? ""; Point = location; }

        internal string Text { get; set; }
        internal Point3d Point { get; set; }

        private protected override void ApplyTransform(Transform xform) => Point = xform * Point;
        private protected override IEnumerable<Point3d> BoxPoints() => new[] { Point };
    }
}
