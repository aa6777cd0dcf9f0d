/*
 * Wraps Rhino's PersistentSettings store with typed extension methods that read and write the
 * plug-in's options under fixed string keys. Getters come in three kinds. Some ignore the store
 * and return built-in constants. Some read with TryGet or a supplied default and fall back to a
 * SettingDefaultValues constant or a literal. The rest read with no fallback, and every key they
 * read is seeded by ApplyDefaultSettings, which must run before those getters are first used.
 * Seeding goes through the SetWithDefault overloads, which store each value both as the current
 * setting and as the store's default, while ApplyBushSettings overwrites a subset of keys with a
 * fixed preset through the plain setters.
 */
using Rhino;
using Rhino.UI;
using System;
using System.Drawing;
using System.Linq;

namespace TELSAZO.Grade.Extensions;

/// <summary>
/// Each key string appears as a literal in its getter, its setter and usually in
/// ApplyDefaultSettings. Renaming it in one place but not the others splits the value across two
/// keys, and the getter then reads a key nothing writes.
/// </summary>
internal static class PersistentSettings_ExtensionMethods
{
    #region Context specific

    /// <summary>
    /// Passes null as the default, so callers get null until a version has been stored.
    /// ApplyDefaultSettings does not seed this key, so this null is what a fresh store yields.
    /// </summary>
    internal static string? GetLastUsedPlugInVersion(this PersistentSettings settings) => settings.GetString("LastUsedPlugInVersion", null);

    internal static void SetLastUsedPlugInVersion(this PersistentSettings settings, string value) => settings.SetString("LastUsedPlugInVersion", value);

    /// <summary>
    /// Falls back to false when the key is absent. ApplyDefaultSettings also seeds false, and with
    /// force true it resets a stored true back to false.
    /// </summary>
    internal static bool GetPlugInHasRunBefore(this PersistentSettings settings) => settings.GetBool("PlugInHasRunBefore", false);

    internal static void SetPlugInHasRunBefore(this PersistentSettings settings, bool value) => settings.SetBool("PlugInHasRunBefore", value);

    /// <summary>
    /// The key is "MainPanelShown", without the "Plug" that the method name carries. It is not
    /// seeded by ApplyDefaultSettings, so the false given here is the only default it has.
    /// </summary>
    internal static bool GetPlugMainPanelShown(this PersistentSettings settings) => settings.GetBool("MainPanelShown", false);

    /// <summary>
    /// Writes under the same "MainPanelShown" key that the getter above reads.
    /// </summary>
    internal static void SetPlugMainPanelShown(this PersistentSettings settings, bool value) => settings.SetBool("MainPanelShown", value);

    /// <summary>
    /// Ignores the settings instance and returns a shared Rhino UI font. The same holds for every
    /// getter from here to GetUIFeedbackMaskColour, so no stored key affects them, and changing
    /// their output means changing the returned values themselves.
    /// </summary>
    public static Font GetUIFontStandard(this PersistentSettings settings) => Fonts.NormalFont;

    public static Font GetUIFontSmall(this PersistentSettings settings) => Fonts.SmallFont;

    /// <summary>
    /// The X and Y text offset multipliers come straight from SettingDefaultValues constants, with
    /// no key behind them.
    /// </summary>
    public static double GetUITextXOffsetMultiplier(this PersistentSettings settings) => SettingDefaultValues.UI_TEXT_OFFSET_X_MULTIPLIER_DEFAULT;

    public static double GetUITextYOffsetMultiplier(this PersistentSettings settings) => SettingDefaultValues.UI_TEXT_OFFSET_Y_MULTIPLIER_DEFAULT;

    /// <summary>
    /// Mask offset and corner radius are floats here, not doubles. Callers using them in double
    /// arithmetic get an implicit widening.
    /// </summary>
    public static float GetUIMaskOffset(this PersistentSettings settings) => SettingDefaultValues.UI_MASK_OFFSET_DEFAULT;
    
    public static float GetUIMaskCornerRadius(this PersistentSettings settings) => SettingDefaultValues.UI_MASK_CORNER_RADIUS_DEFAULT;

    public static Color GetUIFeedbackTextColour(this PersistentSettings settings) => SettingDefaultValues.UI_FEEDBACK_TEXT_COLOUR_DEFAULT;

    public static Color GetUIFeedbackMaskColour(this PersistentSettings settings) => SettingDefaultValues.UI_FEEDBACK_MASK_COLOUR_DEFAULT;

    /// <summary>
    /// Reads with no fallback of its own. The four UI colour keys are seeded through the Color
    /// overload of SetWithDefault in ApplyDefaultSettings, which must have run before these are
    /// read.
    /// </summary>
    public static Color GetUILineColourPrimary(this PersistentSettings settings) => settings.GetColor("UILineColourPrimary");

    public static Color GetUILineColourSecondary(this PersistentSettings settings) => settings.GetColor("UILineColourSecondary");

    public static Color GetUILineColourTertiary(this PersistentSettings settings) => settings.GetColor("UILineColourTertiary");

    public static Color GetUIMarkerColour(this PersistentSettings settings) => settings.GetColor("UIMarkerColour");

    /// <summary>
    /// The three line-width keys are stored as integers by the int overload of SetWithDefault, and
    /// they are read here with no fallback.
    /// </summary>
    public static int GetUILineWidthPrimary(this PersistentSettings settings) => settings.GetInteger("UILineWidthPrimary");

