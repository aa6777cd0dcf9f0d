// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>
    /// Text in a plane, drawn with a dimension style: the parent style gives every setting the
    /// annotation does not set itself.
    /// </summary>
    public abstract class AnnotationBase : GeometryBase
    {
        /// <summary>The width of one character, as a share of the text height.</summary>
        internal const double CharacterWidthFactor = 0.6;

        static readonly DimensionStyle DefaultStyle_ = new DimensionStyle();

        DimensionStyle _parentStyle;
        Guid _styleId;
        double? _textHeight;
        string _text = "";

        /// <summary>The style in force: the parent style, or plain defaults when there is none.</summary>
        internal DimensionStyle Style => _parentStyle ?? DefaultStyle_;

        public DimensionStyle DimensionStyle
        {
            get => Style;
            set => ParentDimensionStyle = value;
        }

        public DimensionStyle ParentDimensionStyle
        {
            get => _parentStyle;
            set { _parentStyle = value; _styleId = value?.Id ?? Guid.Empty; }
        }

        public Guid DimensionStyleId
        {
            get => _styleId;
            set => _styleId = value;
        }

        public Plane Plane { get; set; } = Plane.WorldXY;

        /// <summary>The style's text height unless the annotation sets its own.</summary>
        public double TextHeight
        {
            get => _textHeight ?? Style.TextHeight;
            set => _textHeight = value;
        }

        /// <summary>The width of the longest line in model units: characters x text height x a fixed factor.</summary>
        public double TextModelWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in (PlainText ?? "").Split('\n')) longest = Math.Max(longest, line.TrimEnd('\r').Length);
                return longest * TextHeight * CharacterWidthFactor;
            }
        }

        internal int LineCount => (PlainText ?? "").Split('\n').Length;

        public virtual string PlainText
        {
            get => _text;
            set => _text = value ?? "";
        }

        /// <summary>Moves the plane; a scaling transform scales the text height too.</summary>
        private protected override void ApplyTransform(Transform xform)
        {
            var p = Plane;
            var x = xform * p.XAxis;
            double scale = x.Length;
            Plane = new Plane(xform * p.Origin, x, xform * p.YAxis);
            if (Math.Abs(scale - 1) > RhinoMath.ZeroTolerance) _textHeight = TextHeight * scale;
        }

        /// <summary>The corners of the text's rectangle in its plane, placed by the alignment.</summary>
        internal IEnumerable<Point3d> TextBox(Point3d origin, TextHorizontalAlignment horizontal, TextVerticalAlignment vertical)
        {
            double w = TextModelWidth, h = TextHeight * LineCount;
            double x0 = horizontal switch { TextHorizontalAlignment.Center => -w / 2, TextHorizontalAlignment.Right => -w, _ => 0 };
            double y0 = vertical switch
            {
                TextVerticalAlignment.Top or TextVerticalAlignment.MiddleOfTop or TextVerticalAlignment.BottomOfTop => -h,
                TextVerticalAlignment.Middle => -h / 2,
                _ => 0
            };
            var plane = Plane;
            plane.Origin = origin;
            yield return plane.PointAt(x0, y0);
            yield return plane.PointAt(x0 + w, y0);
            yield return plane.PointAt(x0 + w, y0 + h);
            yield return plane.PointAt(x0, y0 + h);
        }
    }
}
