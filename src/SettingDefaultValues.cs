/*
 * Holds fallback values for the plugin's settings: the drawing style of on-screen feedback, layer
 * names, annotation style names, and contour, unit and section defaults. Primitive values are
 * compile-time constants. Colours and the localised layer names are static readonly fields
 * instead, because Color values and resource strings cannot be constants; they are read once, when
 * the class is first initialised.
 */
using System.Drawing;
using Rhino;

namespace TELSAZO.Grade
{
    /// <summary>
    /// Contains only fields, so nothing here reads or writes settings; other code takes these
    /// values as defaults.
    /// </summary>
    internal static class SettingDefaultValues
    {
        // Plugin default values
        internal const bool PLUGIN_HAS_RUN_BEFORE_DEFAULT = false;
        internal const bool PLUGIN_MAIN_PANEL_SHOWN_DEFAULT = false;
        /// <summary>
        /// Whole-number widths. Where MeasureHeight uses the configured widths, it multiplies them
        /// by the DPI scale and truncates, so a width of 3 at a scale of 1.5 draws at 4.
        /// </summary>
        internal const int UI_LINE_WIDTH_PRIMARY_DEFAULT = 3;
        internal const int UI_LINE_WIDTH_SECONDARY_DEFAULT = 2;
        internal const int UI_LINE_WIDTH_TERTIARY_DEFAULT = 1;

        /// <summary>
        /// In MeasureHeight the configured primary colour draws the measured line and the point
        /// markers, and the secondary colour draws the horizontal reference lines.
        /// </summary>
        public static readonly Color UI_LINE_COLOUR_PRIMARY_DEFAULT = Color.HotPink;
        public static readonly Color UI_LINE_COLOUR_SECONDARY_DEFAULT = Color.SteelBlue;
        public static readonly Color UI_LINE_COLOUR_TERTIARY_DEFAULT = Color.LightSteelBlue;

        public static readonly Color UI_MARKER_COLOR_DEFAULT = Color.HotPink;

        /// <summary>
        /// Multiplied by the small font's height to offset labels. MeasureHeight negates the Y part
        /// so text moves up, e.g. a 12 pixel font gives (9.6, -6).
        /// </summary>
        internal const double UI_TEXT_OFFSET_X_MULTIPLIER_DEFAULT = 0.8;
        internal const double UI_TEXT_OFFSET_Y_MULTIPLIER_DEFAULT = 0.5;

        public static readonly Color UI_FEEDBACK_TEXT_COLOUR_DEFAULT = Color.Black;
        /// <summary>
        /// FromArgb with three components sets alpha to 255, so the default label mask is opaque
        /// white.
        /// </summary>
        public static readonly Color UI_FEEDBACK_MASK_COLOUR_DEFAULT = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Padding and corner radius of the mask drawn behind feedback labels, passed straight to
        /// Draw2dText.
        /// </summary>
        internal const float UI_MASK_OFFSET_DEFAULT = 7f;
        internal const float UI_MASK_CORNER_RADIUS_DEFAULT = 8f;

        internal const string UI_EXCLAMATION = "!";

        // Plugin core behaviours
        internal static readonly string ANALYSIS_CUT_VOLUME_DEFAULT = Language.Strings.ANALYSIS_CUT_VOLUME_DEFAULT;
        internal static readonly string ANALYSIS_FILL_VOLUME_DEFAULT = Language.Strings.ANALYSIS_FILL_VOLUME_DEFAULT;

        internal static readonly string DESIGN_BOUNDARY_LAYER_DEFAULT = Language.Strings.DESIGN_BOUNDARY_LAYER_DEFAULT;
        internal static readonly string DESIGN_CONTROL_LAYER_DEFAULT = Language.Strings.DESIGN_CONTROL_LAYER_DEFAULT;
        internal static readonly string DESIGN_INNER_BOUNDARY_LAYER_DEFAULT = Language.Strings.DESIGN_INNER_BOUNDARY_LAYER_DEFAULT;
        internal static readonly string DESIGN_INNER_SURFACE_LAYER_DEFAULT = Language.Strings.DESIGN_INNER_SURFACE_LAYER_DEFAULT;
        internal static readonly string DESIGN_BATTER_TOP_DEFAULT = Language.Strings.DESIGN_BATTER_TOP_DEFAULT;
        internal static readonly string DESIGN_BATTER_TOE_DEFAULT = Language.Strings.DESIGN_BATTER_TOE_DEFAULT;
        internal static readonly string DESIGN_CONTOUR_LABEL_GUIDE_DEFAULT = Language.Strings.DESIGN_CONTOUR_LABEL_GUIDE_DEFAULT;
        internal static readonly string DESIGN_MASS_LAYER_DEFAULT = Language.Strings.DESIGN_MASS_LAYER_DEFAULT;
        internal static readonly string DESIGN_PAINT_LAYER_DEFAULT = Language.Strings.DESIGN_PAINT_LAYER_DEFAULT;
        internal static readonly string DESIGN_TRIM_2D_LAYER_DEFAULT = Language.Strings.DESIGN_TRIM_LAYER_DEFAULT;
        internal static readonly string DESIGN_CONTROL_SEAM_LAYER_DEFAULT = Language.Strings.DESIGN_SEAM_LAYER_DEFAULT;