    public static int GetUILineWidthSecondary(this PersistentSettings settings) => settings.GetInteger("UILineWidthSecondary");

    public static int GetUILineWidthTertiary(this PersistentSettings settings) => settings.GetInteger("UILineWidthTertiary");




    #endregion Context specific

    #region Document specific 

    /// <summary>
    /// Reads with no fallback. ApplyDefaultSettings seeds this key, and ApplyBushSettings
    /// overwrites it with a fixed path.
    /// </summary>
    public static string? GetTemplateFilePath(this PersistentSettings settings) => settings.GetString("TemplateFilePath");

    public static void SetTemplateFilePath(this PersistentSettings settings, string value) => settings.SetString("TemplateFilePath", value);

    /// <summary>
    /// Returns the stored value when TryGetInteger finds one, otherwise the constant. For example,
    /// after SetContourIncrementMajor(1000) it returns 1000, and on a store without the key it
    /// returns CONTOUR_INCREMENT_MAJOR_DEFAULT.
    /// </summary>
    public static int GetContourIncrementMajor(this PersistentSettings settings) => settings.TryGetInteger("ContourIncrementMajor", out int result) ? result : SettingDefaultValues.CONTOUR_INCREMENT_MAJOR_DEFAULT;

    /// <summary>
    /// Stores the value as given. No range check is made here, so zero or negative increments are
    /// kept as written.
    /// </summary>
    public static void SetContourIncrementMajor(this PersistentSettings settings, int value) => settings.SetInteger("ContourIncrementMajor", value);

    /// <summary>
    /// Same pattern as the major increment, with its own constant as the fallback. The two values
    /// are not checked against each other.
    /// </summary>
    public static int GetContourIncrementMinor(this PersistentSettings settings) => settings.TryGetInteger("ContourIncrementMinor", out int result) ? result : SettingDefaultValues.CONTOUR_INCREMENT_MINOR_DEFAULT;

    public static void SetContourIncrementMinor(this PersistentSettings settings, int value) => settings.SetInteger("ContourIncrementMinor", value);

    /// <summary>
    /// The literal fallback must stay equal to the "Contour Label" seeded in ApplyDefaultSettings.
    /// Otherwise a fresh store and a reset store would report different style names.
    /// </summary>
    public static string GetContourStyleName(this PersistentSettings settings) => settings.TryGetString("ContourStyleName", out string result) ? result : "Contour Label";

    public static void SetContourStyleName(this PersistentSettings settings, string value) => settings.SetString("ContourStyleName", value);

    /// <summary>
    /// Same rule as ContourStyleName: the fallback literal matches the value seeded in
    /// ApplyDefaultSettings.
    /// </summary>
    public static string GetP2PGradeStyleName(this PersistentSettings settings) => settings.TryGetString("P2PGradeStyleName", out string result) ? result : "P2P Grade";

    public static void SetP2PGradeStyleName(this PersistentSettings settings, string value) => settings.SetString("P2PGradeStyleName", value);

    /// <summary>
    /// Defaults to meters.
    /// </summary>
    /// <param name="settings"></param>
    /// <returns></returns>
    public static UnitSystem GetTargetUnits(this PersistentSettings settings) => settings.TryGetEnumValue("TargetUnits", out UnitSystem result) ? result : UnitSystem.Meters;

    /// <summary>
    /// Stores the enum as its integer, matching the integer that ApplyDefaultSettings seeds.
    /// GetTargetUnits reads it back through TryGetEnumValue, so both writers must keep using the
    /// integer form.
    /// </summary>
    public static void SetTargetUnits(this PersistentSettings settings, UnitSystem value) => settings.SetInteger("TargetUnits", (int)value);

    /// <summary>
    /// Defaults to 2.
    /// </summary>
    /// <param name="settings"></param>
    /// <returns></returns>
    public static int GetTargetUnitsLinearResolution(this PersistentSettings settings) => settings.TryGetInteger("TargetUnitsLinearResolution", out int result) ? result : SettingDefaultValues.TARGET_UNITS_LINEAR_RESOLUTION_DEFAULT;

    /// <summary>
    /// ApplyBushSettings stores 2 here through this setter. The value is kept without any range
    /// check.
    /// </summary>
    public static void SetTargetUnitsLinearResolution(this PersistentSettings settings, int value) => settings.SetInteger("TargetUnitsLinearResolution", value);

    /// <summary>
    /// Falls back to the smoothing-steps constant when the key is absent. That is the same constant
    /// ApplyDefaultSettings seeds.
    /// </summary>
    public static int GetContourSmoothingSteps(this PersistentSettings settings) => settings.TryGetInteger("ContourSmoothingSteps", out int result) ? result : SettingDefaultValues.CONTOUR_SMOOTHING_STEPS_DEFAULT;

    public static void SetContourSmoothingSteps(this PersistentSettings settings, int value) => settings.SetInteger("ContourSmoothingSteps", value);

    /// <summary>
    /// Section scale is an integer. ApplyBushSettings writes 50, and otherwise the constant is used
    /// when the key is absent.
    /// </summary>
    public static int GetDefaultSectionScale(this PersistentSettings settings) => settings.TryGetInteger("DefaultSectionScale", out int result) ? result : SettingDefaultValues.DEFAULT_SECTION_SCALE_DEFAULT;

    public static void SetDefaultSectionScale(this PersistentSettings settings, int value) => settings.SetInteger("DefaultSectionScale", value);

