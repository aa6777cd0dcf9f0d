/*
 * Runs an interactive command that turns a picked curve into a graded line at a chosen start
 * elevation and an end elevation or grade. If a width is set, it instead adds two edge polylines,
 * plus batter polylines when the edge extension accepts them. CommandLogic loads settings and then
 * runs a fixed series of prompts: curve, direction, start elevation, then end elevation or grade
 * with options. Each prompt's DynamicDraw handler previews the result from instance fields that
 * CommandLogic fills in before the matching prompt. The handlers both read and rewrite some of
 * those fields, so CommandLogic resets them after each prompt. Width, batter grade, delete flag
 * and input mode are static, so they carry over between runs in the same session.
 */
using TELSAZO.Grade.Common;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Drawing;

namespace TELSAZO.Grade.Commands
{
    /// <summary>
    /// One instance serves every run; the per-run geometry fields below are reassigned at each step
    /// rather than created fresh.
    /// </summary>
    public class DrawGradeCurve : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor and exposed through Instance.
        /// </summary>
        static DrawGradeCurve _instance;
        /// <summary>
        /// Kept so the end-elevation preview handler can read the model tolerances, which its event
        /// arguments do not carry.
        /// </summary>
        RhinoDoc _doc;
        static double _width = 0;
        static double _batter_grade = 6;
        static bool _delete_source_curve = false;
        /// <summary>
        /// Wraps a static field, so the choice persists across runs while the instance property is
        /// what the option loop writes.
        /// </summary>
        bool DeleteSourceCurve { set { _delete_source_curve = value; } get { return _delete_source_curve; } }

        static CalviViaInputMode _GradeInputMode = CalviViaInputMode.Grade;
        /// <summary>
        /// Derived on each read from the current batter grade, so a grade changed through the
        /// option is used straight away by the preview and the final build.
        /// </summary>
        double BatterAngle { get { return GradeCalculator.CalculateGradeAngleRadian(_batter_grade, 1); } }
        double BatterGrade { set { _batter_grade = value; } get { return _batter_grade; } }

        double Width { set { _width = value; } get { return _width; } }
        /// <summary>
        /// Each edge line sits this far from the centreline on its own side; for example, a width
        /// of 4 places the edges 2 units either side.
        /// </summary>
        double HalfWidth { get { return _width * 0.5; } }

        /// <summary>
        /// Working geometry shared between CommandLogic and the DynamicDraw handlers; each field is
        /// filled in before the prompt whose preview reads it.
        /// </summary>
        CurveObject path_object_original = null;
        Curve path_centreline = null;
        Curve path_centreline_flat = null;
        Curve path_centreline_graded = null;
        /// <summary>
        /// Nullable so the preview handlers can tell whether a start elevation has been chosen;
        /// CommandLogic reads it with .Value once it has been set.
        /// </summary>
        double? path_start_elevation = null;
        string path_start_elevation_string = null;
        double? path_end_elevation = null;

        Mesh _surface_mesh = null;
        Mesh SurfaceMesh
        {
            // A mesh that has been disposed since it was picked reads as null, so the batter
            // option and batter calculation treat it as absent.
            get => _surface_mesh == null ? null : _surface_mesh.Disposed ? null : _surface_mesh;
            set => _surface_mesh = value;
        }

        public DrawGradeCurve() => _instance = this;
        public static DrawGradeCurve Instance { get { return _instance; } }
        public override string EnglishName => "DLGRGradeCurve";
        
        protected override string CommandContextHelpUrl => Strings.CommandContextHelpUrl_DrawCurve;
        CalviViaInputMode GradeInputMode
        {
            set { _GradeInputMode = value; }
            get { return _GradeInputMode; }
        }

