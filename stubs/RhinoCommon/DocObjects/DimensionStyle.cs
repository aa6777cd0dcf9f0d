// Part of the stand-in for the Rhino host.
using System.Drawing;

namespace Rhino.DocObjects
{
    public class DimensionStyle : ModelComponent
    {
        /// <summary>
        /// Holds only some of Rhino's arrow types; Rhino's enum also has Tick and Rectangle, for
        /// example.
        /// </summary>
        public enum ArrowType
        {
            None, SolidTriangle, Dot, Arrow, OpenArrow
        }
        public enum ArrowFit
        {
            ArrowsInside
        }
        public enum MaskFrame
        {
            RectFrame
        }
        public enum MaskType
        {
            MaskColor
        }
        public enum TextLocation
        {
            InDimLine
        }
        public Color MaskColor { get; set; }
        /// <summary>A copy of every setting, name and id; the copy belongs to no table until one adds it.</summary>
        public DimensionStyle Duplicate()
        {
            var copy = (DimensionStyle)MemberwiseClone();
            copy.CopyUserDataFrom(this);
            copy.IsDeleted = false;
            copy.IsReference = false;
            return copy;
        }
        public DimensionStyle.ArrowType ArrowType1 { get; set; }
        public DimensionStyle.ArrowType ArrowType2 { get; set; }
        public DimensionStyle.ArrowType LeaderArrowType { get; set; }
        /// <summary>A style with plain defaults: text height 1, scale 1, two decimals, solid arrowheads.</summary>
        public DimensionStyle()
        {
            TextHeight = 1;
            DimensionScale = 1;
            LengthResolution = 2;
            ArrowType1 = ArrowType2 = LeaderArrowType = ArrowType.SolidTriangle;
            LeaderArrowLength = 1;
            LeaderLandingLength = 1;
            MaskColor = Color.White;
            Prefix = "";
            Suffix = "";
        }
        public DimensionStyle.MaskType MaskColorSource { get; set; }
        public DimensionStyle.TextLocation DimTextLocation { get; set; }
        public TextHorizontalAlignment TextHorizontalAlignment { get; set; }
        public TextVerticalAlignment TextVerticalAlignment { get; set; }
        public bool DrawTextMask { get; set; }
        public DimensionStyle.MaskFrame MaskFrameType { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsReference { get; set; }
        public bool LeaderHasLanding { get; set; }
        public double DimensionScale { get; set; }
        public double LeaderArrowLength { get; set; }
        public double LeaderLandingLength { get; set; }
        public double MaskOffset { get; set; }
        public double Roundoff { get; set; }
        public double TextHeight { get; set; }
        public int LengthResolution { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
    }
}
