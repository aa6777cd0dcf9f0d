/*
 * Returns the document's annotation dimension styles, looked up by names that the plug-in's
 * document settings supply. FindOrCreate first returns null for an empty name. It then reuses a
 * style already in the table, turning a reference style into an editable one. Failing that, it
 * copies a same-named style from the plug-in's template cache, and only then builds a preset for
 * the annotation type. Every style it creates is added as a non-reference style, and the caller
 * gets the table's own instance back.
 */
using TELSAZO.Grade.Common;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System.Drawing;

namespace TELSAZO.Grade.Extensions
{
    public static class DimStyleTable_ExtensionMethods
    {

        /// <summary>
        /// Section text has its own style name but uses the spot-grade preset when it has to be
        /// created.
        /// </summary>
        public static DimensionStyle GetSectionTextGradeStyle(this DimStyleTable table)
        {
            return FindOrCreate(table, CalviViaPlugIn.Instance.DocumentSettings.GetSectionTextStyleName(), CalviViaAnnotationType.SpotGrade);
        }
        public static DimensionStyle GetSpotGradeStyle(this DimStyleTable table)
        {
            return FindOrCreate(table, CalviViaPlugIn.Instance.DocumentSettings.GetSpotGradeStyleName(), CalviViaAnnotationType.SpotGrade);
        }

        public static DimensionStyle GetSpotLevelStyle(this DimStyleTable table)
        {
            return FindOrCreate(table, CalviViaPlugIn.Instance.DocumentSettings.GetSpotLevelStyleName(), CalviViaAnnotationType.SpotLevel);
        }

        public static DimensionStyle GetContourStyle(this DimStyleTable table)
        {
            return FindOrCreate(table, CalviViaPlugIn.Instance.DocumentSettings.GetContourStyleName(), CalviViaAnnotationType.ContourLabel);
        }

        public static DimensionStyle GetP2PGradeStyle(this DimStyleTable table)
        {
            return FindOrCreate(table, CalviViaPlugIn.Instance.DocumentSettings.GetP2PGradeStyleName(), CalviViaAnnotationType.PointToPointGrade);
        }

        /// <summary>
        /// A name already in the table wins over the template cache, which in turn wins over the
        /// built-in presets.
        /// </summary>
        private static DimensionStyle FindOrCreate(this DimStyleTable table, string name, CalviViaAnnotationType? annotation_type)
        {
            DimensionStyle result = null;
            if (string.IsNullOrEmpty(name))
                return null;

            // A style found here skips creation entirely, so any later change to the presets below
            // does not alter existing documents.
            result = table.FindName(name);

            // Modify Existing referenced instance if exists
            if (result != null)
                return EnsureReferencedStyleIsEditable(table, result);

            // Build new from referenced collected from lace
            if (CalviViaPlugIn.Instance.TemplateCacheDimensionStyles != null)
            {
                foreach (var item in CalviViaPlugIn.Instance.TemplateCacheDimensionStyles)
                {
                    // Add returns the new index, and the table indexer returns the stored style
                    // rather than the template instance.
                    if (item.Name == name)
                        return table[table.Add(item, false)];
                }
            }

            // This point is reached only when neither the table nor the cache has the name. A null
            // annotation_type throws here, because Value is read on an empty nullable.
            switch (annotation_type.Value)
            {
                case CalviViaAnnotationType.SpotLevel:
                    result = new DimensionStyle
                    {
                        Name = name,
                        DimensionScale = 100,
                        LeaderHasLanding = true,
                        LeaderLandingLength = 2,
                        DrawTextMask = false,
                        MaskOffset = 0.2,
                        Prefix = "RL",
                        TextHeight = 1.5,
                        // Arrowheads
                        LeaderArrowType = DimensionStyle.ArrowType.Dot,
                        LeaderArrowLength = 0.9
                    };
                    break;
                case CalviViaAnnotationType.SpotGrade:
                    result = new DimensionStyle
                    {
                        Name = name,
                        DimensionScale = 100,
                        DrawTextMask = true,
                        MaskColor = Color.White,
                        MaskColorSource = DimensionStyle.MaskType.MaskColor,
                        Roundoff = 2,
                        MaskOffset = 0.2,
                        MaskFrameType = DimensionStyle.MaskFrame.RectFrame,
                        TextHeight = 1.5,
                        LeaderHasLanding = true,
                        LeaderLandingLength = 2,
                        // Arrowheads
                        LeaderArrowType = DimensionStyle.ArrowType.Arrow,
                        LeaderArrowLength = 0.9
                    };
                    break;
                case CalviViaAnnotationType.PointToPointGrade:
                    result = new DimensionStyle
                    {
                        Name = name,
                        DimensionScale = 100,
                        DrawTextMask = false,
                        LeaderHasLanding = true,
                        LeaderLandingLength = 2,
                        Roundoff = 2,
                        MaskColor = Color.Green,
                        MaskOffset = 0.2,
                        MaskFrameType = DimensionStyle.MaskFrame.RectFrame,
                        // Arrowheads
                        LeaderArrowType = DimensionStyle.ArrowType.Arrow,
                        TextHeight = 1.5,
                        ArrowType1 = DimensionStyle.ArrowType.Arrow,
                        ArrowType2 = DimensionStyle.ArrowType.Arrow,
                        DimTextLocation = DimensionStyle.TextLocation.InDimLine,
                    };
                    break;
                case CalviViaAnnotationType.ContourLabel:
                    result = new DimensionStyle
                    {
                        Name = name,
                        DimensionScale = 100,
                        DrawTextMask = false,
                        Roundoff = 2,
                        MaskColor = Color.White,
                        MaskOffset = 0.2,
                        Suffix = "M",
                        TextHeight = 1,
                        TextHorizontalAlignment = TextHorizontalAlignment.Center,
                        TextVerticalAlignment = TextVerticalAlignment.Middle,
                    };
                    break;
                // Any other annotation type gets a style that only carries the name, with all
                // other settings left at their defaults.
                default:
                    result = new DimensionStyle
                    {
                        Name = name
                    };
                    break;

            }

            result = table[table.Add(result, false)];
            return result;
        }

        /// <summary>
        /// Gives back a style that can be edited in this document. A reference style is duplicated
        /// and the original is deleted quietly. The copy then takes the old name and Id and is
        /// added back as a non-reference style. Adding only after the delete succeeds keeps two
        /// entries from sharing that name. If the delete fails, the original reference style is
        /// returned unchanged, and non-reference styles pass through untouched.
        /// </summary>
        public static DimensionStyle EnsureReferencedStyleIsEditable(this DimStyleTable table, DimensionStyle style)
        {
            if (style.IsReference)
            {
                var name = style.Name;
                var id = style.Id;
                var copy = style.Duplicate();

                if (table.Delete(style.Index, true))
                {
                    copy.Name = name;
                    copy.Id = id;
                    return table[table.Add(copy, false)];
                }
                return style;
            }

            return style;
        }
    }

}