    /// <summary>
    /// No fallback, unlike the contour and grade style getters. The value comes from the "Spot
    /// Level" seed or a later setter call, such as the one in ApplyBushSettings.
    /// </summary>
    public static string? GetSpotLevelStyleName(this PersistentSettings settings) => settings.GetString("SpotLevelStyleName");

    public static void SetSpotLevelStyleName(this PersistentSettings settings, string value) => settings.SetString("SpotLevelStyleName", value);

    /// <summary>
    /// Same as the spot level style: no fallback here, seeded as "Spot Grade" by
    /// ApplyDefaultSettings.
    /// </summary>
    public static string? GetSpotGradeStyleName(this PersistentSettings settings) => settings.GetString("SpotGradeStyleName");

    public static void SetSpotGradeStyleName(this PersistentSettings settings, string value) => settings.SetString("SpotGradeStyleName", value);

    /// <summary>
    /// Has a literal fallback equal to the "Section Text" seed, so it still returns that name on a
    /// store without the key.
    /// </summary>
    public static string? GetSectionTextStyleName(this PersistentSettings settings)
    => settings.TryGetString("SectionTextStyleName", out string result) ? result : "Section Text";

    public static void SetSectionTextStyleName(this PersistentSettings settings, string value) => settings.SetString("SectionTextStyleName", value);

    /// <summary>
    /// How much seperation in meters do you want for conversion to polyline.
    /// </summary>
    /// <param name="settings"></param>
    /// <returns></returns>
    public static double GetPolylineConvertMinLength(this PersistentSettings settings) => settings.TryGetDouble("PolylineConvertMinLength", out double result) ? result : SettingDefaultValues.POLYLINE_CONVERT_MIN_LENGTH_DEFAULT;

    /// <summary>
    /// Stores a double with no check against the max length, so a min above the max is kept as
    /// written.
    /// </summary>
    public static void SetPolylineConvertMinLength(this PersistentSettings settings, double value) => settings.SetDouble("PolylineConvertMinLength", value);

    /// <summary>
    /// Draw more points if distance between points if greater than this length, in meters.
    /// </summary>
    /// <param name="settings"></param>
    /// <returns></returns>
    public static double GetPolylineConvertMaxLength(this PersistentSettings settings) => settings.TryGetDouble("PolylineConvertMaxLength", out double result) ? result : SettingDefaultValues.POLYLINE_CONVERT_MAX_LENGTH_DEFAULT;

    /// <summary>
    /// Pairs with the min length setter; the two are written independently.
    /// </summary>
    public static void SetPolylineConvertMaxLength(this PersistentSettings settings, double value) => settings.SetDouble("PolylineConvertMaxLength", value);

    /// <summary>
    /// The key drops the "Name" suffix of the method. This and the layer-name getters that follow
    /// read with no fallback and rely on the SettingDefaultValues constant seeded by
    /// ApplyDefaultSettings.
    /// </summary>
    public static string? GetGeneratedTINLayerName(this PersistentSettings settings) => settings.GetString("GeneratedTINLayer");

    /// <summary>
    /// The setters in this group take a nullable string and hand it to SetString as received.
    /// </summary>
    public static void SetGeneratedTINLayerName(this PersistentSettings settings, string? value) => settings.SetString("GeneratedTINLayer", value);

    public static string? GetBoundaryLayerName(this PersistentSettings settings) => settings.GetString("BoundaryLayer");

    public static void SetBoundaryLayerName(this PersistentSettings settings, string? value) => settings.SetString("BoundaryLayer", value);

    public static string? GetInnerBoundaryLayerName(this PersistentSettings settings) => settings.GetString("InnerBoundaryLayer");

    public static void SetInnerBoundaryLayerName(this PersistentSettings settings, string? value) => settings.SetString("InnerBoundaryLayer", value);

    public static string? GetInnerSurfaceLayerName(this PersistentSettings settings) => settings.GetString("InnerSurfaceLayer");

    public static void SetInnerSurfaceLayerName(this PersistentSettings settings, string? value) => settings.SetString("InnerSurfaceLayer", value);

    /// <summary>
    /// The key is "ControlLayer", and "SeamLayer" below is seeded from the control seam constant.
    /// </summary>
    public static string? GetControlLayerName(this PersistentSettings settings) => settings.GetString("ControlLayer");

    public static void SetControlLayerName(this PersistentSettings settings, string? value) => settings.SetString("ControlLayer", value);

    public static string? GetSeamLayerName(this PersistentSettings settings) => settings.GetString("SeamLayer");

    public static void SetSeamLayerName(this PersistentSettings settings, string? value) => settings.SetString("SeamLayer", value);

    /// <summary>
    /// "TrimLayer" is seeded from the 2D trim layer constant in ApplyDefaultSettings.
    /// </summary>
    public static string? GetTrimLayerName(this PersistentSettings settings) => settings.GetString("TrimLayer");

    public static void SetTrimLayerName(this PersistentSettings settings, string? value) => settings.SetString("TrimLayer", value);

    public static string? GetBatterTopLayerName(this PersistentSettings settings) => settings.GetString("BatterTopLayer");

    public static void SetBatterTopLayerName(this PersistentSettings settings, string? value) => settings.SetString("BatterTopLayer", value);

    public static string? GetBatterToeLayerName(this PersistentSettings settings) => settings.GetString("BatterToeLayer");

    public static void SetBatterToeLayerName(this PersistentSettings settings, string? value) => settings.SetString("BatterToeLayer", value);
    