        #region input UI parameters from settings
        double text_offset_x_multiplier = 0;
        double text_offset_y_multiplier = 0;
        /// <summary>
        /// Rebuilt by the start-elevation preview from the font size, the settings multipliers and
        /// the display DPI.
        /// </summary>
        Vector2d v2d_text_offset = new Vector2d();
        int font_size = 1;
        int line_width_primary = 0;
        int line_width_secondary = 0;
        Color line_colour_primary = default(Color);
        Color line_colour_secondary = default(Color);
        Color marker_colour = default(Color);
        Color feedback_text_colour = default(Color);
        Color feedback_mask_colour = default(Color);
        /// <summary>
        /// Loaded from document settings on each run: the minimum is used as the division and
        /// batter step, and the maximum is passed to the preview's Grade call.
        /// </summary>
        double polyline_convert_min = 0;
        double polyline_convert_max = 0;
        float mask_offset = 0f;
        float mask_corner_radius = 0f;
        #endregion

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {            
            _doc = doc;
            try
            {
                // The EULA check runs before any prompt; declining it ends the command with
                // Failure.
                if (!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
                    return Result.Failure;
                else
                    return CommandLogic(doc, mode);
            }
            catch (Exception ex)
            {
                // Any exception from the command logic is reported through the logger and turned
                // into a Failure result instead of reaching the host.
                Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
                return Result.Failure;
            }
        }

        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            #region load settings

            //Load settings
            ArchivableDictionary _doc_settings = CalviViaPlugIn.Instance.DocumentSettings;
            // Settings are read again on each run, so edits to them take effect the next time the
            // command starts.
            PersistentSettings _app_settings = CalviViaPlugIn.Instance.Settings;

            //document related settings
            polyline_convert_min = _doc_settings.GetPolylineConvertMinLength();
            polyline_convert_max = _doc_settings.GetPolylineConvertMaxLength();

            //application related settings
            line_width_primary = _app_settings.GetUILineWidthPrimary();
            line_width_secondary = _app_settings.GetUILineWidthSecondary();
            line_colour_primary = _app_settings.GetUILineColourPrimary();
            line_colour_secondary = _app_settings.GetUILineColourSecondary();
            marker_colour = _app_settings.GetUIMarkerColour();
            feedback_text_colour = _app_settings.GetUIFeedbackTextColour();
            feedback_mask_colour = _app_settings.GetUIFeedbackMaskColour();
            text_offset_x_multiplier = _app_settings.GetUITextXOffsetMultiplier();
            text_offset_y_multiplier = _app_settings.GetUITextYOffsetMultiplier();
            mask_offset = _app_settings.GetUIMaskOffset();
            mask_corner_radius = _app_settings.GetUIMaskCornerRadius();
            #endregion

            #region calculate unit scales
            UnitSystem target_units = _doc_settings.GetTargetUnits();
            double _scale_doc2wrk = RhinoMath.UnitScale(doc.ModelUnitSystem, target_units);
            double _scale_wrk2doc = RhinoMath.UnitScale(target_units, doc.ModelUnitSystem);
            #endregion

            #region input 3D centreline
            GetObject go = new GetObject();
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go.SetCommandPrompt(Strings.GTDrawGradeCurve_01);
            go.EnablePreSelect(true, true);
            go.Get();
            if (go.CommandResult() != Result.Success) return go.CommandResult();
            // Guards the cast on the next line, which would throw for any other object type.
            if (go.Object(0).Object().ObjectType != ObjectType.Curve) return Result.Failure;
            path_object_original = (Rhino.DocObjects.CurveObject)go.Object(0).Object();
            // A duplicate is used so that resetting the domain and any reversal leave the document
            // object untouched.
            path_centreline = go.Object(0).Curve().DuplicateCurve();
            // A 0–1 domain lets the direction test compare the picked parameter directly against 0
            // and 1.
            path_centreline.Domain = new Interval(0, 1);
            #endregion

            //input 3D centreline direction (by selecting a point on the curve to measure from)
            GetPoint gp = new GetPoint();
            // Constraining to the curve lets PointOnCurve return a curve parameter for the picked
            // point.
            gp.Constrain(path_centreline, true);
            gp.SetCommandPrompt(Strings.PickCurveStartEnd);
            // Accepting the default picks the start, which keeps the curve's current direction.
            gp.SetDefaultPoint(path_centreline.PointAtStart);
            gp.DynamicDraw += SelectCurveStart_DynamicDraw;
            gp.Get();
            if (gp.CommandResult() != Result.Success) return gp.CommandResult();
            double curve_t = -1;
            _ = gp.PointOnCurve(out curve_t);

            // The end nearest the pick becomes the start; for example, t = 0.8 gives 0.8 > 0.2, so
            // the curve is reversed.
            if (Math.Abs(0 - curve_t) > Math.Abs(1 - curve_t))
                path_centreline.Reverse();

            //flatten centreline
            path_centreline_flat = Curve.ProjectToPlane(path_centreline, Plane.WorldXY);
            // Projection can fail and return null, which ends the command.
            if (path_centreline_flat == null) return Result.Failure;
            double curve_length = path_centreline_flat.GetLength();

            //input 3D start elevation
            GetPoint gp_ele1 = new GetPoint();
            gp_ele1.SetCommandPrompt(Strings.PickStartElevation);
            // A typed number is taken as the elevation itself; otherwise the Z of the picked point
            // is used.
            gp_ele1.AcceptNumber(true, true);
            gp_ele1.DynamicDraw += SelectStartElevation_DynamicDraw;
            gp_ele1.Get();
            if (gp_ele1.CommandResult() != Result.Success) return gp_ele1.CommandResult();
            if (gp_ele1.Result() == GetResult.Number)
                path_start_elevation = gp_ele1.Number();
            else
                path_start_elevation = gp_ele1.Point().Z;
            // Cached for the start dot in the end-elevation preview; "0.##" keeps at most two
            // decimals, so 12 shows as "12" and 12.5 as "12.5".
            path_start_elevation_string = path_start_elevation.Value.ToString("0.##");
            // The preview handler moved this curve to the cursor height on each redraw, so it is
            // reset here so its start sits at the chosen elevation.
            path_centreline_flat.Translate(0, 0, path_start_elevation.Value - path_centreline_flat.PointAtStart.Z);


            //input 3D end elevation or grade
            GetPoint gp_ele2 = new GetPoint();
            gp_ele2.AcceptNumber(true, true);
            string gp_ele2_text = GradeInputMode == CalviViaInputMode.Elevation ? Strings.InputElevation : Strings.InputGrade;
            gp_ele2.SetCommandPrompt(gp_ele2_text);
            gp_ele2.DynamicDraw += SelectEndElevation_DynamicDraw;

            //options
            OptionDouble opt_width = new OptionDouble(Width, true, 0);
            OptionToggle opt_delete = new OptionToggle(_delete_source_curve, Strings.No, Strings.Yes);
            OptionDouble opt_batter_grade = new OptionDouble(BatterGrade, true, 0);
            // Each option pick loops back into Get; any result other than Cancel or Option ends
            // the loop and is checked below.
            while (true)
            {
                // The options are rebuilt on each pass because the surface and batter options only
                // appear when a width is set, and the batter option also needs a surface.
                gp_ele2.ClearCommandOptions();

                int opt_delete_index = gp_ele2.AddOptionToggle(Strings.DeleteInputOption, ref opt_delete);
                int opt_width_index = gp_ele2.AddOptionDouble(Strings.Width, ref opt_width);
                int opt_grade_mode_index = gp_ele2.AddOptionEnumList(Strings.GradeMode, GradeInputMode);

                int opt_set_surface_index;
                int opt_set_batter_index;
                if (Width > 0)
                {
                    opt_set_surface_index = gp_ele2.AddOption(Strings.SetExistingSurface);
                    opt_set_batter_index = SurfaceMesh != null ? gp_ele2.AddOptionDouble(Strings.BatterGradeOption, ref opt_batter_grade) : -1;
                }
                else
                    opt_set_batter_index = opt_set_surface_index = -1;
                
                GetResult res3 = gp_ele2.Get();
                if (res3 == GetResult.Cancel)
                    return Result.Cancel;
                if (res3 == GetResult.Option)
                {
                    CommandLineOption option = gp_ele2.Option();
                    if (option != null)
                    {
                        // A new width takes effect on the next pass, where it may make the surface
                        // option appear.
                        if (option.Index == opt_width_index) Width = opt_width.CurrentValue;
                        if (option.Index == opt_grade_mode_index)
                        {
                            GradeInputMode = gp_ele2.GetSelectedEnumValue<CalviViaInputMode>();
                            string txt = GradeInputMode == CalviViaInputMode.Elevation ? Strings.InputElevation : Strings.InputGrade;
                            // The prompt is changed to match the new mode, so the next Get asks
                            // for an elevation or a grade as selected.
                            gp_ele2.SetCommandPrompt(txt);
                        }
                        
                        if (option.Index == opt_set_surface_index)
                        {
                            GetObject go_surface = new GetObject();
                            go_surface.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh;
                            go_surface.SetCommandPrompt(Strings.PickExistingSurface);
                            go_surface.Get();
                            // A cancelled or failed pick clears the surface, which also removes
                            // the batter option on the next pass.
                            if (go_surface.CommandResult() == Result.Success)
                                SurfaceMesh = go_surface.Object(0).Mesh();
                            else
                                SurfaceMesh = null;
                        }

                        if (option.Index == opt_delete_index) DeleteSourceCurve = opt_delete.CurrentValue;
                        if (option.Index == opt_set_batter_index) BatterGrade = opt_batter_grade.CurrentValue;
                    }
                }
                else
                {
                    break;
                }
            }
            if (gp_ele2.CommandResult() != Result.Success) return gp_ele2.CommandResult();
            // Only a typed number depends on the mode; a picked point always gives the end
            // elevation from its Z.
            if (gp_ele2.Result() == GetResult.Number)
            {
                switch (GradeInputMode)
                {
                    case CalviViaInputMode.Elevation:
                        path_end_elevation = gp_ele2.Number();
                        break;
                    case CalviViaInputMode.Grade:
                        // In Grade mode the typed grade and the flat run length are passed to
                        // GradeCalculator.CalculateElevation, and that result is added to the
                        // start elevation.
                        path_end_elevation = path_start_elevation + GradeCalculator.CalculateElevation(curve_length, gp_ele2.Number());
                        break;
                }
            }
            else
            {
                path_end_elevation = gp_ele2.Point().Z;
            }

            //calculate grade
            GradeCalculationResult grade = GradeCalculator.CalculateGrade((double)path_start_elevation, (double)path_end_elevation, curve_length);

            // This replaces the curve that the end-elevation preview last left in the shared
            // field.
            path_centreline_graded = path_centreline_flat.Grade(grade.Grade, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians, 250, 1000);
            
            //start editing
            if (Width > 0)
            {
                Rhino.Geometry.Curve crv = path_centreline_graded.ToNurbsCurve();
                // Divides the graded centreline at the shortest segment length, with the end added
                // when the length is no multiple of it or the curve is shorter; the edge
                // lines are then built one vertex per division point.
                double[] division = crv.WithEndParameter(crv.DivideByLength(polyline_convert_min, true), doc.ModelAbsoluteTolerance);
                Polyline polyline_1 = new Polyline();
                Polyline polyline_2 = new Polyline();
                if (division != null)
                {
                    polyline_1.Clear();
                    polyline_2.Clear();
                    foreach (double div in division)
                    {
                        // Each division point is moved HalfWidth along the frame's Y axis to one
                        // side and the same distance the other way, one vertex per side per point.
                        crv.PlanarFrameAt(div, out Plane frame);
                        Point3d tp1 = frame.Origin;

                        Point3d p1 = new Point3d(tp1);
                        p1.Transform(Transform.Translation(frame.YAxis * HalfWidth));
                        polyline_1.Add(p1);

                        Point3d p2 = new Point3d(tp1);
                        p2.Transform(Transform.Translation(frame.YAxis * -HalfWidth));
                        polyline_2.Add(p2);
                    }
                }
                PolylineCurve crv_1 = new PolylineCurve(polyline_1);
                PolylineCurve crv_2 = new PolylineCurve(polyline_2);

                // The two sides call CalculateBatter with opposite boolean arguments; their output
                // is added only when the call returns true.
                if(crv_1.CalculateBatter(SurfaceMesh, BatterAngle, false, polyline_convert_min, out Polyline[] batter_1, out Polyline[] intersect_1))
                {
                    foreach (Polyline pl in batter_1)
                        doc.Objects.AddPolyline(pl);

                    foreach (Polyline pl in intersect_1)
                        doc.Objects.AddPolyline(pl);
                }
                if(crv_2.CalculateBatter(SurfaceMesh, BatterAngle, true, polyline_convert_min, out Polyline[] batter_2, out Polyline[] intersect_2))
                {
                    foreach (Polyline pl in batter_2)
                        doc.Objects.AddPolyline(pl);

                    foreach (Polyline pl in intersect_2)
                        doc.Objects.AddPolyline(pl);
                }
                // The edge polylines are added whether or not either batter call succeeded.
                doc.Objects.AddPolyline(polyline_1);
                doc.Objects.AddPolyline(polyline_2);
            }
            else
                doc.Objects.Add(path_centreline_graded);

            // The source curve is deleted only after the new geometry has been added, and only
            // when that option is on.
            if (DeleteSourceCurve)
                doc.Objects.Delete(path_object_original);

            doc.Views.Redraw();
            return Result.Success;
        }

