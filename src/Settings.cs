/*
 * Declares enums and string-key constants shared across the plug-in. Every enum here starts at 0
 * and numbers its members in declaration order, so inserting or reordering members changes the
 * integer behind each name wherever those integers are kept or compared. SettingKey holds the
 * names under which settings are looked up. UserDictionaryKey holds dotted, lowercase key strings
 * for per-object data. All keys are const, so their values are compiled into each place that uses
 * them.
 */
namespace TELSAZO.Grade
{
    /// <summary>
    /// Unknown is 0, so a default or unset value of this type reads as Unknown rather than as a
    /// real object type.
    /// </summary>
    public enum TELSAZOObjectType
    {
        Unknown = 0,
        SpotLevel,
        SpotGrade,
        PointToPointGrade,
        GeneratedLayer
    }

    /// <summary>
    /// Layer is 0, making it the default source when no value is given.
    /// </summary>
    public enum TELSAZOObjectSource
    {
        Layer = 0,
        Object,
    }

    /// <summary>
    /// Elevation is 0 and Grade is 1.
    /// </summary>
    public enum CalviViaInputMode
    {
        Elevation = 0,
        Grade,
    }

    /// <summary>
    /// These values do not line up with TELSAZOObjectType: SpotLevel is 0 here but 1 there, so
    /// casting an integer from one enum to the other gives the wrong member.
    /// </summary>
    public enum CalviViaAnnotationType
    {
        SpotLevel = 0,
        SpotGrade,
        PointToPointGrade,
        ContourLabel,
    }

    /// <summary>
    /// Access is 0, so it is the default analysis mode.
    /// </summary>
    public enum CalviViaAnalysisMode
    {
        Access = 0,
        Planting,
        Drainage
    }

    /// <summary>
    /// UsePreference is 0, making it the default choice of target layer.
    /// </summary>
    public enum CalviViaAnnotationTargetLayer
    {
        UsePreference = 0,
        UseCurrent,
    }

    /// <summary>
    /// Values run 0, 1, 2 in declaration order; code that matches members by name must use the
    /// third name exactly as declared.
    /// </summary>
    public enum CalviViaAnnotationTarget
    {
        Plane = 0,
        Surface,
        PlaneAndSurfaace,
    }

    /// <summary>
    /// Current is 0 and Source is 1.
    /// </summary>
    public enum TELSAZOTargetOutputLayer
    {
        Current = 0,
        Source,
    }

    /// <summary>
    /// SinglePass is 0, so it is the default generation mode.
    /// </summary>
    public enum DOCOTINGenerationMode
    {
        SinglePass = 0,
        MultiPass,
    }

    /// <summary>
    /// Yes is 0, so default(TELSAZODeleteSourceObject) means Yes, which is the reverse of a bool's
    /// default of false.
    /// </summary>
    public enum TELSAZODeleteSourceObject
    {
        Yes = 0,
        No,
    }

    /// <summary>
    /// Information is 0, so an unset advice type reads as Information.
    /// </summary>
    public enum CalviViaAdviceType
    {
        Information = 0,
        Warning,
        Pass,
        Recommended,
    }

    /// <summary>
    /// Ratio is 0 and is the default slope format.
    /// </summary>
    public enum TELSAZOSlopeFormat
    {
        Ratio = 0,
        Percentage
    }

    /// <summary>
    /// Changing any string here changes the key every lookup uses, so values stored under the old
    /// string are no longer read through these constants.
    /// </summary>
    public static class SettingKey
    {
        /// <summary>
        /// Keys for the last plug-in version used, for whether the plug-in has run before, and for
        /// whether the main panel has been shown.
        /// </summary>
        public const string LAST_USED_PLUGIN_VERSION_KEY = "LastUsedPlugInVersion";
        public const string PLUGIN_HAS_RUN_BEFORE = "PlugInHasRunBefore";
        public const string PLUGIN_MAIN_PANEL_SHOWN = "MainPanelShown";