    /// <summary>
    /// The key is "LabelGuideLayer", which differs from the method name. Search by the key string
    /// when tracing where the value is seeded.
    /// </summary>
    public static string GetContourLabelGuideLayerName(this PersistentSettings settings) => settings.GetString("LabelGuideLayer");

    public static void SetContourLabelGuideLayerName(this PersistentSettings settings, string value) => settings.SetString("LabelGuideLayer", value);

    /// <summary>
    /// The generated contour keys match their method names without the "Name" suffix. There are six
    /// of them: minor, major, their 2D forms and the 2D label layers.
    /// </summary>
    public static string GetGeneratedContourMinorLayerName(this PersistentSettings settings) => settings.GetString("GeneratedContourMinorLayer");

    public static void SetGeneratedContourMinorLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedContourMinorLayer", value);

    public static string GetGeneratedContourMinor2dLayerName(this PersistentSettings settings) => settings.GetString("GeneratedContourMinor2dLayer");

    public static void SetGeneratedContourMinor2dLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedContourMinor2dLayer", value);

    public static string GetGeneratedContourMinor2dLabelLayerName(this PersistentSettings settings) => settings.GetString("GeneratedContourMinor2dLabelLayer");

    public static void SetGeneratedContourMinor2dLabelLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedContourMinor2dLabelLayer", value);

    public static string GetGeneratedContourMajorLayerName(this PersistentSettings settings) => settings.GetString("GeneratedContourMajorLayer");

    public static void SetGeneratedContourMajorLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedContourMajorLayer", value);

    public static string GetGeneratedContourMajor2dLayerName(this PersistentSettings settings) => settings.GetString("GeneratedContourMajor2dLayer");

    public static void SetGeneratedContourMajor2dLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedContourMajor2dLayer", value);

    public static string GetGeneratedContourMajor2dLabelLayerName(this PersistentSettings settings) => settings.GetString("GeneratedContourMajor2dLabelLayer");

    public static void SetGeneratedContourMajor2dLabelLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedContourMajor2dLabelLayer", value);

    /// <summary>
    /// The method says Existing, but the key is "SurveyTINLayer". ApplyDefaultSettings seeds it
    /// under that key from the survey TIN constant.
    /// </summary>
    public static string GetExistingTINLayerName(this PersistentSettings settings) => settings.GetString("SurveyTINLayer");

    public static void SetExistingTINLayerName(this PersistentSettings settings, string value) => settings.SetString("SurveyTINLayer", value);

    /// <summary>
    /// Also keyed under "Survey", as "SurveyTINOffLayer", not under the Existing wording of the
    /// method.
    /// </summary>
    public static string GetExistingTINOffLayerName(this PersistentSettings settings) => settings.GetString("SurveyTINOffLayer");

    public static void SetExistingTINOffLayerName(this PersistentSettings settings, string value) => settings.SetString("SurveyTINOffLayer", value);

    /// <summary>
    /// "MassLayer" is the design mass layer. The generated section mass key is separate, further
    /// below.
    /// </summary>
    public static string GetMassLayerName(this PersistentSettings settings) => settings.GetString("MassLayer");

    public static void SetMassLayerName(this PersistentSettings settings, string value) => settings.SetString("MassLayer", value);

    /// <summary>
    /// The section layer keys drop the "Generated" prefix that these method names carry, for
    /// example "SectionGroundLayer".
    /// </summary>
    public static string GetGeneratedSectionGroundLayerName(this PersistentSettings settings) => settings.GetString("SectionGroundLayer");

    public static void SetGeneratedSectionGroundLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionGroundLayer", value);

    public static string GetGeneratedSectionTickMajorLayerName(this PersistentSettings settings) => settings.GetString("SectionTickMajorLayer");

    public static void SetGeneratedSectionTickMajorLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionTickMajorLayer", value);

    public static string GetGeneratedSectionTickMinorLayerName(this PersistentSettings settings) => settings.GetString("SectionTickMinorLayer");

    public static void SetGeneratedSectionTickMinorLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionTickMinorLayer", value);

    public static string GetGeneratedSectionGroundExistingLayerName(this PersistentSettings settings) => settings.GetString("SectionGroundExistingLayer");

    public static void SetGeneratedSectionGroundExistingLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionGroundExistingLayer", value);

    public static string GetGeneratedSectionGroundExistingOffLayerName(this PersistentSettings settings) => settings.GetString("SectionGroundExistingOffLayer");

    public static void SetGeneratedSectionGroundExistingOffLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionGroundExistingOffLayer", value);

    public static string GetGeneratedSectionMarkerLayerName(this PersistentSettings settings) => settings.GetString("SectionMarkerLayer");

    public static void SetGeneratedSectionMarkerLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionMarkerLayer", value);

    public static string GetGeneratedSectionTextLayerName(this PersistentSettings settings) => settings.GetString("SectionTextLayer");

    public static void SetGeneratedSectionTextLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionTextLayer", value);

    public static string GetGeneratedSectionMassLayerName(this PersistentSettings settings) => settings.GetString("SectionMassLayer");

    public static void SetGeneratedSectionMassLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionMassLayer", value);

    /// <summary>
    /// The key is "AnalysisCutLayer", not a name built from the method. The fill getter below uses
    /// "AnalysisFillLayer" in the same way.
    /// </summary>
    public static string GetGeneratedCutVolumeLayerName(this PersistentSettings settings) => settings.GetString("AnalysisCutLayer");

