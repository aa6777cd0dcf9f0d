// Part of the stand-in for the Rhino host.
using System.Globalization;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>
    /// A dimension: shows its measured value, formatted by its style, unless text is set.
    /// Arrowheads and length resolution come from the style unless the dimension sets its own.
    /// </summary>
    public abstract class Dimension : AnnotationBase
    {
        DimensionStyle.ArrowType? _arrow1, _arrow2;
        int? _lengthResolution;

        public DimensionStyle.ArrowType ArrowheadType1 { get => _arrow1 ?? Style.ArrowType1; set => _arrow1 = value; }
        public DimensionStyle.ArrowType ArrowheadType2 { get => _arrow2 ?? Style.ArrowType2; set => _arrow2 = value; }
        public bool SuppressExtension1 { get; set; }
        public bool SuppressExtension2 { get; set; }
        public double FixedExtensionLength { get; set; }
        public int LengthResolution { get => _lengthResolution ?? Style.LengthResolution; set => _lengthResolution = value; }

        /// <summary>The value the dimension measures, in model units.</summary>
        internal abstract double NumericValue { get; }

        /// <summary>The set text, or else the measured value with the style's prefix and suffix at the length resolution.</summary>
        public override string PlainText
        {
            get
            {
                var text = base.PlainText;
                if (text.Length > 0) return text;
                var value = NumericValue.ToString("F" + System.Math.Max(0, LengthResolution), CultureInfo.InvariantCulture);
                return (Style.Prefix ?? "") + value + (Style.Suffix ?? "");
            }
            set => base.PlainText = value;
        }
    }
}