        internal static readonly string GENERATED_TIN_LAYER_DEFAULT = Language.Strings.GENERATED_TIN_LAYER_DEFAULT;
        internal static readonly string GENERATED_CONTOUR_MINOR_LAYER_DEFAULT = Language.Strings.GENERATED_CONTOUR_MINOR_LAYER_DEFAULT;
        internal static readonly string GENERATED_CONTOUR_MAJOR_LAYER_DEFAULT = Language.Strings.GENERATED_CONTOUR_MAJOR_LAYER_DEFAULT;
        internal static readonly string GENERATED_GRADE_ANNOTATION_LAYER_DEFAULT = Language.Strings.GENERATED_GRADE_ANNOTATION_LAYER_DEFAULT;
        internal static readonly string GENERATED_CONTOUR_MINOR_2D_LAYER_DEFAULT = Language.Strings.GENERATED_CONTOUR_MINOR_2D_LAYER_DEFAULT;
        internal static readonly string GENERATED_CONTOUR_MINOR_2D_LABEL_LAYER_DEFAULT = Language.Strings.GENERATED_CONTOUR_MINOR_2D_LABEL_LAYER_DEFAULT;
        internal static readonly string GENERATED_CONTOUR_MAJOR_2D_LAYER_DEFAULT = Language.Strings.GENERATED_CONTOUR_MAJOR_2D_LAYER_DEFAULT;
        internal static readonly string GENERATED_CONTOUR_MAJOR_2D_LABEL_LAYER_DEFAULT = Language.Strings.GENERATED_CONTOUR_MAJOR_2D_LABEL_LAYER_DEFAULT;
        internal static readonly string GENERATED_BATTER_TOP_2D_DEFAULT = Language.Strings.GENERATED_BATTER_TOP_2D_KEY;
        internal static readonly string GENERATED_BATTER_TOE_2D_DEFAULT = Language.Strings.GENERATED_BATTER_TOE_2D_KEY;

        internal static readonly string SURVEY_TIN_LAYER_DEFAULT = Language.Strings.SURVEY_TIN_LAYER_DEFAULT;
        internal static readonly string SURVEY_TIN_OFF_LAYER_DEFAULT = Language.Strings.SURVEY_TIN_OFF_LAYER_DEFAULT;
        internal static readonly string SURVEY_SITE_BOUNDARY_LAYER_DEFAULT = Language.Strings.SURVEY_SITE_BOUNDARY_LAYER_DEFAULT;
        internal static readonly string SURVEY_TPZ_LAYER_DEFAULT = Language.Strings.SURVEY_TPZ_LAYER_DEFAULT;

        internal static readonly string GENERATED_SECTION_GROUND_LAYER_DEFAULT = Language.Strings.GENERATED_SECTION_GROUND_LAYER_DEFAULT;
        internal static readonly string GENERATED_SECTION_GROUND_EXISTING_DEFAULT = Language.Strings.GENERATED_SECTION_GROUND_EXISTING_DEFAULT;
        internal static readonly string GENERATED_SECTION_GROUND_EXISTING_OFF_DEFAULT = Language.Strings.GENERATED_SECTION_GROUND_EXISTING_OFF_DEFAULT;
        internal static readonly string GENERATED_SECTION_TICK_MAJOR_LAYER_DEFAULT = Language.Strings.GENERATED_SECTION_TICK_MAJOR_LAYER_DEFAULT;
        internal static readonly string GENERATED_SECTION_TICK_MINOR_LAYER_DEFAULT = Language.Strings.GENERATED_SECTION_TICK_MINOR_LAYER_DEFAULT;
        internal static readonly string GENERATED_SECTION_MASS_DEFAULT = Language.Strings.GENERATED_SECTION_MASS_DEFAULT;
        internal static readonly string GENERATED_SECTION_MARKER_DEFAULT = Language.Strings.GENERATED_SECTION_MARKER_DEFAULT;
        internal static readonly string GENERATED_SECTION_TEXT_DEFAULT = Language.Strings.GENERATED_SECTION_TEXT_DEFAULT;
        internal static readonly string GENERATED_SECTION_SURVEY_TPZ_DEFAULT = Language.Strings.GENERATED_SECTION_SURVEY_TPZ_DEFAULT;
        internal static readonly string GENERATED_SECTION_SURVEY_BOUNDARY_DEFAULT = Language.Strings.GENERATED_SECTION_SURVEY_BOUNDARY_DEFAULT;

        /// <summary>
        /// Literal style names, unlike the layer names above, so they stay the same in every
        /// language.
        /// </summary>
        internal const string CONTOUR_STYLE_NAME_DEFAULT = "Contour Label";
        internal const string SPOT_GRADE_STYLE_NAME_DEFAULT = "Spot Grade";
        internal const string SPOT_LEVEL_STYLE_NAME_DEFAULT = "Spot Level";
        internal const string P2P_GRADE_STYLE_NAME_DEFAULT = "P2P Grade";
        internal const string SECTION_TEXT_STYLE_NAME_DEFAULT = "Section Text";
        /// <summary>
        /// The major increment is ten times the minor one.
        /// </summary>
        internal const int CONTOUR_INCREMENT_MINOR_DEFAULT = 100;
        internal const int CONTOUR_INCREMENT_MAJOR_DEFAULT = 1000;
        internal const double POLYLINE_CONVERT_MIN_LENGTH_DEFAULT = 200;
        internal const double POLYLINE_CONVERT_MAX_LENGTH_DEFAULT = 1000;
        /// <summary>
        /// Metres, the same unit MeasureHeight fixes for its displayed values.
        /// </summary>
        internal const UnitSystem TARGET_UNITS_DEFAULT = UnitSystem.Meters;
        internal const int TARGET_UNITS_LINEAR_RESOLUTION_DEFAULT = 2;
        internal const int CONTOUR_SMOOTHING_STEPS_DEFAULT = 1;
        internal const int DEFAULT_SECTION_SCALE_DEFAULT = 50;
        /// <summary>
        /// Same text as the "RL" prefix that MeasureHeight writes directly into its level labels.
        /// </summary>
        internal const string DEFAULT_SPOT_LEVEL_PREFIX = "RL";
    }
}