        /// <summary>
        /// Keys for the colours, widths, text offset multipliers, mask and feedback settings used
        /// in on-screen drawing.
        /// </summary>
        public const string UI_LINE_COLOUR_PRIMARY_KEY = "UILineColourPrimary";
        public const string UI_LINE_COLOUR_SECONDARY_KEY = "UILineColourSecondary";
        public const string UI_LINE_COLOUR_TERTIARY_KEY = "UILineColourTertiary";
        public const string UI_MARKER_COLOUR_KEY = "UIMarkerColour";
        public const string UI_LINE_WIDTH_PRIMARY_KEY = "UILineWidthPrimary";
        public const string UI_LINE_WIDTH_SECONDARY_KEY = "UILineWidthSecondary";
        public const string UI_LINE_WIDTH_TERTIARY_KEY = "UILineWidthTertiary";
        public const string UI_TEXT_OFFSET_X_MULTIPLIER_KEY = "UITextOffsetXMultiplier";
        public const string UI_TEXT_OFFSET_Y_MULTIPLIER_KEY = "UITextOffsetYMultiplier";
        public const string UI_MASK_OFFSET_KEY = "UIMaskOffset";
        public const string UI_MASK_CORNER_RADIUS_KEY = "UIMaskCornerRadius";
        public const string UI_FEEDBACK_TEXT_COLOUR_KEY = "FeedbackTextColour";
        public const string UI_FEEDBACK_MASK_COLOUR_KEY = "FeedbackMaskColour";

        /// <summary>
        /// The constant names say Volume, but the stored strings say Layer; search by the string
        /// when tracing where a setting is used.
        /// </summary>
        public const string ANALYSIS_CUT_VOLUME_KEY = "AnalysisCutLayer";
        public const string ANALYSIS_FILL_VOLUME_KEY = "AnalysisFillLayer";

        /// <summary>
        /// Keys for the layers that hold design input such as boundaries, batters, control, mass,
        /// paint, seam and trim geometry.
        /// </summary>
        public const string DESIGN_BOUNDARY_LAYER_KEY = "BoundaryLayer";
        public const string DESIGN_INNER_BOUNDARY_LAYER_KEY = "InnerBoundaryLayer";
        public const string DESIGN_INNER_SURFACE_LAYER_KEY = "InnerSurfaceLayer";
        public const string DESIGN_BATTER_TOP_KEY = "BatterTopLayer";
        public const string DESIGN_BATTER_TOE_KEY = "BatterToeLayer";
        public const string DESIGN_CONTOUR_LABEL_GUIDE_LAYER_KEY = "LabelGuideLayer";
        public const string DESIGN_CONTROL_LAYER_KEY = "ControlLayer";
        public const string DESIGN_MASS_LAYER_KEY = "MassLayer";
        public const string DESIGN_PAINT_LAYER_KEY = "PaintLayer";
        public const string DESIGN_SEAM_LAYER_KEY = "SeamLayer";
        public const string DESIGN_TRIM_LAYER_KEY = "TrimLayer";

        /// <summary>
        /// Keys for the layers that hold survey data.
        /// </summary>
        public const string SURVEY_TIN_LAYER_KEY = "SurveyTINLayer";
        public const string SURVEY_TIN_OFF_LAYER_KEY = "SurveyTINOffLayer";
        public const string SURVEY_SITE_BOUNDARY_LAYER_KEY = "SurveySiteBoundaryLayer";
        public const string SURVEY_TPZ_LAYER_KEY = "SurveyTPZLayer";