    public static void SetGeneratedCutVolumeLayerName(this PersistentSettings settings, string value) => settings.SetString("AnalysisCutLayer", value);

    public static string GetGeneratedFillVolumeLayerName(this PersistentSettings settings) => settings.GetString("AnalysisFillLayer");

    public static void SetGeneratedFillVolumeLayerName(this PersistentSettings settings, string value) => settings.SetString("AnalysisFillLayer", value);

    /// <summary>
    /// The key carries a "Survey" prefix that the method name lacks.
    /// </summary>
    public static string GetSiteBoundaryLayerName(this PersistentSettings settings) => settings.GetString("SurveySiteBoundaryLayer");

    public static void SetSiteBoundaryLayerName(this PersistentSettings settings, string value) => settings.SetString("SurveySiteBoundaryLayer", value);

    public static string GetSurveyTPZLayerName(this PersistentSettings settings) => settings.GetString("SurveyTPZLayer");

    public static void SetSurveyTPZLayerName(this PersistentSettings settings, string value) => settings.SetString("SurveyTPZLayer", value);

    /// <summary>
    /// The 2D batter keys keep the "Generated" prefix, unlike the section keys above.
    /// </summary>
    public static string GetGeneratedBatterTop2dLayerName(this PersistentSettings settings) => settings.GetString("GeneratedBatterTop2dLayer");

    public static void SetGeneratedBatterTop2dLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedBatterTop2dLayer", value);

    public static string GetGeneratedBatterToe2dLayerName(this PersistentSettings settings) => settings.GetString("GeneratedBatterToe2dLayer");

    public static void SetGeneratedBatterToe2dLayerName(this PersistentSettings settings, string value) => settings.SetString("GeneratedBatterToe2dLayer", value);

    public static string GetPaintLayerName(this PersistentSettings settings) => settings.GetString("PaintLayer");

    public static void SetPaintLayerName(this PersistentSettings settings, string value) => settings.SetString("PaintLayer", value);

    /// <summary>
    /// ApplyBushSettings writes this key through the setter below. Otherwise it holds the seeded
    /// grade annotation constant.
    /// </summary>
    public static string GetGradeAnnotationLayerName(this PersistentSettings settings) => settings.GetString("GradeAnnotationLayer");

    public static void SetGradeAnnotationLayerName(this PersistentSettings settings, string value) => settings.SetString("GradeAnnotationLayer", value);

    /// <summary>
    /// The key drops "Generated", as the other section keys do. ApplyBushSettings overwrites both
    /// of these survey section layers.
    /// </summary>
    public static string GetGeneratedSectionSurveyTPZLayerName(this PersistentSettings settings) => settings.GetString("SectionSurveyTPZLayer");

    public static void SetGeneratedSectionSurveyTPZLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionSurveyTPZLayer", value);

    public static string GetGeneratedSectionSurveyBoundaryLayerName(this PersistentSettings settings) => settings.GetString("SectionSurveyBoundaryLayer");

    public static void SetGeneratedSectionSurveyBoundaryLayerName(this PersistentSettings settings, string value) => settings.SetString("SectionSurveyBoundaryLayer", value);




    #endregion Document specific

    #region Extension Methods

    /// <summary>
    /// Stores a value as both the current setting and the store's default. With force true, an
    /// existing key is deleted and rewritten, so any user value is lost. With force false, it
    /// writes only when TryGetString reports no value. For example, a key holding "A" called with
    /// "B": force false leaves "A" unchanged, while force true makes both current and default "B".
    /// </summary>
    internal static void SetWithDefault(this PersistentSettings settings, string key, string value, bool force)
    {
        if (force)
        {
            // Delete the old setting if present
            if (settings.Keys.Contains(key))
                settings.DeleteItem(key);

            // Save the new setting
            settings.SetString(key, value);

            // Save the default value
            settings.SetDefault(key, value);
        }
        else
        {
            // Only save the default values if the current setting does not
            // currently exist
            if (!settings.TryGetString(key, out string _))
            {
                // The missing-key branch writes the same pair as the forced branch, just without
                // the delete.
                settings.SetString(key, value);
                settings.SetDefault(key, value);
            }
        }
    }

    /// <summary>
    /// Same shape as the string overload, typed through SetInteger and TryGetInteger.
    /// ApplyDefaultSettings uses it for increments, widths, scale and the TargetUnits integer.
    /// </summary>
    public static void SetWithDefault(this PersistentSettings settings, string key, int value, bool force)
    {
        if (force)
        {
            // Delete the old setting if present
            if (settings.Keys.Contains(key))
                settings.DeleteItem(key);

            // Save the new setting
            settings.SetInteger(key, value);

            // Save the default value
            settings.SetDefault(key, value);
        }
        else
        {
            // Only save the default values if the current setting does not
            // currently exist
            if (!settings.TryGetInteger(key, out _))
            {
                // Reached only when TryGetInteger found nothing, so an existing integer such as a
                // stored 250 stays as it is.
                settings.SetInteger(key, value);
                settings.SetDefault(key, value);
            }
        }
    }

