using System;
using System.Drawing;

using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;

using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Common;
using TELSAZO.Grade.Language;
using TELSAZO.Logging;
using TELSAZO.Licensing;

namespace TELSAZO.Grade.Commands
{
    /// <summary>
    /// Draws batter slopes from a picked path curve down to a picked mesh at the stored grade,
    /// previewing them while the user picks which end of the curve to work from.
    /// </summary>
    public class CurveBatter : Command
    {
        // This is here to automatically satisfy the singleton pattern requirement for a command.
        private static CurveBatter _instance;
        private RhinoDoc _doc;

        // Variables to hold things in between command runs
        private static double _batter_grade = 6; // Default to 6%
        private static bool _delete_source_curve = false;
        private CurveObject path_object_original;
        private Curve path_centreline;
        /// <summary>
        /// Holds the mesh from the current run; the property below hides it once it has been
        /// disposed.
        /// </summary>
        private Mesh _surface_mesh; // Don't call this one - use the Mesh property "SurfaceMesh" instead

        private int line_width_primary;
        private int line_width_secondary;
        private Color line_colour_primary;
        private Color line_colour_secondary;
        private Color marker_colour;

        private double polyline_convert_min;
        private double polyline_convert_max;

        // Variables to store the user input "TOGGLE" options
        // Using static variables to store these between runs of the command.
        private bool DeleteSourceCurve
        {
            get => _delete_source_curve;
            set => _delete_source_curve = value;
        }

        /// <summary>
        /// Converts the stored percentage grade into an angle in radians with a run of 1, which is
        /// the form CalculateBatter takes.
        /// </summary>
        private double BatterAngle
        {
            get => GradeCalculator.CalculateGradeAngleRadian(_batter_grade, 1d);
        }

        private double BatterGrade
        {
            get => _batter_grade;
            set => _batter_grade = value;
        }

        /// <summary>
        /// Returns null rather than a disposed mesh, so the dynamic draw never works against a mesh
        /// that has already been released.
        /// </summary>
        private Mesh SurfaceMesh
        {
            get
            {
                if (_surface_mesh == null) { return null; }
                if (_surface_mesh.Disposed) { return null; }
                return _surface_mesh;
            }
            set => _surface_mesh = value;
        }

        public CurveBatter()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static CurveBatter Instance => _instance;

        /// <summary>The command name as it appears on the Rhino command line.</summary>
        public override string EnglishName => "DLGRCurveBatter";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Kept so the rest of the command can reach the document used by this run.
            _doc = doc;

