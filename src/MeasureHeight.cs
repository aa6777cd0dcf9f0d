/*
 * Lets the user pick a datum, either a point or a set of surfaces, polysurfaces or meshes, then
 * shows a live vertical height readout while a second point is picked. CommandLogic loads style
 * settings and the datum into instance fields, then attaches MeasureDistanceDraw to the second
 * GetPoint, which reads those fields on every redraw. MeasureDistanceDraw turns each cursor
 * position into a HeightMeasurement through MeasureHeightPointToPoint. It then draws lines, labels
 * and markers, and in the active viewport passes the height to DrawOverlay as advice. Nothing is
 * added to the document; the command only returns a result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TELSAZO.Grade.Extensions;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Font = System.Drawing.Font;

namespace TELSAZO.Grade
{
    /// <summary>
    /// A Rhino command whose per-run state lives in fields, so CommandLogic must set the fields
    /// before the dynamic draw handler reads them.
    /// </summary>
    public class MeasureHeight : Command
    {
        /// <summary>
        /// Holds the most recently constructed instance, exposed through Instance.
        /// </summary>
        static MeasureHeight _instance;

        Font FONT_SMALL;

        int FONT_SIZE_SMALL;

        // Feedback style
        double TEXT_OFFSET_X_MULTIPLIER;
        double TEXT_OFFSET_Y_MULTIPLIER;

        /// <summary>
        /// Passed to DrawPoint as is; unlike the line widths it is not multiplied by the DPI scale.
        /// </summary>
        private float POINT_MARKER_RADIUS = 3f;

        Color FEEDBACK_MEASURE_LINE_COLOUR;

        Color FEEDBACK_REFERENCE_LINE_COLOUR;
        Color FEEDBACK_TEXT_COLOUR;
        Color FEEDBACK_MASK_COLOUR;

        /// <summary>
        /// Screen-space offset for labels, rebuilt on every redraw from the font height.
        /// </summary>
        Vector2d v2d_text_offset;
        double LINE_WIDTH_PRIMARY;
        double LINE_WIDTH_SECONDARY;

        float MASK_OFFSET;
        float MASK_CORNER_RADIUS;

        // Measurement parameters
        Point3d datum_point;

        /// <summary>
        /// Set in CommandLogic to P2P, and switched to Surface only when the surface option
        /// collects at least one object.
        /// </summary>
        MeasureMode measure_mode;
        double ModelAbsoluteTolerance;

        UnitSystem UnitSystemDisplay;
        UnitSystem UnitSystemDocument;
        /// <summary>
        /// Multiplier from document units to UnitSystemDisplay; for a document in millimetres it is
        /// 0.001, so a Z of 2500 displays as 2.5.
        /// </summary>
        double DisplayUnitScale = 1.0;
        /// <summary>
        /// Datum geometry gathered by the surface option; replaced with empty lists at the start of
        /// each run.
        /// </summary>
        List<Brep> selected_brep;
        List<Mesh> selected_mesh;
        List<Surface> selected_surface;

        public MeasureHeight()
        {
            _instance = this;
        }

        public static MeasureHeight Instance { get => _instance; }

        public override string EnglishName => "DLGRMeasureHeight";

        protected override string CommandContextHelpUrl => Language.Strings.CommandContextHelpUrl_MeasureHeight;

        /// <summary>
        /// Refuses to run until the EULA check passes. Any exception from CommandLogic is logged
        /// with user feedback and becomes a Failure result instead of escaping the command.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Licensing.LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
                return Result.Failure;

            try
            {
                return CommandLogic(doc, mode);
            }
            catch (Exception ex)
            {
                Logging.Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);

                return Result.Failure;
            }
        }

        /// <summary>
        /// Runs the two picks in order: datum first, then the measured point with dynamic feedback.
        /// Returns Cancel, or the getter's result when a pick does not succeed.
        /// </summary>
        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            var DocSettings = CalviViaPlugIn.Instance.DocumentSettings;
            var PluginSettings = CalviViaPlugIn.Instance.Settings;

            var ScaleFactor = doc.Views.ActiveView.DisplayPipeline.DpiScale;

            UnitSystemDocument = doc.ModelUnitSystem;
            UnitSystemDisplay = UnitSystem.Meters; // Fix to meters. No one really uses Feet and Inches to draw anything in Rhino.
            // Computed from the document units on each run, so a change of model units between
            // runs is picked up.
            DisplayUnitScale = RhinoMath.UnitScale(UnitSystemDocument, UnitSystemDisplay);

            // Load settings
            FEEDBACK_MEASURE_LINE_COLOUR = PluginSettings.GetUILineColourPrimary();
            FEEDBACK_REFERENCE_LINE_COLOUR = PluginSettings.GetUILineColourSecondary();

            // FONT_SIZE_SMALL is the font's height. MeasureDistanceDraw scales it by the offset
            // multipliers to place labels, and DrawOverlay uses it as the text height for advice
            // rows.
            FONT_SMALL = PluginSettings.GetUIFontSmall();
            FONT_SIZE_SMALL = FONT_SMALL.Height;

            TEXT_OFFSET_X_MULTIPLIER = PluginSettings.GetUITextXOffsetMultiplier();
            TEXT_OFFSET_Y_MULTIPLIER = PluginSettings.GetUITextYOffsetMultiplier();

            MASK_OFFSET = PluginSettings.GetUIMaskOffset();
            MASK_CORNER_RADIUS = PluginSettings.GetUIMaskCornerRadius();

            FEEDBACK_TEXT_COLOUR = PluginSettings.GetUIFeedbackTextColour();
            FEEDBACK_MASK_COLOUR = PluginSettings.GetUIFeedbackMaskColour();

            LINE_WIDTH_PRIMARY = PluginSettings.GetUILineWidthPrimary();
            LINE_WIDTH_SECONDARY = PluginSettings.GetUILineWidthSecondary();

            // Initialise variables
            selected_brep = new List<Brep>();
            // New lists each run, so datum objects from a previous run are not reused.
            selected_mesh = new List<Mesh>();
            selected_surface = new List<Surface>();
            ModelAbsoluteTolerance = doc.ModelAbsoluteTolerance;

            var rhino_view = doc.Views.ActiveView;
            if (rhino_view == null)
                return Result.Failure;

            var construction_plane = rhino_view.ActiveViewport.GetConstructionPlane();

            // Fallback datum: the active construction plane origin. It is kept in Surface mode and
            // used there when the projection finds no hit.
            this.datum_point = construction_plane.Plane.Origin;
            this.measure_mode = MeasureMode.P2P;

            var get_point = new GetPoint();
            get_point.SetCommandPrompt(Language.Strings.SelectDatumPoint);

            // Loops only to re-prompt when an unrecognised option comes back; every other path
            // returns or breaks.
            while (true)
            {
                // Options are cleared and re-added on each pass so the index compared below
                // matches the current option list.
                get_point.ClearCommandOptions();
                var select_surface = get_point.AddOption("ChooseDatumSurface");

                var dr = get_point.Get();

                if (dr == GetResult.Cancel)
                    return Result.Cancel;

                if (dr == GetResult.Option)
                {
                    if (get_point.Option() == null || get_point.Option().Index != select_surface)
                        continue;

                    var rc = RhinoGet.GetMultipleObjects(Language.Strings.SelectDatumSurface, false, ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Mesh, out ObjRef[] objrefs);
                    if (rc != Rhino.Commands.Result.Success)
                        return rc;

                    // An empty selection ends the command with the pick result rather than going
                    // back to the datum prompt.
                    if (objrefs == null || objrefs.Length < 1)
                        return rc;

                    // Each picked object is tested as a Brep, a Mesh and a Surface in turn, so one
                    // object can be added to more than one list.
                    foreach (var obj in objrefs)
                    {
                        var brep = obj.Brep();
                        if (brep != null)
                            selected_brep.Add(brep);

                        var mesh = obj.Mesh();
                        if (mesh != null)
                            selected_mesh.Add(mesh);

                        var surface = obj.Surface();
                        if (surface != null)
                            selected_surface.Add(surface);
                    }

                    if (selected_brep.Count + selected_mesh.Count + selected_surface.Count > 0)
                        this.measure_mode = MeasureMode.Surface;
                }

                if (get_point.CommandResult() != Result.Success)
                    return get_point.CommandResult();

                // In Surface mode the picked point is not stored; the draw handler derives the
                // datum by projecting the cursor instead.
                if (measure_mode == MeasureMode.P2P)
                {
                    this.datum_point = get_point.Point();
                }

                break;
            }

            var measure_point = new GetPoint();

            measure_point.SetCommandPrompt(Language.Strings.SelectPointToMeasureTo);
            // The handler runs on every cursor move until this Get returns; the picked point is
            // only used to decide the command result.
            measure_point.DynamicDraw += new EventHandler<GetPointDrawEventArgs>(MeasureDistanceDraw);
            measure_point.Get();

            if (measure_point.CommandResult() != Result.Success)
                return measure_point.CommandResult();

            return Result.Success;
        }

        /// <summary>
        /// Redraws the measurement for the current cursor position. It resolves the datum,
        /// projecting onto the selected geometry in Surface mode, and measures. It then draws lines
        /// and picks full labels or a summary by screen distance. Last it draws markers, and in the
        /// active viewport the advice overlay.
        /// </summary>
        private void MeasureDistanceDraw(object sender, GetPointDrawEventArgs e)
        {
            // Scale substitute values
            var ScaleFactor = e.Display.DpiScale;

            // Int
            var width_primary = (int)(LINE_WIDTH_PRIMARY * ScaleFactor);
            // Widths are truncated to whole pixels after DPI scaling, e.g. 3 at a scale of 1.5
            // gives 4.
            var width_secondary = (int)(LINE_WIDTH_SECONDARY * ScaleFactor);

            // Float
            var point_radius = POINT_MARKER_RADIUS;

            // Y is negated so the text moves up the screen; with a 12 pixel font and multipliers
            // 0.8 and 0.5 the offset is (9.6, -6).
            v2d_text_offset = new Vector2d(FONT_SIZE_SMALL * TEXT_OFFSET_X_MULTIPLIER, -(FONT_SIZE_SMALL * TEXT_OFFSET_Y_MULTIPLIER));

            // Prepare data for drawing
            var transform_topview = e.Viewport.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);

            Point3d pt_from = this.datum_point;
            Point3d pt_to = e.CurrentPoint;
            HeightMeasurement pt;

            // Get datum_point
            switch (measure_mode)
            {
                // Every mode ends in MeasureHeightPointToPoint; Surface mode only replaces pt_from
                // first.
                case MeasureMode.Surface:
                    var new_points = new List<Point3d>() { pt_to };
                    var surface_points = new List<Point3d>();

                    if (selected_brep.Count > 0)
                    {
                        var pts = Intersection.ProjectPointsToBreps(selected_brep, new_points, Vector3d.ZAxis, ModelAbsoluteTolerance);
                        surface_points.AddRange(pts);
                    }

                    if (selected_mesh.Count > 0)
                    {
                        var pts = Intersection.ProjectPointsToMeshes(selected_mesh, new_points, Vector3d.ZAxis, ModelAbsoluteTolerance);
                        surface_points.AddRange(pts);
                    }

                    // Sorted by ascending Z so the last entry is the highest hit; hits at Z 2 and
                    // 5 give a datum at Z 5.
                    surface_points.Sort((x, y) => x.Z.CompareTo(y.Z));

                    // With no hit the datum stays at datum_point, the construction plane origin.
                    if (surface_points.Count > 0)
                        pt_from = surface_points[surface_points.Count - 1];

                    pt = MeasureHeightPointToPoint(pt_from, pt_to);
                    break;

                case MeasureMode.P2P:
                    pt = MeasureHeightPointToPoint(pt_from, pt_to);
                    break;

                default:
                    pt = MeasureHeightPointToPoint(pt_from, pt_to);
                    break;
            }

            var zero_pt = new Point3d(0, 0, 0);

            // Skips all drawing when either point is unset.
            if (pt_from == Point3d.Unset || pt_to == Point3d.Unset)
                return;

            // Coincident points have no height, so only the point's level is shown, centred on it.
            // The decimal cast prints the value without the fixed three-decimal format used
            // elsewhere.
            if (pt_from == pt_to)
            {
                e.Display.Draw2dText($"RL {(decimal)(pt_to.Z * DisplayUnitScale)}", FEEDBACK_TEXT_COLOUR, pt_to, true, FONT_SMALL, v2d_text_offset, FEEDBACK_MASK_COLOUR, MASK_OFFSET, MASK_CORNER_RADIUS);
                return;
            }

            // Points in one vertical line are joined directly.
            if (pt_from.X == pt_to.X && pt_from.Y == pt_to.Y)
            {
                // Measure vertical height.
                e.Display.DrawLine(pt_from, pt_to, FEEDBACK_MEASURE_LINE_COLOUR, width_primary);
            }
            else
            {
                // Otherwise the height is drawn at the XY midpoint. Each point gets a horizontal
                // reference line to that column at its own height, and a primary vertical line
                // joins the two ends. For from (0,0,1) and to (4,2,3) the midpoint is (2,1,2),
                // giving ends (2,1,1) and (2,1,3).
                var midpoint = pt_from + (-(pt_from - pt_to) / 2);

                var temp_pt_from = zero_pt + new Point3d(midpoint.X, midpoint.Y, pt_from.Z);
                var temp_pt_to = zero_pt + new Point3d(midpoint.X, midpoint.Y, pt_to.Z);

                e.Display.DrawLine(pt_from, temp_pt_from, FEEDBACK_REFERENCE_LINE_COLOUR, width_secondary);
                e.Display.DrawLine(pt_to, temp_pt_to, FEEDBACK_REFERENCE_LINE_COLOUR, width_secondary);

                e.Display.DrawLine(temp_pt_from, temp_pt_to, FEEDBACK_MEASURE_LINE_COLOUR, width_primary);
            }

            var text_pt = pt_to + ((pt_from - pt_to) / 2);   // Halfway along the line.

            var from_rl_text = pt.from_rl_text;
            var to_rl_text = pt.to_rl_text;

            // Labels are placed in screen space with the world-to-screen transform, and both level
            // labels get the same text offset.
            var trans_from = new Point3d(pt_from);
            trans_from.Transform(transform_topview);
            var screen_from = (new Point2d(trans_from)) + v2d_text_offset;

            var trans_to = new Point3d(pt_to);
            trans_to.Transform(transform_topview);
            var screen_to = (new Point2d(trans_to)) + v2d_text_offset;

            var trans_text = new Point3d(text_pt);
            trans_text.Transform(transform_topview);
            var screen_text_pt = new Point2d(trans_text);

            // The equal offsets cancel, so this compares the projected points. Below 20 pixels the
            // three labels would crowd together, and one summary is drawn instead.
            if (screen_from.DistanceTo(screen_to) > 20)
            {
                e.Display.Draw2dText(from_rl_text ?? "", FEEDBACK_TEXT_COLOUR, screen_from, false, FONT_SMALL.Height);
                e.Display.Draw2dText(to_rl_text ?? "", FEEDBACK_TEXT_COLOUR, screen_to, false, FONT_SMALL.Height);
                e.Display.Draw2dText(pt.measurement_text ?? "", FEEDBACK_TEXT_COLOUR, screen_text_pt, false, FONT_SMALL, v2d_text_offset, FEEDBACK_MASK_COLOUR, MASK_OFFSET, MASK_CORNER_RADIUS);
            }
            else
            {
                e.Display.Draw2dText(pt.summary ?? "", FEEDBACK_TEXT_COLOUR, screen_text_pt, false, FONT_SMALL, v2d_text_offset, FEEDBACK_MASK_COLOUR, MASK_OFFSET, MASK_CORNER_RADIUS);
            }

            // An X marks the cursor point and a triangle marks the datum.
            e.Display.DrawPoint(pt_to, PointStyle.X, point_radius, FEEDBACK_MEASURE_LINE_COLOUR);
            e.Display.DrawPoint(pt_from, PointStyle.Triangle, point_radius, FEEDBACK_MEASURE_LINE_COLOUR);

            // The overlay is drawn only in the active viewport, so it appears once even when
            // several viewports redraw.
            if (e.Viewport.Id == e.RhinoDoc.Views.ActiveView.ActiveViewportID) // Active viewport
            {
                var list = new List<Common.IAdvice>();
                // measurement is in document units; the advice bands are in millimetres.
                list.Add(Common.AdviceFactory.GenerateHeightAdvice((double)pt.measurement * RhinoMath.UnitScale(UnitSystemDocument, UnitSystem.Millimeters)));

                DrawOverlay(list.ToArray(), e);
            }
        }

        /// <summary>
        /// Draws each advice as a title followed by one row per item, stacked downwards from near
        /// the top-left of the viewport in screen pixels. Sizes start from a fixed 11, are
        /// multiplied by the DPI scale and then truncated. At scale 1 the row height is 12 and the
        /// row step 19, so the first title sits at (19, 19) and row text starts at x 43.7.
        /// </summary>
        private void DrawOverlay(Common.IAdvice[] advice_list, GetPointDrawEventArgs e)
        {
            var ScaleFactor = e.Display.DpiScale;

            var font_size = 11;
            var point_size = 2 * ScaleFactor;

            var row_text_offset = (int)((font_size * 1.1) * ScaleFactor);
            var advice_text_offset = (int)((font_size * 1.8) * ScaleFactor);

            var advice_indent = (int)(point_size * 1);

            var title_point = new Point2d(advice_text_offset, advice_text_offset);
            var text_point = new Point2d(advice_text_offset * 2.3, advice_text_offset);

            foreach (var advice in advice_list)
            {
                // Print title
                var title = $"{advice.Title} ({UnitSystemDisplay})";
                e.Display.Draw2dText(title, System.Drawing.Color.Black, title_point, false, row_text_offset);
                // After a title both cursors move down 1.7 row heights, 20.4 pixels at scale 1.
                title_point.Y += row_text_offset * 1.7;
                text_point.Y += row_text_offset * 1.7;

                // cover title offset
                foreach (var row in advice.Rows)
                {
                    var indicator_point = new System.Drawing.PointF(
                        (float)(title_point.X + (advice_text_offset * 0.5)),
                        (float)(title_point.Y + (advice_text_offset * 0.25)));

                    //Print point
                    switch (row.type)
                    {
                        // Only Recommended and Warning rows get a coloured indicator; other row
                        // types show text alone.
                        case CalviViaAdviceType.Recommended:
                            e.Display.DrawRoundedRectangle(indicator_point, advice_text_offset, (float)(advice_text_offset * 0.75), (float)(font_size * 0.5), Color.LightGreen, advice_indent, Color.LightGreen);
                            break;
                        case CalviViaAdviceType.Warning:
                            e.Display.DrawRoundedRectangle(indicator_point, advice_text_offset, (float)(advice_text_offset * 0.75), (float)(font_size * 0.5), Color.Tomato, advice_indent, Color.Tomato);
                            break;
                    }

                    // Print text
                    e.Display.Draw2dText(row.text, System.Drawing.Color.Black, text_point, false, FONT_SIZE_SMALL);
                    // Each row moves both cursors down by one row step.
                    title_point.Y += advice_text_offset;
                    text_point.Y += advice_text_offset;
                }
            }
        }

        /// <summary>
        /// Result of one measurement. The measurement field is the absolute Z difference in
        /// document units, while the text fields are already in display units with three decimals.
        /// </summary>
        public struct HeightMeasurement
        {
            public Point3d pt_from;
            public String from_rl_text;

            public Point3d pt_to;
            public String to_rl_text;

            public decimal measurement;
            public String measurement_text;
            public String summary;
        }

        /// <summary>
        /// Builds every label from the two Z values: real_z is the higher level and real_z2 the
        /// lower, both in display units. For a millimetre document with from Z 1000 and to Z 3500,
        /// real_z is 3.5, real_z2 is 1.0 and measurement is 2500. The summary then reads "H:2.500
        /// (T 3.500, B 1.000)".
        /// </summary>
        private HeightMeasurement MeasureHeightPointToPoint(Point3d pt_from, Point3d pt_to)
        {
            HeightMeasurement m = new HeightMeasurement();

            decimal real_z;
            decimal real_z2;

            if (pt_from.Z == pt_to.Z)
            {
                real_z2 = real_z = (decimal)(pt_from.Z * DisplayUnitScale);
            }
            else
            {
                if (pt_from.Z > pt_to.Z)
                {
                    real_z = (decimal)(pt_from.Z * DisplayUnitScale);
                    real_z2 = (decimal)(pt_to.Z * DisplayUnitScale);
                }
                else
                {
                    real_z = (decimal)(pt_to.Z * DisplayUnitScale);
                    real_z2 = (decimal)(pt_from.Z * DisplayUnitScale);
                }
            }

            m.pt_to = pt_to;
            m.pt_from = pt_from;
            m.from_rl_text = $"RL {(pt_from.Z * DisplayUnitScale):0.000}";
            // Left unscaled, so callers convert it themselves, as the advice overlay does to
            // millimetres.
            m.measurement = (decimal)Math.Abs(pt_from.Z - pt_to.Z);
            m.to_rl_text = $"RL {(pt_to.Z * DisplayUnitScale):0.000}";
            m.summary = $"H:{(m.measurement * (decimal)DisplayUnitScale).ToString("0.000")} (T {real_z.ToString("0.000")}, B {real_z2.ToString("0.000")})";

            // A zero height is shown as a bare "0" with no unit. Otherwise the text ends with the
            // enum name of the display unit, e.g. "HEIGHT 2.500 Meters".
            if (m.measurement == 0m)
            {
                m.measurement_text = "0";
            }
            else
            {
                m.measurement_text = $"HEIGHT {(m.measurement * (decimal)DisplayUnitScale):0.000} {UnitSystemDisplay.ToString()}";
            }

            return m;
        }
        /// <summary>
        /// Surface takes the datum from projecting onto picked geometry; P2P uses a fixed picked
        /// point.
        /// </summary>
        private enum MeasureMode
        {
            Surface,
            P2P
        }
    }
}