    /// <summary>
    /// Double overload, used by ApplyDefaultSettings for the polyline min and max lengths. Its
    /// existence check goes through TryGetDouble.
    /// </summary>
    public static void SetWithDefault(this PersistentSettings settings, string key, double value, bool force)
    {
        if (force)
        {
            // Delete the old setting if present
            if (settings.Keys.Contains(key))
                settings.DeleteItem(key);

            // Save the new setting
            settings.SetDouble(key, value);

            // Save the default value
            settings.SetDefault(key, value);
        }
        else
        {
            // Only save the default values if the current setting does not
            // currently exist
            if (!settings.TryGetDouble(key, out _))
            {
                settings.SetDouble(key, value);
                settings.SetDefault(key, value);
            }
        }
    }

    /// <summary>
    /// Bool overload, used for PlugInHasRunBefore. With force false, a stored true survives,
    /// because TryGetBool succeeds and nothing is written.
    /// </summary>
    public static void SetWithDefault(this PersistentSettings settings, string key, bool value, bool force)
    {
        if (force)
        {
            // Delete the old setting if present
            if (settings.Keys.Contains(key))
                settings.DeleteItem(key);

            // Save the new setting
            settings.SetBool(key, value);

            // Save the default value
            settings.SetDefault(key, value);
        }
        else
        {
            // Only save the default values if the current setting does not
            // currently exist
            if (!settings.TryGetBool(key, out _))
            {
                // Only runs for a missing or unreadable bool, seeding both the value and the
                // default in that case.
                settings.SetBool(key, value);
                settings.SetDefault(key, value);
            }
        }
    }

    /// <summary>
    /// Colour overload, used only for the four UI colour keys. It checks existence with TryGetColor
    /// before writing.
    /// </summary>
    public static void SetWithDefault(this PersistentSettings settings, string key, Color value, bool force)
    {
        if (force)
        {
            // Delete the old setting if present
            if (settings.Keys.Contains(key))
                settings.DeleteItem(key);

            // Save the new setting
            settings.SetColor(key, value);

            settings.SetDefault(key, value);
        }
        else
        {
            // Only save the default values if the current setting does not
            // currently exist
            if (!settings.TryGetColor(key, out _))
            {
                // Only on a missing colour are the current value and the default both set to the
                // given colour.
                settings.SetColor(key, value);
                settings.SetDefault(key, value);
            }
        }
    }

    #endregion
    /// <summary>
    /// Applies a fixed preset through the plain setters. The values are written unconditionally and
    /// SetDefault is not called. A later ApplyDefaultSettings(false) leaves them in place because
    /// the keys now exist, while ApplyDefaultSettings(true) replaces them with the standard seeds.
    /// </summary>
    public static void ApplyBushSettings(this PersistentSettings settings)
    {
        // The major increment, 1000, is ten times the minor increment, 100, so every tenth minor
        // step falls on a major one.
        settings.SetContourIncrementMajor(1000);
        settings.SetContourIncrementMinor(100);
        // Goes through SetTargetUnits, so it is stored as the enum's integer, just like the seeded
        // value.
        settings.SetTargetUnits(UnitSystem.Meters);
        settings.SetTargetUnitsLinearResolution(2);
        settings.SetContourSmoothingSteps(3);
        settings.SetDefaultSectionScale(50);
        // The absolute path is stored as given. Nothing here checks that the file exists.
        settings.SetTemplateFilePath(@"L:\RHINO\TEMPLATES\BUSH_DOCOPACK_TEMPLATE.3dm");
        // The style names are stored verbatim. Whether a style of that name exists in the document
        // is not checked here.
        settings.SetSpotGradeStyleName("ES_SPOT_GRADE");
        settings.SetSpotLevelStyleName("ES_LEVEL_GRADE");
        settings.SetSectionTextStyleName("ES_DATA_TABLE");

        // Only some layer keys are part of this preset. The design, survey, TIN and analysis
        // layers keep whatever ApplyDefaultSettings or the user stored.
        settings.SetGradeAnnotationLayerName("L_ANO-GRADE");
        
        // The 3D generated contour layers are not part of this preset. Only the 2D contour and
        // label layers are overwritten.
        settings.SetGeneratedContourMinor2dLayerName("L_DTM-GENERATED CONTOUR MINOR 2D_LW");
        settings.SetGeneratedContourMinor2dLabelLayerName("L_ANO-GENERATED CONTOUR MINOR");
        settings.SetGeneratedContourMajor2dLayerName("L_DTM-GENERATED CONTOUR MAJOR 2D_LW");
        settings.SetGeneratedContourMajor2dLabelLayerName("L_ANO-GENERATED CONTOUR MAJOR");
        settings.SetGeneratedBatterTop2dLayerName("L_DTM-GENERATED BATTER TOP");
        settings.SetGeneratedBatterToe2dLayerName("L_DTM-GENERATED BATTER TOE");
        // These section layers go through the Generated section setters, so they land under the
        // "Section..." keys those getters read.
        settings.SetGeneratedSectionGroundLayerName("L_DTL-GROUND_LW");
        settings.SetGeneratedSectionTickMajorLayerName("L_ANO-GRID MAJOR");
        settings.SetGeneratedSectionTickMinorLayerName("L_ANO-GRID MINOR");
        settings.SetGeneratedSectionGroundExistingLayerName("L_DTL-GROUND EXISTING_LW");
        settings.SetGeneratedSectionGroundExistingOffLayerName("L_DTL-GROUND EXISTING OFF_LW");
        settings.SetGeneratedSectionMarkerLayerName("L_ANO-SECTION MARKER");
        settings.SetGeneratedSectionTextLayerName("L_ANO-SECTION TEXT");
        settings.SetGeneratedSectionMassLayerName("L_ANO-SECTION MASS");
        settings.SetGeneratedSectionSurveyTPZLayerName("L_SYM-TPZ_LW");
        settings.SetGeneratedSectionSurveyBoundaryLayerName("L_BDY-TITLE BOUNDARY_LW");
    }