        private void SelectCurveStart_DynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            // Guards against a redraw before a curve has been picked.
            if (path_centreline == null) return;
            path_centreline.ClosestPoint(e.CurrentPoint, out double curve_t);

            // Repeats the test CommandLogic uses, so the arrows preview the direction the curve
            // will take if the cursor point is accepted.
            if (Math.Abs(0 - curve_t) > Math.Abs(1 - curve_t))
            {
                e.Display.DrawDirectionArrow(path_centreline.PointAtEnd, -path_centreline.TangentAtEnd, marker_colour);
                e.Display.DrawDirectionArrow(path_centreline.PointAtStart, -path_centreline.TangentAtStart, marker_colour);
            }
            else
            {
                e.Display.DrawDirectionArrow(path_centreline.PointAtEnd, path_centreline.TangentAtEnd, marker_colour);
                e.Display.DrawDirectionArrow(path_centreline.PointAtStart, path_centreline.TangentAtStart, marker_colour);
            }
        }

        private void SelectStartElevation_DynamicDraw(object sender, GetPointDrawEventArgs e)
        {
            if (path_centreline_flat == null) return;
            int w1 = (int)(line_width_primary * e.Display.DpiScale);
            // For example, with font size 1, a multiplier of 2 on each axis and a DPI scale of
            // 1.5, the offset is (3, -3).
            v2d_text_offset = new Vector2d((font_size * text_offset_x_multiplier * e.Display.DpiScale), -(font_size * text_offset_y_multiplier * e.Display.DpiScale));

            // Moves the shared flat curve itself to the cursor height on each redraw; CommandLogic
            // resets it once the start elevation is chosen.
            path_centreline_flat.Translate(0, 0, e.CurrentPoint.Z - path_centreline_flat.PointAtStart.Z);

            e.Display.DrawCurve(path_centreline_flat, line_colour_primary, w1);
            // The arrows take their directions from the 3D centreline tangents but are placed at
            // the ends of the flattened curve.
            e.Display.DrawDirectionArrow(path_centreline_flat.PointAtEnd, path_centreline.TangentAtEnd, marker_colour);
            e.Display.DrawDirectionArrow(path_centreline_flat.PointAtStart, path_centreline.TangentAtStart, marker_colour);

            e.Display.DrawDot(path_centreline_flat.PointAtStart, e.CurrentPoint.Z.ToString("0.##"));
        }

        private void SelectEndElevation_DynamicDraw(object sender, GetPointDrawEventArgs e)
        {      
            float f = e.Display.DpiScale;
            int w1 = (int)(line_width_primary * f);
            int w2 = (int)(line_width_secondary * f);

            // Length is measured on a copy with short segments combined, while the grading itself
            // is applied to the flat curve.
            path_centreline_graded = path_centreline_flat.DuplicateCurve();
            path_centreline_graded.CombineShortSegments(polyline_convert_min);
            double length = path_centreline_graded.GetLength();
            // The preview grade always uses the cursor height, even in Grade mode, where a typed
            // value is only applied after the prompt ends.
            GradeCalculationResult grade = GradeCalculator.CalculateGrade(path_start_elevation.Value, e.CurrentPoint.Z, length);
            // Written to the shared field that CommandLogic later overwrites with its own graded
            // result.
            path_centreline_graded = path_centreline_flat.Grade(grade.Grade, _doc.ModelAbsoluteTolerance, _doc.ModelAngleToleranceRadians, polyline_convert_max, polyline_convert_max);

            e.Display.DrawCurve(path_centreline_flat, line_colour_secondary, w2);

            if (Width > 0)
            {
                Rhino.Geometry.Curve crv = path_centreline_graded.ToNurbsCurve();
                // Builds the edge lines the same way as the final build in CommandLogic, but draws
                // them instead of adding them to the document.
                double[] division = crv.WithEndParameter(crv.DivideByLength(polyline_convert_min, true), _doc.ModelAbsoluteTolerance);
                Polyline polyline_1 = new Polyline();
                Polyline polyline_2 = new Polyline();
                if (division != null)
                {
                    polyline_1.Clear();
                    polyline_2.Clear();
                    foreach (double div in division)
                    {
                        crv.PlanarFrameAt(div, out Plane frame);
                        Point3d tp1 = frame.Origin;

                        Point3d p1 = new Point3d(tp1);
                        p1.Transform(Transform.Translation(frame.YAxis * HalfWidth));
                        polyline_1.Add(p1);

                        Point3d p2 = new Point3d(tp1);
                        p2.Transform(Transform.Translation(frame.YAxis * -HalfWidth));
                        polyline_2.Add(p2);
                    }
                }

                PolylineCurve crv_1 = new PolylineCurve(polyline_1);
                PolylineCurve crv_2 = new PolylineCurve(polyline_2);

                if (crv_1.CalculateBatter(SurfaceMesh, BatterAngle, false, polyline_convert_min, out Polyline[] batter_1, out Polyline[] intersect_1))
                {
                    foreach (Polyline pl in batter_1)
                        e.Display.DrawPolyline(pl, line_colour_primary, line_width_primary);

                    foreach (Polyline pl in intersect_1)
                        e.Display.DrawPolyline(pl, line_colour_secondary, line_width_primary);
                }
                if (crv_2.CalculateBatter(SurfaceMesh, BatterAngle, true, polyline_convert_min, out Polyline[] batter_2, out Polyline[] intersect_2))
                {
                    foreach (Polyline pl in batter_2)
                        e.Display.DrawPolyline(pl, line_colour_primary, line_width_primary);

                    foreach (Polyline pl in intersect_2)
                        e.Display.DrawPolyline(pl, line_colour_secondary, line_width_primary);
                }

                e.Display.DrawPolyline(polyline_1, line_colour_primary, w2);
                e.Display.DrawPolyline(polyline_2, line_colour_primary, w2);
            }
            else    
                e.Display.DrawCurve(path_centreline_graded, line_colour_primary, w1);

            e.Display.DrawDot(path_centreline_graded.PointAtStart, path_start_elevation_string);
            // The grade label is placed at curve parameter 0.5 and shows the grade's formatted
            // text.
            e.Display.DrawDot(path_centreline_graded.PointAt(0.5), grade.GradeString);
            // The end label shows the cursor height to at most two decimals.
            e.Display.DrawDot(path_centreline_graded.PointAtEnd, e.CurrentPoint.Z.ToString("0.##"));
        }
    }
}
