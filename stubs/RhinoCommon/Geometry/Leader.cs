// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>A leader: a polyline in its plane from the arrow point, with text at its far end.</summary>
    public class Leader : AnnotationBase
    {
        List<Point3d> _points = new List<Point3d>();
        DimensionStyle.ArrowType? _arrowType;

        /// <summary>A leader in the plane through the points (each projected onto the plane); null without a valid plane or two points.</summary>
        public static Leader Create(string text, Plane plane, DimensionStyle dimStyle, Point3d[] points)
        {
            if (!plane.IsValid || points == null || points.Length < 2) return null;
            var leader = new Leader { Plane = plane, ParentDimensionStyle = dimStyle, PlainText = text };
            leader._points.AddRange(points.Select(p => plane.ClosestPoint(p)));
            return leader;
        }

        /// <summary>The style's leader arrowhead unless the leader sets its own.</summary>
        public DimensionStyle.ArrowType LeaderArrowType
        {
            get => _arrowType ?? Style.LeaderArrowType;
            set => _arrowType = value;
        }

        /// <summary>A copy of the leader's points.</summary>
        public Point3d[] Points3D => _points.ToArray();

        private protected override void CopyInto() => _points = new List<Point3d>(_points);

        private protected override void ApplyTransform(Transform xform)
        {
            base.ApplyTransform(xform);
            for (int i = 0; i < _points.Count; i++) _points[i] = xform * _points[i];
        }

        private protected override IEnumerable<Point3d> BoxPoints() =>
            _points.Count == 0 ? _points : _points.Concat(TextBox(_points[_points.Count - 1], TextHorizontalAlignment.Left, TextVerticalAlignment.Middle));
    }
}
