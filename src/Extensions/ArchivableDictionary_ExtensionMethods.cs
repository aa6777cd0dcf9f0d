/*
 * Extension methods that read and write named values on a Rhino ArchivableDictionary, keeping each
 * value under a fixed string key that its getter and setter share. The first group (spot level
 * prefix, formatted slope text, slope format, object source, type and generated flag, source
 * object id, point-to-point ends) returns a fixed fallback when the key is missing and leaves the
 * dictionary unchanged. Most of the remaining getters seed a missing key from
 * CalviViaPlugIn.Instance.Settings on the first read and then return the stored copy, so a read
 * can also write. GetDocumentLayerLookup calls many of the layer-name getters to build a table of
 * per-layer defaults, seeding all of those keys as it goes.
 */
using TELSAZO.Grade.Data;
using TELSAZO.Grade.Utilities;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace TELSAZO.Grade.Extensions
{
    /// <summary>
    /// Holds no state of its own; everything read or written lives in the ArchivableDictionary
    /// passed as the extension target.
    /// </summary>
    public static class ArchivableDictionary_ExtensionMethods
    {
        /// <summary>
        /// Keys for the fixed-fallback accessors carry a dotted prefix, while the seeded accessors
        /// further down use bare string literals. Changing any key string leaves values already
        /// stored under the old name out of reach of these methods.
        /// </summary>
        private static readonly string SPOT_LEVELPREFIX_KEY = "telsazo.grade.spot_level_prefix";
        private static readonly string OBJECT_TYPE_KEY = "telsazo.grade.object_type";
        private static readonly string OBJECT_SOURCE_KEY = "telsazo.grade.object_source";
        private static readonly string OBJECT_IS_GENERATED_KEY = "telsazo.grade.is_generated";
        private static readonly string SOURCE_OBJECT_KEY = "telsazo.grade.source_object_id";
        private static readonly string SLOPE_FORMAT_KEY = "telsazo.grade.slope_format";
        private static readonly string PTP_FROM_KEY = "telsazo.grade.ptp_from";
        private static readonly string PTP_TO_KEY = "telsazo.grade.ptp_to";
        private static readonly string FORMATTED_SLOPE_VALUE_KEY = "telsazo.grade.formatted_slope_value";                

        /// <summary>
        /// Returns null rather than an empty string when no prefix string is stored, so callers can
        /// tell a prefix that was never set from one set to empty text.
        /// </summary>
        public static string GetTELSAZOSpotLevelPrefix(this ArchivableDictionary dict)
        {
            if (dict.TryGetString(SPOT_LEVELPREFIX_KEY, out string value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Overwrites any earlier prefix under the same key; GetTELSAZOSpotLevelPrefix reads it
        /// back.
        /// </summary>
        public static void SetTELSAZOSpotLevelPrefix(this ArchivableDictionary dict, string value)
        {
            dict.Set(SPOT_LEVELPREFIX_KEY, value);
        }

        /// <summary>
        /// Falls back to the placeholder text ?:?? rather than null, so a label built from the
        /// result always has text to show; the placeholder is returned only and is not written into
        /// the dictionary.
        /// </summary>
        public static string GetFormattedSlopeValue(this ArchivableDictionary dict)
        {
            if (dict.TryGetString(FORMATTED_SLOPE_VALUE_KEY, out string value))
            {
                return value;
            }
            return "?:??";
        }

        /// <summary>
        /// The value is stored as finished text and nothing here recomputes it, so changing the
        /// format through SetTELSAZOSlopeFormat leaves this text as it was until the caller stores
        /// a new one.
        /// </summary>
        public static void SetFormattedSlopeValue(this ArchivableDictionary dict, string value)
        {
            dict.Set(FORMATTED_SLOPE_VALUE_KEY, value);
        }

        /// <summary>
        /// When TryGetEnumValue reports no value, for example on a dictionary that never had a
        /// format set, Ratio is returned without being stored, so the dictionary stays unchanged.
        /// </summary>
        public static TELSAZOSlopeFormat GetTELSAZOSlopeFormat(this ArchivableDictionary dict)
        {
            if (dict.TryGetEnumValue<TELSAZOSlopeFormat>(SLOPE_FORMAT_KEY, out TELSAZOSlopeFormat value))
            {
                return value;
            }
            return TELSAZOSlopeFormat.Ratio;
        }

        /// <summary>
        /// Uses SetEnumValue, the counterpart of the TryGetEnumValue call in GetTELSAZOSlopeFormat,
        /// under the same SLOPE_FORMAT_KEY.
        /// </summary>
        public static void SetTELSAZOSlopeFormat(this ArchivableDictionary dict, TELSAZOSlopeFormat type)
        {
            dict.SetEnumValue<TELSAZOSlopeFormat>(SLOPE_FORMAT_KEY, type);
        }

        /// <summary>
        /// Objects with no stored source report Layer, so an untagged dictionary gives the same
        /// answer as one explicitly marked Layer.
        /// </summary>
        public static TELSAZOObjectSource GetTELSAZOObjectSource(this ArchivableDictionary dict)
        {
            if (dict.TryGetEnumValue<TELSAZOObjectSource>(OBJECT_SOURCE_KEY, out TELSAZOObjectSource value))
            {
                return value;
            }
            return TELSAZOObjectSource.Layer;
        }

        /// <summary>
        /// Writes through SetEnumValue to match the TryGetEnumValue read in GetTELSAZOObjectSource.
        /// </summary>
        public static void SetTELSAZOObjectSource(this ArchivableDictionary dict, TELSAZOObjectSource type)
        {
            dict.SetEnumValue<TELSAZOObjectSource>(OBJECT_SOURCE_KEY, type);
        }

        /// <summary>
        /// GetBool with a false default: a missing key and a stored false both return false, so
        /// only an explicit true marks the object as generated.
        /// </summary>
        public static bool GetTELSAZOObjectIsGenerated(this ArchivableDictionary dict)
        {
            return dict.GetBool(OBJECT_IS_GENERATED_KEY, false);
        }

        /// <summary>
        /// The parameter named type is the generated flag; passing false keeps the key present with
        /// a false value rather than removing it.
        /// </summary>
        public static void SetTELSAZOObjectIsGenerated(this ArchivableDictionary dict, bool type)
        {
            dict.Set(OBJECT_IS_GENERATED_KEY, type);
        }

        /// <summary>
        /// Returns Guid.Empty when no id is stored, so callers compare the result against
        /// Guid.Empty to find dictionaries with no recorded source object.
        /// </summary>
        public static Guid GetSourceObjectId(this ArchivableDictionary dict)
        {
            if (dict.TryGetGuid(SOURCE_OBJECT_KEY, out Guid value))
            {
                return value;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Storing Guid.Empty is accepted and reads back exactly like a missing key.
        /// </summary>
        public static void SetSourceObjectId(this ArchivableDictionary dict, Guid value)
        {
            dict.Set(SOURCE_OBJECT_KEY, value);
        }

        /// <summary>
        /// Unknown is the fallback, so every dictionary answers with some TELSAZOObjectType and
        /// callers can switch on the result without a separate presence check.
        /// </summary>
        public static TELSAZOObjectType GetTELSAZOObjectType(this ArchivableDictionary dict)
        {
            if (dict.TryGetEnumValue<TELSAZOObjectType>(OBJECT_TYPE_KEY, out TELSAZOObjectType value))
            {
                return value;
            }
            return TELSAZOObjectType.Unknown;
        }

        /// <summary>
        /// Stored with SetEnumValue so GetTELSAZOObjectType can read it with TryGetEnumValue under
        /// OBJECT_TYPE_KEY.
        /// </summary>
        public static void SetTELSAZOObjectType(this ArchivableDictionary dict, TELSAZOObjectType type)
        {
            dict.SetEnumValue<TELSAZOObjectType>(OBJECT_TYPE_KEY, type);
        }

        /// <summary>
        /// Point3d.Unset marks a missing start point; its coordinates are RhinoMath.UnsetValue, so
        /// it fails Point3d.IsValid and needs checking before it is used in any geometry.
        /// </summary>
        public static Point3d GetPTPFrom(this ArchivableDictionary dict)
        {
            if (dict.TryGetPoint3d(PTP_FROM_KEY, out Point3d value))
            {
                return value;
            }
            return Point3d.Unset;
        }

        /// <summary>
        /// Stores the start point under its own key; setting it never changes the value GetPTPTo
        /// returns.
        /// </summary>
        public static void SetPTPFrom(this ArchivableDictionary dict, Point3d point)
        {
            dict.Set(PTP_FROM_KEY, point);
        }

        /// <summary>
        /// Same Unset fallback as GetPTPFrom; the two ends are read from separate keys, so either
        /// one may be Unset while the other holds a real point.
        /// </summary>
        public static Point3d GetPTPTo(this ArchivableDictionary dict)
        {
            if (dict.TryGetPoint3d(PTP_TO_KEY, out Point3d value))
            {
                return value;
            }
            return Point3d.Unset;
        }

        /// <summary>
        /// Stores the end point under PTP_TO_KEY, separate from the start point.
        /// </summary>
        public static void SetPTPTo(this ArchivableDictionary dict, Point3d point)
        {
            dict.Set(PTP_TO_KEY, point);
        }


        /// <summary>
        /// Seeds lazily: on the first read the current Settings value is copied in with Set, and
        /// from then on the stored copy wins. Example: if Settings gives 2.0 at the first read and
        /// is later changed to 5.0, this still returns 2.0 for the same dictionary.
        /// </summary>
        public static double GetPolylineConvertMinLength(this ArchivableDictionary dict)
        {
            // ContainsKey checks only whether the key is present, so an entry already stored under
            // this name is never replaced by the Settings value, whatever type it holds.
            if (!dict.ContainsKey("PolylineConvertMinLength"))
            {
                dict.Set("PolylineConvertMinLength",
                    CalviViaPlugIn.Instance.Settings.GetPolylineConvertMinLength());
            }
            return dict.GetDouble("PolylineConvertMinLength");
        }

        /// <summary>
        /// Once a value is set here, the Settings minimum is no longer consulted for this
        /// dictionary.
        /// </summary>
        public static void SetPolylineConvertMinLength(this ArchivableDictionary dict, double value)
        {
            dict.Set("PolylineConvertMinLength", value);
        }

        /// <summary>
        /// Same seed-then-read pattern as the minimum; the two keys are stored and read separately,
        /// so nothing here keeps the minimum at or below the maximum.
        /// </summary>
        public static double GetPolylineConvertMaxLength(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("PolylineConvertMaxLength"))
            {
                dict.Set("PolylineConvertMaxLength",
                    CalviViaPlugIn.Instance.Settings.GetPolylineConvertMaxLength());
            }
            return dict.GetDouble("PolylineConvertMaxLength");
        }

        /// <summary>
        /// Replaces the seeded maximum; no comparison with the stored minimum is made.
        /// </summary>
        public static void SetPolylineConvertMaxLength(this ArchivableDictionary dict, double value)
        {
            dict.Set("PolylineConvertMaxLength", value);
        }

        /// <summary>
        /// Seeds from Settings.GetContourStyleName on first read; the returned name is whatever is
        /// stored, with no check that a style of that name exists.
        /// </summary>
        public static string GetContourStyleName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("ContourStyleName"))
            {
                dict.Set("ContourStyleName",
                    CalviViaPlugIn.Instance.Settings.GetContourStyleName());
            }
            return dict.GetString("ContourStyleName");
        }

        /// <summary>
        /// Overrides the contour style name for this dictionary only; Settings keeps its own value.
        /// </summary>
        public static void SetContourStyleName(this ArchivableDictionary dict, string value)
        {
            dict.Set("ContourStyleName", value);
        }

        /// <summary>
        /// Section text style name, seeded from Settings on first read and fixed in the dictionary
        /// from then on.
        /// </summary>
        public static string GetSectionTextStyleName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionTextStyleName"))
            {
                dict.Set("SectionTextStyleName",
                    CalviViaPlugIn.Instance.Settings.GetSectionTextStyleName());
            }
            return dict.GetString("SectionTextStyleName");
        }

        public static void SetSectionTextStyleName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionTextStyleName", value);
        }

        /// <summary>
        /// Spot level style name; a later change to the Settings default does not reach a
        /// dictionary that was already read.
        /// </summary>
        public static string GetSpotLevelStyleName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SpotLevelStyleName"))
            {
                dict.Set("SpotLevelStyleName",
                    CalviViaPlugIn.Instance.Settings.GetSpotLevelStyleName());
            }
            return dict.GetString("SpotLevelStyleName");
        }

        public static void SetSpotLevelStyleName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SpotLevelStyleName", value);
        }

        /// <summary>
        /// Spot grade style name, seeded and read the same way as the other style names.
        /// </summary>
        public static string GetSpotGradeStyleName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SpotGradeStyleName"))
            {
                dict.Set("SpotGradeStyleName",
                    CalviViaPlugIn.Instance.Settings.GetSpotGradeStyleName());
            }
            return dict.GetString("SpotGradeStyleName");
        }

        public static void SetSpotGradeStyleName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SpotGradeStyleName", value);
        }

        /// <summary>
        /// Style name for point-to-point grade annotation; the key P2PGradeStyleName is seeded from
        /// Settings.GetP2PGradeStyleName.
        /// </summary>
        public static string GetP2PGradeStyleName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("P2PGradeStyleName"))
            {
                dict.Set("P2PGradeStyleName",
                    CalviViaPlugIn.Instance.Settings.GetP2PGradeStyleName());
            }
            return dict.GetString("P2PGradeStyleName");
        }

        public static void SetP2PGradeStyleName(this ArchivableDictionary dict, string value)
        {
            dict.Set("P2PGradeStyleName", value);
        }

        /// <summary>
        /// The template path is copied into the dictionary on the first read like the other
        /// settings, so a dictionary keeps the path it first saw even if the Settings default
        /// changes later; nothing here checks that the file exists.
        /// </summary>
        public static string GetTemplateFilePath(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("TemplateFilePath"))
            {
                dict.Set("TemplateFilePath",
                    CalviViaPlugIn.Instance.Settings.GetTemplateFilePath());
            }
            return dict.GetString("TemplateFilePath");
        }

        /// <summary>
        /// Stores the path text as given, without checking it.
        /// </summary>
        public static void SetTemplateFilePath(this ArchivableDictionary dict, string value)
        {
            dict.Set("TemplateFilePath", value);
        }

        /// <summary>
        /// Stored and read as an integer with GetInteger; seeded from the Settings major increment
        /// when the key is absent.
        /// </summary>
        public static int GetContourIncrementMajor(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("ContourIncrementMajor"))
            {
                dict.Set("ContourIncrementMajor",
                    CalviViaPlugIn.Instance.Settings.GetContourIncrementMajor());
            }
            return dict.GetInteger("ContourIncrementMajor");
        }

        /// <summary>
        /// Overrides the major increment for this dictionary; the minor increment is stored
        /// separately and is not adjusted.
        /// </summary>
        public static void SetContourIncrementMajor(this ArchivableDictionary dict, int value)
        {
            dict.Set("ContourIncrementMajor", value);
        }

        /// <summary>
        /// Separate from the major increment: no relation between the two, such as major being a
        /// multiple of minor, is enforced here.
        /// </summary>
        public static int GetContourIncrementMinor(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("ContourIncrementMinor"))
            {
                dict.Set("ContourIncrementMinor",
                    CalviViaPlugIn.Instance.Settings.GetContourIncrementMinor());
            }
            return dict.GetInteger("ContourIncrementMinor");
        }

        public static void SetContourIncrementMinor(this ArchivableDictionary dict, int value)
        {
            dict.Set("ContourIncrementMinor", value);
        }

        /// <summary>
        /// Integer resolution for the target units, seeded from Settings on first read; the value
        /// is stored and returned as given with no range check.
        /// </summary>
        public static int GetTargetUnitsLinearResolution(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("TargetUnitsLinearResolution"))
            {
                dict.Set("TargetUnitsLinearResolution",
                    CalviViaPlugIn.Instance.Settings.GetTargetUnitsLinearResolution());
            }
            return dict.GetInteger("TargetUnitsLinearResolution");
        }

        public static void SetTargetUnitsLinearResolution(this ArchivableDictionary dict, int value)
        {
            dict.Set("TargetUnitsLinearResolution", value);
        }

        /// <summary>
        /// Zero or negative step counts are stored and returned as given; no range check is made
        /// here.
        /// </summary>
        public static int GetContourSmoothingSteps(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("ContourSmoothingSteps"))
            {
                dict.Set("ContourSmoothingSteps",
                    CalviViaPlugIn.Instance.Settings.GetContourSmoothingSteps());
            }
            return dict.GetInteger("ContourSmoothingSteps");
        }

        public static void SetContourSmoothingSteps(this ArchivableDictionary dict, int value)
        {
            dict.Set("ContourSmoothingSteps", value);
        }

        /// <summary>
        /// Seeds with SetEnumValue and then reads back with TryGetEnumValue; if that read fails,
        /// the Settings value is returned directly without being written, so an unreadable stored
        /// entry is bypassed on every call rather than replaced.
        /// </summary>
        public static UnitSystem GetTargetUnits(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("TargetUnits"))
            {
                dict.SetEnumValue<UnitSystem>("TargetUnits",
                    CalviViaPlugIn.Instance.Settings.GetTargetUnits());
            }
            if (dict.TryGetEnumValue<UnitSystem>("TargetUnits", out UnitSystem val))
            {
                return val;
            }
            // Reached only when the stored entry cannot be read as a UnitSystem; the dictionary is
            // left as it is.
            return CalviViaPlugIn.Instance.Settings.GetTargetUnits();
        }

        /// <summary>
        /// Written with SetEnumValue so the TryGetEnumValue read in GetTargetUnits can find it.
        /// </summary>
        public static void SetTargetUnits(this ArchivableDictionary dict, UnitSystem value)
        {
            dict.SetEnumValue<UnitSystem>("TargetUnits", value);
        }
        /// <summary>
        /// Builds a new map from layer name to default color, plot weight, visibility and lock
        /// state. Each key comes from a layer-name getter, so calling this seeds all 24 of those
        /// keys into dict as a side effect. The collection initializer adds entries one by one, so
        /// if two getters return the same name the construction throws ArgumentException.
        /// </summary>
        internal static Dictionary<string, DefaultLayerSettings> GetDocumentLayerLookup(this ArchivableDictionary dict)
        {
            // The cut and fill volume entries come from GetGeneratedCutVolumeLayerName and
            // GetGeneratedFillVolumeLayerName, which share their keys with
            // GetGeneratedCutLayerName and GetGeneratedFillLayerName, so renaming through either
            // pair changes the name used here.
            var defaults = new Dictionary<string, DefaultLayerSettings>
            {
                { GetGeneratedCutVolumeLayerName(dict), new DefaultLayerSettings() {  Color = Color.Red,            PlotWeight = 0.18,  Visible = true, Locked = true } },
                { GetGeneratedFillVolumeLayerName(dict), new DefaultLayerSettings() { Color = Color.Aqua,           PlotWeight = 0.18,  Visible = true, Locked = true } },
                { GetBoundaryLayerName(dict), new DefaultLayerSettings() {            Color = Color.Red,            PlotWeight = -1,    Visible = true, Locked = false } },
                { GetInnerBoundaryLayerName(dict), new DefaultLayerSettings() {       Color = Color.OrangeRed,      PlotWeight = -1,    Visible = true, Locked = false } },
                { GetInnerSurfaceLayerName(dict), new DefaultLayerSettings() {        Color = Color.MediumVioletRed,PlotWeight = 0.18,  Visible = true, Locked = false } },
                { GetBatterTopLayerName(dict), new DefaultLayerSettings() {           Color = Color.Green,          PlotWeight = 0.22,  Visible = true, Locked = false } },
                { GetBatterToeLayerName(dict), new DefaultLayerSettings() {           Color = Color.Teal,           PlotWeight = 0.22,  Visible = true, Locked = false } },
                { GetContourLabelGuideLayerName(dict), new DefaultLayerSettings() {   Color = Color.DarkTurquoise,  PlotWeight = -1,    Visible = true, Locked = false } },
                { GetControlLayerName(dict), new DefaultLayerSettings() {             Color = Color.Cyan,           PlotWeight = -1,    Visible = true, Locked = false } },
                { GetSeamLayerName(dict), new DefaultLayerSettings() {                Color = Color.YellowGreen,    PlotWeight = -1,    Visible = true, Locked = false } },
                { GetTrimLayerName(dict), new DefaultLayerSettings() {                Color = Color.Turquoise,      PlotWeight = -1,    Visible = true, Locked = false } },
                { GetMassLayerName(dict), new DefaultLayerSettings() {                Color = Color.Tomato,         PlotWeight = 0.18,  Visible = true, Locked = false } },
                { GetExistingTINLayerName(dict), new DefaultLayerSettings() {         Color = Color.Tan,            PlotWeight = 0.18,  Visible = true, Locked = true } },
                { GetExistingTINOffLayerName(dict), new DefaultLayerSettings() {      Color = Color.DarkSalmon,     PlotWeight = 0.18,  Visible = false, Locked = false } },
                { GetGradeAnnotationLayerName(dict), new DefaultLayerSettings() {     Color = Color.Black,          PlotWeight = 0.18,  Visible = true, Locked = false } },
                { GetGeneratedTINLayerName(dict), new DefaultLayerSettings() {        Color = Color.SeaGreen,       PlotWeight = 0.18,  Visible = true, Locked = false } },
                { GetGeneratedContourMinorLayerName(dict), new DefaultLayerSettings() { Color = Color.LightGray,    PlotWeight = 0.18,  Visible = false, Locked = true } },
                { GetGeneratedContourMajorLayerName(dict), new DefaultLayerSettings() { Color = Color.DarkSlateGray, PlotWeight = 0.18,  Visible = false, Locked = true } },
                { GetGeneratedContourMinor2dLayerName(dict), new DefaultLayerSettings() { Color = Color.LightGray,    PlotWeight = 0.35,  Visible = true, Locked = true } },
                { GetGeneratedContourMinor2dLabelLayerName(dict), new DefaultLayerSettings() { Color = Color.Black,   PlotWeight = 0.18,  Visible = true, Locked = true } },
                { GetGeneratedContourMajor2dLayerName(dict), new DefaultLayerSettings() { Color = Color.DarkSlateGray, PlotWeight = 0.35,  Visible = true, Locked = true } },
                { GetGeneratedContourMajor2dLabelLayerName(dict), new DefaultLayerSettings() { Color = Color.Black,    PlotWeight = 0.18,  Visible = true, Locked = true } },
                { GetGeneratedBatterTop2dLayerName(dict), new DefaultLayerSettings() { Color = Color.Black, PlotWeight = 0.25,  Visible = true, Locked = true } },
                { GetGeneratedBatterToe2dLayerName(dict), new DefaultLayerSettings() { Color = Color.Black, PlotWeight = 0.25,  Visible = true, Locked = true } },

            };
            // A new dictionary is built on every call, so callers can change the returned map
            // without affecting later calls; layer names changed in dict in the meantime show up
            // the next time this runs.
            return defaults;
        }

        /// <summary>
        /// Stored under the key SurveyTPZLayer but seeded from Settings.GetSurveyTPZLayerName, so
        /// the key and the Settings method name differ.
        /// </summary>
        public static string GetSurveyTPZLayer(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SurveyTPZLayer"))
            {
                dict.Set("SurveyTPZLayer",
                    CalviViaPlugIn.Instance.Settings.GetSurveyTPZLayerName());
            }
            return dict.GetString("SurveyTPZLayer");
        }

        /// <summary>
        /// Writes the same SurveyTPZLayer key that GetSurveyTPZLayer seeds.
        /// </summary>
        public static void SetSurveyTPZLayer(this ArchivableDictionary dict, string value)
        {
            dict.Set("SurveyTPZLayer", value);
        }

        /// <summary>
        /// Stored under SurveySiteBoundaryLayer rather than a key named after the method; any code
        /// reading the raw dictionary has to use that key.
        /// </summary>
        public static string GetSiteBoundaryLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SurveySiteBoundaryLayer"))
            {
                dict.Set("SurveySiteBoundaryLayer",
                    CalviViaPlugIn.Instance.Settings.GetSiteBoundaryLayerName());
            }
            return dict.GetString("SurveySiteBoundaryLayer");
        }

        /// <summary>
        /// Writes SurveySiteBoundaryLayer, the key GetSiteBoundaryLayerName reads.
        /// </summary>
        public static void SetSiteBoundaryLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SurveySiteBoundaryLayer", value);
        }

        /// <summary>
        /// Stored under SectionTextLayer; seeded from Settings on first read.
        /// </summary>
        public static string GetGeneratedSectionTextLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionTextLayer"))
            {
                dict.Set("SectionTextLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionTextLayerName());
            }
            return dict.GetString("SectionTextLayer");
        }

        public static void SetGeneratedSectionTextLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionTextLayer", value);
        }

        /// <summary>
        /// Stored under SectionMassLayer; SetGeneratedSectionMassLayerName, which writes the same
        /// key, comes after the two survey section getters below.
        /// </summary>
        public static string GetGeneratedSectionMassLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionMassLayer"))
            {
                dict.Set("SectionMassLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionMassLayerName());
            }
            return dict.GetString("SectionMassLayer");
        }
        /// <summary>
        /// Seeded from Settings under SectionSurveyTPZLayer; once stored, the value changes only
        /// when something writes that key.
        /// </summary>
        public static string GetGeneratedSectionSurveyTPZLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionSurveyTPZLayer"))
            {
                dict.Set("SectionSurveyTPZLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionSurveyTPZLayerName());
            }
            return dict.GetString("SectionSurveyTPZLayer");
        }

        /// <summary>
        /// Seeded from Settings under SectionSurveyBoundaryLayer and read back as a string,
        /// following the same pattern as the other section layers.
        /// </summary>
        public static string GetGeneratedSectionSurveyBoundaryLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionSurveyBoundaryLayer"))
            {
                dict.Set("SectionSurveyBoundaryLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionSurveyBoundaryLayerName());
            }
            return dict.GetString("SectionSurveyBoundaryLayer");
        }

        /// <summary>
        /// Writes SectionMassLayer, the key read by GetGeneratedSectionMassLayerName.
        /// </summary>
        public static void SetGeneratedSectionMassLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionMassLayer", value);
        }

        /// <summary>
        /// Minor tick layer for sections, stored under SectionTickMinorLayer.
        /// </summary>
        public static string GetGeneratedSectionTickMinorLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionTickMinorLayer"))
            {
                dict.Set("SectionTickMinorLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionTickMinorLayerName());
            }
            return dict.GetString("SectionTickMinorLayer");
        }

        public static void SetGeneratedSectionTickMinorLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionTickMinorLayer", value);
        }

        /// <summary>
        /// Major tick layer for sections, stored under SectionTickMajorLayer and kept separate from
        /// the minor tick layer.
        /// </summary>
        public static string GetGeneratedSectionTickMajorLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionTickMajorLayer"))
            {
                dict.Set("SectionTickMajorLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionTickMajorLayerName());
            }
            return dict.GetString("SectionTickMajorLayer");
        }

        public static void SetGeneratedSectionTickMajorLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionTickMajorLayer", value);
        }

        /// <summary>
        /// Section ground layer, stored under SectionGroundLayer.
        /// </summary>
        public static string GetGeneratedSectionGroundLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionGroundLayer"))
            {
                dict.Set("SectionGroundLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionGroundLayerName());
            }
            return dict.GetString("SectionGroundLayer");
        }

        public static void SetGeneratedSectionGroundLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionGroundLayer", value);
        }

        /// <summary>
        /// Stored under SectionGroundExistingOffLayer, a separate key from
        /// SectionGroundExistingLayer below, so the two names can be set independently.
        /// </summary>
        public static string GetGeneratedSectionGroundExistingOffLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionGroundExistingOffLayer"))
            {
                dict.Set("SectionGroundExistingOffLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionGroundExistingOffLayerName());
            }
            return dict.GetString("SectionGroundExistingOffLayer");
        }

        public static void SetGeneratedSectionGroundExistingOffLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionGroundExistingOffLayer", value);
        }

        /// <summary>
        /// Stored under SectionGroundExistingLayer and seeded from Settings on first read.
        /// </summary>
        public static string GetGeneratedSectionGroundExistingLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionGroundExistingLayer"))
            {
                dict.Set("SectionGroundExistingLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionGroundExistingLayerName());
            }
            return dict.GetString("SectionGroundExistingLayer");
        }

        public static void SetGeneratedSectionGroundExistingLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionGroundExistingLayer", value);
        }
        
        /// <summary>
        /// Section marker layer, stored under SectionMarkerLayer.
        /// </summary>
        public static string GetGeneratedSectionMarkerLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SectionMarkerLayer"))
            {
                dict.Set("SectionMarkerLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedSectionMarkerLayerName());
            }
            return dict.GetString("SectionMarkerLayer");
        }

        public static void SetGeneratedSectionMarkerLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SectionMarkerLayer", value);
        }

        /// <summary>
        /// Shares the key AnalysisFillLayer and its Settings source with
        /// GetGeneratedFillVolumeLayerName, so both always return the same name and either setter
        /// renames both.
        /// </summary>
        public static string GetGeneratedFillLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("AnalysisFillLayer"))
            {
                dict.Set("AnalysisFillLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedFillVolumeLayerName());
            }
            return dict.GetString("AnalysisFillLayer");
        }

        /// <summary>
        /// Writes AnalysisFillLayer, so GetGeneratedFillVolumeLayerName returns this value too.
        /// </summary>
        public static void SetGeneratedFillLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("AnalysisFillLayer", value);
        }

        /// <summary>
        /// Shares the key AnalysisCutLayer and its Settings source with
        /// GetGeneratedCutVolumeLayerName, so the two getters always agree.
        /// </summary>
        public static string GetGeneratedCutLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("AnalysisCutLayer"))
            {
                dict.Set("AnalysisCutLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedCutVolumeLayerName());
            }
            return dict.GetString("AnalysisCutLayer");
        }

        /// <summary>
        /// Writes AnalysisCutLayer, which also renames the layer returned by
        /// GetGeneratedCutVolumeLayerName.
        /// </summary>
        public static void SetGeneratedCutLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("AnalysisCutLayer", value);
        }

        /// <summary>
        /// Generated TIN layer, stored under GeneratedTINLayer; it is one of the names
        /// GetDocumentLayerLookup seeds.
        /// </summary>
        public static string GetGeneratedTINLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedTINLayer"))
            {
                dict.Set("GeneratedTINLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedTINLayerName());
            }
            return dict.GetString("GeneratedTINLayer");
        }

        public static void SetGeneratedTINLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedTINLayer", value);
        }

        /// <summary>
        /// Stored under BoundaryLayer; reading it through GetDocumentLayerLookup also seeds it.
        /// </summary>
        public static string GetBoundaryLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("BoundaryLayer"))
            {
                dict.Set("BoundaryLayer",
                    CalviViaPlugIn.Instance.Settings.GetBoundaryLayerName());
            }
            return dict.GetString("BoundaryLayer");
        }

        public static void SetBoundaryLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("BoundaryLayer", value);
        }

        /// <summary>
        /// Inner boundary layer, stored under InnerBoundaryLayer.
        /// </summary>
        public static string GetInnerBoundaryLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("InnerBoundaryLayer"))
            {
                dict.Set("InnerBoundaryLayer",
                    CalviViaPlugIn.Instance.Settings.GetInnerBoundaryLayerName());
            }
            return dict.GetString("InnerBoundaryLayer");
        }

        public static void SetInnerBoundaryLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("InnerBoundaryLayer", value);
        }

        /// <summary>
        /// Inner surface layer, stored under InnerSurfaceLayer.
        /// </summary>
        public static string GetInnerSurfaceLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("InnerSurfaceLayer"))
            {
                dict.Set("InnerSurfaceLayer",
                    CalviViaPlugIn.Instance.Settings.GetInnerSurfaceLayerName());
            }
            return dict.GetString("InnerSurfaceLayer");
        }

        public static void SetInnerSurfaceLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("InnerSurfaceLayer", value);
        }

        /// <summary>
        /// Duplicate accessor for AnalysisCutLayer; this is the one GetDocumentLayerLookup calls.
        /// </summary>
        public static string GetGeneratedCutVolumeLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("AnalysisCutLayer"))
            {
                dict.Set("AnalysisCutLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedCutVolumeLayerName());
            }
            return dict.GetString("AnalysisCutLayer");
        }

        public static void SetGeneratedCutVolumeLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("AnalysisCutLayer", value);
        }

        /// <summary>
        /// Duplicate accessor for AnalysisFillLayer; this is the one GetDocumentLayerLookup calls.
        /// </summary>
        public static string GetGeneratedFillVolumeLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("AnalysisFillLayer"))
            {
                dict.Set("AnalysisFillLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedFillVolumeLayerName());
            }
            return dict.GetString("AnalysisFillLayer");
        }

        public static void SetGeneratedFillVolumeLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("AnalysisFillLayer", value);
        }

        /// <summary>
        /// Plan-view batter top layer, stored under GeneratedBatterTop2dLayer, separate from the
        /// BatterTopLayer key used by GetBatterTopLayerName.
        /// </summary>
        public static string GetGeneratedBatterTop2dLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedBatterTop2dLayer"))
            {
                dict.Set("GeneratedBatterTop2dLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedBatterTop2dLayerName());
            }
            return dict.GetString("GeneratedBatterTop2dLayer");
        }

        public static void SetGeneratedBatterTop2dLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedBatterTop2dLayer", value);
        }

        /// <summary>
        /// Plan-view batter toe layer, stored under GeneratedBatterToe2dLayer, separate from
        /// BatterToeLayer.
        /// </summary>
        public static string GetGeneratedBatterToe2dLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedBatterToe2dLayer"))
            {
                dict.Set("GeneratedBatterToe2dLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedBatterToe2dLayerName());
            }
            return dict.GetString("GeneratedBatterToe2dLayer");
        }

        public static void SetGeneratedBatterToe2dLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedBatterToe2dLayer", value);
        }

        /// <summary>
        /// Control layer, stored under ControlLayer and seeded from Settings on first read.
        /// </summary>
        public static string GetControlLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("ControlLayer"))
            {
                dict.Set("ControlLayer",
                    CalviViaPlugIn.Instance.Settings.GetControlLayerName());
            }
            return dict.GetString("ControlLayer");
        }

        public static void SetControlLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("ControlLayer", value);
        }

        /// <summary>
        /// Seam layer, stored under SeamLayer.
        /// </summary>
        public static string GetSeamLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SeamLayer"))
            {
                dict.Set("SeamLayer",
                    CalviViaPlugIn.Instance.Settings.GetSeamLayerName());
            }
            return dict.GetString("SeamLayer");
        }
        public static void SetSeamLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SeamLayer", value);
        }

        /// <summary>
        /// Trim layer, stored under TrimLayer.
        /// </summary>
        public static string GetTrimLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("TrimLayer"))
            {
                dict.Set("TrimLayer",
                    CalviViaPlugIn.Instance.Settings.GetTrimLayerName());
            }
            return dict.GetString("TrimLayer");
        }

        public static void SetTrimLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("TrimLayer", value);
        }

        /// <summary>
        /// Batter top layer, stored under BatterTopLayer.
        /// </summary>
        public static string GetBatterTopLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("BatterTopLayer"))
            {
                dict.Set("BatterTopLayer",
                    CalviViaPlugIn.Instance.Settings.GetBatterTopLayerName());
            }
            return dict.GetString("BatterTopLayer");
        }

        public static void SetBatterTopLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("BatterTopLayer", value);
        }

        /// <summary>
        /// Batter toe layer, stored under BatterToeLayer.
        /// </summary>
        public static string GetBatterToeLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("BatterToeLayer"))
            {
                dict.Set("BatterToeLayer",
                    CalviViaPlugIn.Instance.Settings.GetBatterToeLayerName());
            }
            return dict.GetString("BatterToeLayer");
        }

        public static void SetBatterToeLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("BatterToeLayer", value);
        }

        /// <summary>
        /// Stored under the shorter key LabelGuideLayer, not a key matching the method name.
        /// </summary>
        public static string GetContourLabelGuideLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("LabelGuideLayer"))
            {
                dict.Set("LabelGuideLayer",
                    CalviViaPlugIn.Instance.Settings.GetContourLabelGuideLayerName());
            }
            return dict.GetString("LabelGuideLayer");
        }

        /// <summary>
        /// Writes LabelGuideLayer, the key GetContourLabelGuideLayerName reads.
        /// </summary>
        public static void SetContourLabelGuideLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("LabelGuideLayer", value);
        }

        /// <summary>
        /// Minor contour layer, stored under GeneratedContourMinorLayer; the plan-view minor
        /// contours use a separate key.
        /// </summary>
        public static string GetGeneratedContourMinorLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedContourMinorLayer"))
            {
                dict.Set("GeneratedContourMinorLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedContourMinorLayerName());
            }
            return dict.GetString("GeneratedContourMinorLayer");
        }

        public static void SetGeneratedContourMinorLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedContourMinorLayer", value);
        }

        /// <summary>
        /// Plan-view minor contour layer, stored under GeneratedContourMinor2dLayer.
        /// </summary>
        public static string GetGeneratedContourMinor2dLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedContourMinor2dLayer"))
            {
                dict.Set("GeneratedContourMinor2dLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedContourMinor2dLayerName());
            }
            return dict.GetString("GeneratedContourMinor2dLayer");
        }

        public static void SetGeneratedContourMinor2dLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedContourMinor2dLayer", value);
        }
        /// <summary>
        /// Labels for plan-view minor contours have their own key,
        /// GeneratedContourMinor2dLabelLayer, so they can sit on a layer apart from the lines.
        /// </summary>
        public static string GetGeneratedContourMinor2dLabelLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedContourMinor2dLabelLayer"))
            {
                dict.Set("GeneratedContourMinor2dLabelLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedContourMinor2dLabelLayerName());
            }
            return dict.GetString("GeneratedContourMinor2dLabelLayer");
        }

        public static void SetGeneratedContourMinor2dLabelLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedContourMinor2dLabelLayer", value);
        }
        /// <summary>
        /// Major contour layer, stored under GeneratedContourMajorLayer.
        /// </summary>
        public static string GetGeneratedContourMajorLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedContourMajorLayer"))
            {
                dict.Set("GeneratedContourMajorLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedContourMajorLayerName());
            }
            return dict.GetString("GeneratedContourMajorLayer");
        }

        public static void SetGeneratedContourMajorLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedContourMajorLayer", value);
        }

        /// <summary>
        /// Plan-view major contour layer, stored under GeneratedContourMajor2dLayer.
        /// </summary>
        public static string GetGeneratedContourMajor2dLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedContourMajor2dLayer"))
            {
                dict.Set("GeneratedContourMajor2dLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedContourMajor2dLayerName());
            }
            return dict.GetString("GeneratedContourMajor2dLayer");
        }

        public static void SetGeneratedContourMajor2dLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedContourMajor2dLayer", value);
        }

        /// <summary>
        /// Labels for plan-view major contours, stored under GeneratedContourMajor2dLabelLayer.
        /// </summary>
        public static string GetGeneratedContourMajor2dLabelLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GeneratedContourMajor2dLabelLayer"))
            {
                dict.Set("GeneratedContourMajor2dLabelLayer",
                    CalviViaPlugIn.Instance.Settings.GetGeneratedContourMajor2dLabelLayerName());
            }
            return dict.GetString("GeneratedContourMajor2dLabelLayer");
        }

        public static void SetGeneratedContourMajor2dLabelLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GeneratedContourMajor2dLabelLayer", value);
        }

        /// <summary>
        /// Stored under SurveyTINLayer rather than a key with Existing in its name.
        /// </summary>
        public static string GetExistingTINLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SurveyTINLayer"))
            {
                dict.Set("SurveyTINLayer",
                    CalviViaPlugIn.Instance.Settings.GetExistingTINLayerName());
            }
            return dict.GetString("SurveyTINLayer");
        }

        /// <summary>
        /// Writes SurveyTINLayer, the key GetExistingTINLayerName reads.
        /// </summary>
        public static void SetExistingTINLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SurveyTINLayer", value);
        }

        /// <summary>
        /// Stored under SurveyTINOffLayer, separate from SurveyTINLayer.
        /// </summary>
        public static string GetExistingTINOffLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("SurveyTINOffLayer"))
            {
                dict.Set("SurveyTINOffLayer",
                    CalviViaPlugIn.Instance.Settings.GetExistingTINOffLayerName());
            }
            return dict.GetString("SurveyTINOffLayer");
        }

        public static void SetExistingTINOffLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("SurveyTINOffLayer", value);
        }

        /// <summary>
        /// Mass layer, stored under MassLayer.
        /// </summary>
        public static string GetMassLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("MassLayer"))
            {
                dict.Set("MassLayer",
                    CalviViaPlugIn.Instance.Settings.GetMassLayerName());
            }
            return dict.GetString("MassLayer");
        }

        public static void SetMassLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("MassLayer", value);
        }

        /// <summary>
        /// Grade annotation layer, stored under GradeAnnotationLayer.
        /// </summary>
        public static string GetGradeAnnotationLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("GradeAnnotationLayer"))
            {
                dict.Set("GradeAnnotationLayer",
                    CalviViaPlugIn.Instance.Settings.GetGradeAnnotationLayerName());
            }
            return dict.GetString("GradeAnnotationLayer");
        }

        public static void SetGradeAnnotationLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("GradeAnnotationLayer", value);
        }

        /// <summary>
        /// Seeded from Settings like the other layer names, but GetDocumentLayerLookup does not
        /// call it, so building that table does not seed PaintLayer.
        /// </summary>
        public static string GetPaintLayerName(this ArchivableDictionary dict)
        {
            if (!dict.ContainsKey("PaintLayer"))
            {
                dict.Set("PaintLayer",
                    CalviViaPlugIn.Instance.Settings.GetPaintLayerName());
            }
            return dict.GetString("PaintLayer");
        }

        public static void SetPaintLayerName(this ArchivableDictionary dict, string value)
        {
            dict.Set("PaintLayer", value);
        }

        /// <summary>
        /// Null when no export path is stored; setting null removes the key.
        /// </summary>
        public static string GetExport2dFilePath(this ArchivableDictionary dict)
        {
            // Unlike most of the accessors above, nothing is seeded from Settings; an absent key
            // stays absent after the read.
            return dict.TryGetString("Export2dFilePath", out string value) ? value : null;
        }

        public static void SetExport2dFilePath(this ArchivableDictionary dict, string value)
        {
            if (value == null)
                dict.Remove("Export2dFilePath");
            else
                dict.Set("Export2dFilePath", value);
        }

        /// <summary>
        /// The definition is stored as its Serialize() text; null when none is stored.
        /// </summary>
        public static TINMappingDefinition GetTINMappingDefinition(this ArchivableDictionary dict)
        {
            // Nothing is seeded here, and Deserialize is called only when a string is stored, so
            // an absent key never reaches it.
            return dict.TryGetString("TINMappingDefinition", out string value) ? TINMappingDefinition.Deserialize(value) : null;
        }

        public static void SetTINMappingDefinition(this ArchivableDictionary dict, TINMappingDefinition value)
        {
            // Stores the serialized text taken at the time of the call, so later changes to the
            // definition object are not seen until this is called again.
            dict.Set("TINMappingDefinition", value.Serialize());
        }

        /// <summary>
        /// GetBool with a false default and no seeding from Settings, so texture mapping stays off
        /// until SetApplyTINTextureMapping stores true.
        /// </summary>
        public static bool GetApplyTINTextureMapping(this ArchivableDictionary dict)
        {
            return dict.GetBool("ApplyTINTextureMapping", false);
        }

        /// <summary>
        /// Storing false keeps the key present, which reads the same as a missing key.
        /// </summary>
        public static void SetApplyTINTextureMapping(this ArchivableDictionary dict, bool value)
        {
            dict.Set("ApplyTINTextureMapping", value);
        }
    }
}
