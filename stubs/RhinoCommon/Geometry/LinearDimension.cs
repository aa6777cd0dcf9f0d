// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>
    /// An aligned linear dimension in its plane: it measures the distance between its two
    /// definition points along the line through them; the dimension line runs parallel to that
    /// line through the dimension line point.
    /// </summary>
    public class LinearDimension : Dimension
    {
        Point3d _ext1, _ext2, _dimLinePoint;

        public DimensionStyle.ArrowFit ArrowFit { get; set; }

        /// <summary>
        /// An aligned dimension from the definition points and a point on the dimension line, all
        /// projected onto the plane (turned by the rotation about its normal). Null without a valid
        /// plane or with coincident definition points. The horizontal direction only matters for
        /// rotated dimensions, which the stand-in does not make.
        /// </summary>
        public static LinearDimension Create(AnnotationType dimtype, DimensionStyle dimStyle, Plane plane, Vector3d horizontal, Point3d extensionLine1End, Point3d extensionLine2End, Point3d pointOnDimensionLine, double rotationInPlane)
        {
            if (!plane.IsValid || !extensionLine1End.IsValid || !extensionLine2End.IsValid || !pointOnDimensionLine.IsValid) return null;
            if (rotationInPlane != 0)
            {
                var x = plane.XAxis; var y = plane.YAxis;
                x.Rotate(rotationInPlane, plane.ZAxis); y.Rotate(rotationInPlane, plane.ZAxis);
                plane = new Plane(plane.Origin, x, y);
            }
            var dim = new LinearDimension
            {
                Plane = plane,
                ParentDimensionStyle = dimStyle,
                _ext1 = plane.ClosestPoint(extensionLine1End),
                _ext2 = plane.ClosestPoint(extensionLine2End),
                _dimLinePoint = plane.ClosestPoint(pointOnDimensionLine),
            };
            if (dim._ext1.DistanceTo(dim._ext2) <= RhinoMath.ZeroTolerance) return null;
            return dim;
        }

        internal override double NumericValue => _ext1.DistanceTo(_ext2);

        /// <summary>
        /// The definition points (where the extension lines start), the arrowhead points (the
        /// definition points carried onto the dimension line), the dimension line point and the
        /// text point (halfway between the arrowheads).
        /// </summary>
        public bool Get3dPoints(out Point3d extensionLine1End, out Point3d extensionLine2End, out Point3d arrowhead1End, out Point3d arrowhead2End, out Point3d dimlinepoint, out Point3d textpoint)
        {
            var dir = _ext2 - _ext1;
            dir.Unitize();
            extensionLine1End = _ext1;
            extensionLine2End = _ext2;
            arrowhead1End = _dimLinePoint + dir * ((_ext1 - _dimLinePoint) * dir);
            arrowhead2End = _dimLinePoint + dir * ((_ext2 - _dimLinePoint) * dir);
            dimlinepoint = _dimLinePoint;
            textpoint = (arrowhead1End + arrowhead2End) / 2;
            return true;
        }

        private protected override void ApplyTransform(Transform xform)
        {
            base.ApplyTransform(xform);
            _ext1 = xform * _ext1;
            _ext2 = xform * _ext2;
            _dimLinePoint = xform * _dimLinePoint;
        }

        private protected override IEnumerable<Point3d> BoxPoints()
        {
            Get3dPoints(out var e1, out var e2, out var a1, out var a2, out var d, out var t);
            return new[] { e1, e2, a1, a2, d, t };
        }
    }
}