            try
            {
                if (!LicenceManagement.EnsureUserHasAcceptedEULA(this.PlugIn)) { return Result.Failure; } // EULA License Check

                return CommandLogic(doc, mode);
            }
            catch (System.Exception Ex)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(Ex, doc);
                return Result.Failure;
            }
        }

        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            ArchivableDictionary settings_dictionary = CalviViaPlugIn.Instance.DocumentSettings;
            // Plugin settings here only drive the look of the preview; the geometry settings come
            // from the document dictionary above.
            PersistentSettings plugin_settings = CalviViaPlugIn.Instance.Settings; // don't include DefaultSettings, the document settings take precedence

            // Get the polyline conversion distance
            polyline_convert_min = settings_dictionary.GetPolylineConvertMinLength();
            polyline_convert_max = settings_dictionary.GetPolylineConvertMaxLength();

            // Get the UI Settings
            line_width_primary = plugin_settings.GetUILineWidthPrimary();
            line_width_secondary = plugin_settings.GetUILineWidthSecondary();
            line_colour_primary = plugin_settings.GetUILineColourPrimary();
            line_colour_secondary = plugin_settings.GetUILineColourSecondary();
            marker_colour = plugin_settings.GetUIMarkerColour();

            // Get the unit scale and target unit system
            var unit_system_grade = settings_dictionary.GetTargetUnits();
            // These two factors are inverses of each other; for example metres to millimetres
            // gives 1000 and millimetres to metres gives 0.001.
            var to_model_scaling_factor = RhinoMath.UnitScale(doc.ModelUnitSystem, unit_system_grade);
            var from_model_scaling_factor = RhinoMath.UnitScale(unit_system_grade, doc.ModelUnitSystem);

            OptionToggle deleteSourceCurveOption = new OptionToggle(DeleteSourceCurve, Strings.No, Strings.Yes);
            OptionToggle plan_grade_option = new OptionToggle(false, Strings.No, Strings.Yes); // We don't need this unless we only want a u-value tool != 1
            // The true flag and the 0.0 lower bound stop a negative grade being entered; a grade
            // of zero is still accepted.
            OptionDouble grade_setting_option = new OptionDouble(BatterGrade, true, /* Minimum Value */ 0.0);

            int deleteSourceOptionIndex, gradeSettingOptionIndex;

            GetObject select = new GetObject
            {
                GeometryFilter = ObjectType.Curve,
            };

            select.SetCommandPrompt(Strings.SelectCurve);
            select.EnablePreSelect(true, true);
            select.Get();

            if (select.CommandResult() != Result.Success)
            {
                return select.CommandResult();
            }

            // Three things to be calculated here...
            // 1. Base template geometry that will represent a 2d Profile of the batter geometry against the selected path center line - raised or lowered up or down until it does not intersect the End Surface.
            // 2. The final batter angle needs to be applied to the path center line - interogating in both upper and lower directions (with x offsets from the path line) against the mesh until it intersects the End Surface
            // 3. Intersections with the end surface are extended through the provided angle through to the NGL - and then bounded by the edges of this profile.

            // 1).
            path_object_original = (CurveObject)select.Object(0).Object();
            // Works on a copy so that changing the domain below leaves the document curve as it
            // is.
            path_centreline = select.Object(0).Curve().Duplicate() as Curve;

            // With the domain normalised to 0 to 1, the end test further down can compare t
            // against 0 and 1 directly, whatever the original parametrisation was.
            path_centreline.Domain = new Interval(0, 1);
            
            // 2).
            GetObject select_2 = new GetObject
            {
                GeometryFilter = ObjectType.Mesh,
            };

            select_2.SetCommandPrompt(Strings.SelectSurface);
            select_2.EnablePreSelect(true, true);
            select_2.Get();

            if (select_2.CommandResult() != Result.Success)
            {
                return select_2.CommandResult();
            }

            // This the surface mesh that we'll interogate to determine the locations of the Batter intersections..
            SurfaceMesh = select_2.Object(0).Mesh();

            var gpt = new GetPoint();
            // The pick is constrained to the path, so the point found later always lies on the
            // curve.
            gpt.Constrain(path_centreline, true);

            gpt.SetDefaultPoint(Point3d.Unset);
            gpt.SetCommandPrompt(Strings.PickCurveStartEnd);

            // The preview reads the path and mesh fields, so both must be set before this handler
            // can run.
            gpt.DynamicDraw += Batter_DynamicDraw;

            // Loop to capture the options
            for (; ; )
            {
                // Options are cleared and added again on every pass so that their indices match
                // the current prompt.
                gpt.ClearCommandOptions();
                deleteSourceOptionIndex = gpt.AddOptionToggle(Strings.DeleteInputOption.Replace(" ", string.Empty), ref deleteSourceCurveOption);
                gradeSettingOptionIndex = gpt.AddOptionDouble(Strings.BatterGradeOption.Replace(" ", string.Empty), ref grade_setting_option);
                GetResult grp = gpt.Get(); // Only point is acceptable here...

                if (grp == GetResult.Cancel) { return Result.Cancel; }

                if (grp == GetResult.Option)
                {
                    var option = gpt.Option();

                    if (option != null)
                    {
                        if (option.Index == deleteSourceOptionIndex) { DeleteSourceCurve = deleteSourceCurveOption.CurrentValue; }
                        if (option.Index == gradeSettingOptionIndex) { BatterGrade = grade_setting_option.CurrentValue; }
                    }
                    // Picking an option only updates the stored values; the loop prompts again
                    // until a point is picked or the user cancels.
                    continue;
                }

                break;
            }

            if (gpt.CommandResult() != Result.Success)
            {
                return gpt.CommandResult();
            }

            Point3d pt = gpt.Point();

            if (!path_centreline.ClosestPoint(pt, out var t))
            {
                return Result.Failure;
            }

            // True when the pick lies nearer the end than the start; for example t = 0.8 gives 0.8
            // > 0.2, so the plane is swapped.
            bool swap_plane = Math.Abs(0.0 - t) > Math.Abs(1.0 - t);
            
            // Uses the same call and inputs as the preview, so the polylines added match what was
            // shown while picking.
            if (path_centreline.CalculateBatter(SurfaceMesh, BatterAngle, swap_plane, polyline_convert_min, out var result_primary, out var result_secondary))
            {
                foreach (Polyline batter_primary in result_primary)
                {
                    doc.Objects.AddPolyline(batter_primary);
                }
                foreach (Polyline batter_secondary in result_secondary)
                {
                    doc.Objects.AddPolyline(batter_secondary);
                }
            }

            if (DeleteSourceCurve)
            {
                // The source curve is deleted only after the batter geometry has been added.
                doc.Objects.Delete(path_object_original);
            }

            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Runs on every cursor move: arrows show the chosen direction, and the batter is
        /// recalculated for the current position.
        /// </summary>
        private void Batter_DynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            double t;

            // Guards against a draw request arriving before a path has been chosen.
            if (path_centreline == null)
            {
                return;
            }

            path_centreline.ClosestPoint(e.CurrentPoint, out t);

            bool swap_plane = Math.Abs(0.0 - t) > Math.Abs(1.0 - t);

            // The arrows point backwards along the tangents when the end nearer the cursor is the
            // curve's end.
            if (swap_plane)
            {
                e.Display.DrawDirectionArrow(path_centreline.PointAtEnd, -path_centreline.TangentAtEnd, marker_colour);
                e.Display.DrawDirectionArrow(path_centreline.PointAtStart, -path_centreline.TangentAtStart, marker_colour);
            }
            else
            {
                e.Display.DrawDirectionArrow(path_centreline.PointAtEnd, path_centreline.TangentAtEnd, marker_colour);
                e.Display.DrawDirectionArrow(path_centreline.PointAtStart, path_centreline.TangentAtStart, marker_colour);
            }

            if (path_centreline.CalculateBatter(SurfaceMesh, BatterAngle, swap_plane, polyline_convert_min, out var result_primary, out var result_secondary))
            {
                foreach (var batter_primary in result_primary)
                {
                    e.Display.DrawPolyline(batter_primary, line_colour_primary, line_width_primary);
                }
                foreach (var batter_secondary in result_secondary)
                {
                    e.Display.DrawPolyline(batter_secondary, line_colour_secondary, line_width_secondary);
                }
            }
        }
    }
}