        /// <summary>
        /// Keys for layers that receive generated output; several constant names omit LAYER even
        /// though their strings end in Layer.
        /// </summary>
        public const string GENERATED_TIN_LAYER_KEY = "GeneratedTINLayer";
        public const string GENERATED_CONTOUR_MINOR_LAYER_KEY = "GeneratedContourMinorLayer";
        public const string GENERATED_CONTOUR_MAJOR_LAYER_KEY = "GeneratedContourMajorLayer";
        public const string GENERATED_CONTOUR_MINOR_2D_LAYER_KEY = "GeneratedContourMinor2dLayer";
        public const string GENERATED_CONTOUR_MINOR_2D_LABEL_LAYER_KEY = "GeneratedContourMinor2dLabelLayer";
        public const string GENERATED_CONTOUR_MAJOR_2D_LAYER_KEY = "GeneratedContourMajor2dLayer";
        public const string GENERATED_CONTOUR_MAJOR_2D_LABEL_LAYER_KEY = "GeneratedContourMajor2dLabelLayer";
        public const string GENERATED_BATTER_TOP_2D_KEY = "GeneratedBatterTop2dLayer";
        public const string GENERATED_BATTER_TOE_2D_KEY = "GeneratedBatterToe2dLayer";
        public const string GENERATED_GRADE_ANNOTATION_LAYER_KEY = "GradeAnnotationLayer";
        public const string GENERATED_SECTION_GROUND_LAYER_KEY = "SectionGroundLayer";
        public const string GENERATED_SECTION_GROUND_EXISTING_KEY = "SectionGroundExistingLayer";
        public const string GENERATED_SECTION_GROUND_EXISTING_OFF_KEY = "SectionGroundExistingOffLayer";
        public const string GENERATED_SECTION_TICK_MAJOR_LAYER_KEY = "SectionTickMajorLayer";
        public const string GENERATED_SECTION_TICK_MINOR_LAYER_KEY = "SectionTickMinorLayer";
        public const string GENERATED_SECTION_MASS_KEY = "SectionMassLayer";
        public const string GENERATED_SECTION_MARKER_KEY = "SectionMarkerLayer";
        public const string GENERATED_SECTION_TEXT_KEY = "SectionTextLayer";
        public const string GENERATED_SECTION_SURVEY_TPZ_KEY = "SectionSurveyTPZLayer";
        public const string GENERATED_SECTION_SURVEY_BOUNDARY_KEY = "SectionSurveyBoundaryLayer";


        /// <summary>
        /// Keys naming the styles applied to contours, spot grades, spot levels, point-to-point
        /// grades and section text.
        /// </summary>
        public const string CONTOUR_STYLE_NAME_KEY = "ContourStyleName";
        public const string SPOT_GRADE_STYLE_NAME_KEY = "SpotGradeStyleName";
        public const string SPOT_LEVEL_STYLE_NAME_KEY = "SpotLevelStyleName";
        public const string P2P_GRADE_STYLE_NAME_KEY = "P2PGradeStyleName";
        public const string SECTION_TEXT_STYLE_NAME_KEY = "SectionTextStyleName";

        /// <summary>
        /// Keys for numeric and unit settings such as contour increments, polyline conversion
        /// lengths, smoothing steps and section scale.
        /// </summary>
        public const string CONTOUR_INCREMENT_MINOR_KEY = "ContourIncrementMinor";
        public const string CONTOUR_INCREMENT_MAJOR_KEY = "ContourIncrementMajor";
        public const string POLYLINE_CONVERT_MIN_LENGTH_KEY = "PolylineConvertMinLength";
        public const string POLYLINE_CONVERT_MAX_LENGTH_KEY = "PolylineConvertMaxLength";
        public const string TARGET_UNITS_KEY = "TargetUnits";
        public const string TARGET_UNITS_LINEAR_RESOLUTION_KEY = "TargetUnitsLinearResolution";
        public const string CONTOUR_SMOOTHING_STEPS_KEY = "ContourSmoothingSteps";
        public const string DEFAULT_SECTION_SCALE_KEY = "DefaultSectionScale";

        /// <summary>
        /// Key for the path of the template file.
        /// </summary>
        public const string TEMPLATE_FILE_PATH_KEY = "TemplateFilePath";
    }

    /// <summary>
    /// These keys use a lowercase dotted prefix, unlike the CamelCase strings in SettingKey, so the
    /// two sets of keys cannot collide.
    /// </summary>
    public static class UserDictionaryKey
    {
        public const string IS_DEFINITION_SECTION = "telsazo.grade.issection";
        public const string SECTION_START_POINT = "telsazo.grade.section.start.point";
        public const string SECTION_END_POINT = "telsazo.grade.section.end.point";
        public const string SECTION_NAME = "telsazo.grade.section.name";
        public const string SECTION_SCALE = "telsazo.grade.section.scale";

        /// <summary>
        /// Key for a per-object vertical offset.
        /// </summary>
        public const string OFFSET_Z_KEY = "telsazo.grade.offset_z";
    }
}
