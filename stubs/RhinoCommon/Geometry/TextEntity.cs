// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>Text in a plane; its alignment comes from the style unless it sets its own.</summary>
    public class TextEntity : AnnotationBase
    {
        TextHorizontalAlignment? _horizontal;
        TextVerticalAlignment? _vertical;

        /// <summary>
        /// Text in the plane turned by the rotation about its normal. The stand-in does not wrap
        /// text: wrapping and the rectangle width are not used.
        /// </summary>
        public static TextEntity Create(string text, Plane plane, DimensionStyle style, bool wrapped, double rectWidth, double rotationRadians)
        {
            if (!plane.IsValid) return null;
            if (rotationRadians != 0)
            {
                var x = plane.XAxis; var y = plane.YAxis;
                x.Rotate(rotationRadians, plane.ZAxis); y.Rotate(rotationRadians, plane.ZAxis);
                plane = new Plane(plane.Origin, x, y);
            }
            return new TextEntity { PlainText = text, Plane = plane, ParentDimensionStyle = style };
        }

        public TextEntity() { }

        public TextHorizontalAlignment TextHorizontalAlignment { get => _horizontal ?? Style.TextHorizontalAlignment; set => _horizontal = value; }
        public TextVerticalAlignment TextVerticalAlignment { get => _vertical ?? Style.TextVerticalAlignment; set => _vertical = value; }

        private protected override IEnumerable<Point3d> BoxPoints() => TextBox(Plane.Origin, TextHorizontalAlignment, TextVerticalAlignment);
    }
}