    /// <summary>
    /// Seeds every known key with its starting value. With force false, only missing keys are
    /// filled, so it can run at every load without overwriting user changes. With force true, every
    /// listed key is reset to the value given here. The numbers are the SettingDefaultValues
    /// constants that the typed getters also fall back to, so a stored default and a getter
    /// fallback agree.
    /// </summary>
    public static void ApplyDefaultSettings(this PersistentSettings settings, bool force)
    {
        // general plugin options
        settings.SetWithDefault("PlugInHasRunBefore", false, force);
        // These four colour keys and the three width keys below feed the UI getters above that
        // have no fallback. On a fresh store, this is their only source of a value.
        settings.SetWithDefault("UILineColourPrimary", SettingDefaultValues.UI_LINE_COLOUR_PRIMARY_DEFAULT, force);
        settings.SetWithDefault("UILineColourSecondary", SettingDefaultValues.UI_LINE_COLOUR_SECONDARY_DEFAULT, force);
        settings.SetWithDefault("UILineColourTertiary", SettingDefaultValues.UI_LINE_COLOUR_TERTIARY_DEFAULT, force);
        settings.SetWithDefault("UIMarkerColour", SettingDefaultValues.UI_MARKER_COLOR_DEFAULT, force);
        settings.SetWithDefault("UILineWidthPrimary", SettingDefaultValues.UI_LINE_WIDTH_PRIMARY_DEFAULT, force);
        settings.SetWithDefault("UILineWidthSecondary", SettingDefaultValues.UI_LINE_WIDTH_SECONDARY_DEFAULT, force);
        settings.SetWithDefault("UILineWidthTertiary", SettingDefaultValues.UI_LINE_WIDTH_TERTIARY_DEFAULT, force);

        // document specific settings
        settings.SetWithDefault("ContourIncrementMajor", SettingDefaultValues.CONTOUR_INCREMENT_MAJOR_DEFAULT, force);
        // Seeded from the same constant GetContourIncrementMinor falls back to, so a missing key
        // and a seeded key read alike.
        settings.SetWithDefault("ContourIncrementMinor", SettingDefaultValues.CONTOUR_INCREMENT_MINOR_DEFAULT, force);
        // The literal must match the fallback in GetContourStyleName.
        settings.SetWithDefault("ContourStyleName", "Contour Label", force);
        // Seeded as the enum's integer through the int overload, matching how SetTargetUnits
        // writes it.
        settings.SetWithDefault("TargetUnits", (int)UnitSystem.Meters, force);
        settings.SetWithDefault("TargetUnitsLinearResolution", SettingDefaultValues.TARGET_UNITS_LINEAR_RESOLUTION_DEFAULT, force);
        settings.SetWithDefault("ContourSmoothingSteps", SettingDefaultValues.CONTOUR_SMOOTHING_STEPS_DEFAULT, force);
        settings.SetWithDefault("DefaultSectionScale", SettingDefaultValues.DEFAULT_SECTION_SCALE_DEFAULT, force);
        settings.SetWithDefault("TemplateFilePath", string.Empty, force);
        // Each call touches only its own key, so the order of max and min here has no effect.
        settings.SetWithDefault("PolylineConvertMaxLength", SettingDefaultValues.POLYLINE_CONVERT_MAX_LENGTH_DEFAULT, force);
        settings.SetWithDefault("PolylineConvertMinLength", SettingDefaultValues.POLYLINE_CONVERT_MIN_LENGTH_DEFAULT, force);
        // "Section Text" and "P2P Grade" match their getters' literal fallbacks.
        settings.SetWithDefault("SectionTextStyleName", "Section Text", force);
        settings.SetWithDefault("P2PGradeStyleName", "P2P Grade", force);
        // The spot style names get literal seeds here, but their getters have no fallback. Until a
        // setter runs, this seed is the only source of their value.
        settings.SetWithDefault("SpotGradeStyleName", "Spot Grade", force);
        settings.SetWithDefault("SpotLevelStyleName", "Spot Level", force);

        // Each key here matches the one its getter reads, for example "SeamLayer" for
        // GetSeamLayerName. The values are SettingDefaultValues layer constants.
        settings.SetWithDefault("BoundaryLayer", SettingDefaultValues.DESIGN_BOUNDARY_LAYER_DEFAULT, force);
        settings.SetWithDefault("InnerBoundaryLayer", SettingDefaultValues.DESIGN_INNER_BOUNDARY_LAYER_DEFAULT, force);
        settings.SetWithDefault("InnerSurfaceLayer", SettingDefaultValues.DESIGN_INNER_SURFACE_LAYER_DEFAULT, force);
        settings.SetWithDefault("ControlLayer", SettingDefaultValues.DESIGN_CONTROL_LAYER_DEFAULT, force);
        settings.SetWithDefault("SeamLayer", SettingDefaultValues.DESIGN_CONTROL_SEAM_LAYER_DEFAULT, force);
        settings.SetWithDefault("TrimLayer", SettingDefaultValues.DESIGN_TRIM_2D_LAYER_DEFAULT, force);
        settings.SetWithDefault("BatterTopLayer", SettingDefaultValues.DESIGN_BATTER_TOP_DEFAULT, force);
        settings.SetWithDefault("BatterToeLayer", SettingDefaultValues.DESIGN_BATTER_TOE_DEFAULT, force);
      
        // Seeds the key read by GetContourLabelGuideLayerName, which uses a different name from
        // the method.
        settings.SetWithDefault("LabelGuideLayer", SettingDefaultValues.DESIGN_CONTOUR_LABEL_GUIDE_DEFAULT, force);

        settings.SetWithDefault("PaintLayer", SettingDefaultValues.DESIGN_PAINT_LAYER_DEFAULT, force);

        // Seeds the TIN and contour layer keys read by the generated layer getters.
        settings.SetWithDefault("GeneratedTINLayer", SettingDefaultValues.GENERATED_TIN_LAYER_DEFAULT, force);
        settings.SetWithDefault("GeneratedContourMinorLayer", SettingDefaultValues.GENERATED_CONTOUR_MINOR_LAYER_DEFAULT, force);
        settings.SetWithDefault("GeneratedContourMinor2dLayer", SettingDefaultValues.GENERATED_CONTOUR_MINOR_2D_LAYER_DEFAULT, force);
        settings.SetWithDefault("GeneratedContourMinor2dLabelLayer", SettingDefaultValues.GENERATED_CONTOUR_MINOR_2D_LABEL_LAYER_DEFAULT, force);
        settings.SetWithDefault("GeneratedContourMajorLayer", SettingDefaultValues.GENERATED_CONTOUR_MAJOR_LAYER_DEFAULT, force);
        settings.SetWithDefault("GeneratedContourMajor2dLayer", SettingDefaultValues.GENERATED_CONTOUR_MAJOR_2D_LAYER_DEFAULT, force);
        settings.SetWithDefault("GeneratedContourMajor2dLabelLayer", SettingDefaultValues.GENERATED_CONTOUR_MAJOR_2D_LABEL_LAYER_DEFAULT, force);

        // These survey TIN keys back the Existing TIN getters.
        settings.SetWithDefault("SurveyTINLayer", SettingDefaultValues.SURVEY_TIN_LAYER_DEFAULT, force);
        settings.SetWithDefault("SurveyTINOffLayer", SettingDefaultValues.SURVEY_TIN_OFF_LAYER_DEFAULT, force);

        settings.SetWithDefault("MassLayer", SettingDefaultValues.DESIGN_MASS_LAYER_DEFAULT, force);

        // These section keys back the GetGeneratedSection getters, whose names add a "Generated"
        // that the keys lack.
        settings.SetWithDefault("SectionGroundLayer", SettingDefaultValues.GENERATED_SECTION_GROUND_LAYER_DEFAULT, force);
        settings.SetWithDefault("SectionTickMajorLayer", SettingDefaultValues.GENERATED_SECTION_TICK_MAJOR_LAYER_DEFAULT, force);
        settings.SetWithDefault("SectionTickMinorLayer", SettingDefaultValues.GENERATED_SECTION_TICK_MINOR_LAYER_DEFAULT, force);
        settings.SetWithDefault("SectionGroundExistingLayer", SettingDefaultValues.GENERATED_SECTION_GROUND_EXISTING_DEFAULT, force);
        settings.SetWithDefault("SectionGroundExistingOffLayer", SettingDefaultValues.GENERATED_SECTION_GROUND_EXISTING_OFF_DEFAULT, force);
        settings.SetWithDefault("SectionMarkerLayer", SettingDefaultValues.GENERATED_SECTION_MARKER_DEFAULT, force);
        settings.SetWithDefault("SectionTextLayer", SettingDefaultValues.GENERATED_SECTION_TEXT_DEFAULT, force);
        settings.SetWithDefault("SectionMassLayer", SettingDefaultValues.GENERATED_SECTION_MASS_DEFAULT, force);
        settings.SetWithDefault("SectionSurveyTPZLayer", SettingDefaultValues.GENERATED_SECTION_SURVEY_TPZ_DEFAULT, force);
        settings.SetWithDefault("SectionSurveyBoundaryLayer", SettingDefaultValues.GENERATED_SECTION_SURVEY_BOUNDARY_DEFAULT, force);

        // The analysis keys back the cut and fill volume layer getters.
        settings.SetWithDefault("AnalysisCutLayer", SettingDefaultValues.ANALYSIS_CUT_VOLUME_DEFAULT, force);
        settings.SetWithDefault("AnalysisFillLayer", SettingDefaultValues.ANALYSIS_FILL_VOLUME_DEFAULT, force);
        settings.SetWithDefault("SurveySiteBoundaryLayer", SettingDefaultValues.SURVEY_SITE_BOUNDARY_LAYER_DEFAULT, force);
        settings.SetWithDefault("SurveyTPZLayer", SettingDefaultValues.SURVEY_TPZ_LAYER_DEFAULT, force);
        settings.SetWithDefault("GradeAnnotationLayer", SettingDefaultValues.GENERATED_GRADE_ANNOTATION_LAYER_DEFAULT, force);

        // The 2D batter layers are the last keys seeded. ApplyBushSettings also overwrites them
        // with its own names.
        settings.SetWithDefault("GeneratedBatterTop2dLayer", SettingDefaultValues.GENERATED_BATTER_TOP_2D_DEFAULT, force);
        settings.SetWithDefault("GeneratedBatterToe2dLayer", SettingDefaultValues.GENERATED_BATTER_TOE_2D_DEFAULT, force);

    }

}
