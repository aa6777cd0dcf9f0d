/*
 * Interactive command that draws a graded line. The user picks a start point, then a second point
 * while a live preview shows the sloped line, its horizontal and vertical legs, and labels for
 * length, rise, start and end levels and grade, plus an advice panel built from that grade. Two
 * numbers are then read. The first, with the horizontal run between the picks, gives an elevation
 * change that sets the end height. The second is a width: zero adds one line, anything else adds
 * two polylines offset half the width to each side. The width is kept in a static field so the
 * next run offers it as the default.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using TELSAZO.Grade.Common;
using TELSAZO.Grade.Extensions;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using Command = Rhino.Commands.Command;
using TELSAZO.Grade.Language;

namespace TELSAZO.Grade.Commands
{
    /// <summary>
    /// Rhino command registered under the English name DLGRGrade; RunCommand guards the flow and
    /// CommandLogic does all the work.
    /// </summary>
    public class DrawGrade : Command
    {
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently created command object.
        /// </summary>
        private static DrawGrade _instance;

        /// <summary>
        /// Static, so the width survives between runs of the command and is shared by every
        /// instance; it starts at 0, so the first run defaults to a plain line.
        /// </summary>
        private static double _width;

        private double Width { get => _width; set => _width = value; }

        public DrawGrade()
        {
            _instance = this;
        }
        public static DrawGrade Instance => _instance;

        public override string EnglishName => "DLGRGrade";

        protected override string CommandContextHelpUrl => Strings.CommandContextHelpUrl_DrawGrade;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // If the EULA is not accepted the command ends with Cancel before any prompt
                // appears.
                if (!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn)) return Result.Cancel;
                return CommandLogic(doc, mode);
            }
            catch (Exception exception)
            {
                // Any exception from the command flow is reported through the logger and turned
                // into Cancel instead of reaching Rhino.
                Logger.ManageErrorWithUserFeedbackOpportunity(exception, doc);
                return Result.Cancel;
            }
        }

        /// <summary>
        /// Prompts run in a fixed order: start point, second point with preview, elevation number,
        /// width. Any result other than Success from a prompt is returned as it is, so stopping at
        /// any stage adds no geometry.
        /// </summary>
        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            // GET SETTINGS
            ArchivableDictionary settings = CalviViaPlugIn.Instance.DocumentSettings;
            PersistentSettings prefs = CalviViaPlugIn.Instance.Settings;

            // GET UNITS
            var settings_units = settings.GetTargetUnits();
            var scale = RhinoMath.UnitScale(doc.ModelUnitSystem, settings_units);
            var scale_opposite = RhinoMath.UnitScale(settings_units, doc.ModelUnitSystem);

            // GET USER SETTINGS
            int ui_line_width_primary = prefs.GetUILineWidthPrimary();
            int ui_line_width_secondary = prefs.GetUILineWidthSecondary();
            Color ui_line_colour_primary = prefs.GetUILineColourPrimary();
            Color ui_line_colour_secondary = prefs.GetUILineColourSecondary();
            Color ui_marker_colour = prefs.GetUIMarkerColour();
            Color ui_feedback_text_colour = prefs.GetUIFeedbackTextColour();
            Color ui_feedback_mask_colour = prefs.GetUIFeedbackMaskColour();
            double ui_text_x_offset_multiplier = prefs.GetUITextXOffsetMultiplier();
            double ui_text_y_offset_multiplier = prefs.GetUITextYOffsetMultiplier();
            float mask_offset = prefs.GetUIMaskOffset();
            float mask_corner_radius = prefs.GetUIMaskCornerRadius();

            // INITIAL PT
            GetPoint gp = new GetPoint();
            gp.SetCommandPrompt(Strings.GTDrawGrade_01);

            gp.Get();
            if (gp.CommandResult() != Result.Success)
                return gp.CommandResult();

            Point3d pt_start = gp.Point();

            // FIRST PT
            gp.SetCommandPrompt(Strings.GTDrawGrade_02);

            // Anchors the second pick to the start point.
            gp.SetBasePoint(pt_start, false);


            // Runs on every redraw while the second point is picked; it keeps no state between
            // calls and recomputes every position from pt_start and the cursor.
            gp.DynamicDraw += (sender, e) =>
            {
                // set base things
                float ui_mask_offset = mask_offset * e.Display.DpiScale;
                float ui_mask_corner_radius = mask_corner_radius * e.Display.DpiScale;
                // Label offset of 20 pixels, scaled for high-DPI displays.
                double markerSize = 20 * e.Display.DpiScale;
                var font_height = Fonts.SmallFont.Height;
                int line_width = (int)(2 * e.Display.DpiScale);

                // World-to-screen transform of the active viewport, so every label position below
                // is worked out in pixels.
                var t = e.Viewport.ParentView.ActiveViewport.GetTransform(Rhino.DocObjects.CoordinateSystem.World, Rhino.DocObjects.CoordinateSystem.Screen);

                Point3d end = e.CurrentPoint;
                // Corner of the right triangle: the cursor's plan position at the start's height,
                // so start to opp is the horizontal leg and opp to cursor the vertical one.
                Point3d opp = new Point3d(end.X, end.Y, pt_start.Z);

                Point3d mid_start_end = (pt_start + e.CurrentPoint) / 2;
                Point3d mid_start_opp = (pt_start + opp) / 2;
                Point3d mid_end_opp = (opp + e.CurrentPoint) / 2;

                Point3d start_transform = new Point3d(pt_start);
                start_transform.Transform(t);
                Point2d start_transform2D = new Point2d(start_transform);
                Point3d end_transform = new Point3d(end);
                end_transform.Transform(t);
                Point2d end_transform2D = new Point2d(end_transform);
                Point3d opp_transform = new Point3d(opp);
                opp_transform.Transform(t);
                Point2d opp_transform2D = new Point2d(opp_transform);

                Point2d mid_start_end_transform2D = (start_transform2D + end_transform2D) / 2;
                Point2d mid_start_opp_transform2D = (start_transform2D + opp_transform2D) / 2;
                Point2d mid_end_opp_transform2D = (opp_transform2D + end_transform2D) / 2;

                // Unit screen direction from end to start; scaled and added to the start, it
                // places the start level label just beyond the start, clear of the line.
                Point2d grade_marker_vector = new Point2d(start_transform2D - end_transform2D);
                Vector2d grade_marker_vector_normal = new Vector2d(grade_marker_vector.X, grade_marker_vector.Y);
                grade_marker_vector_normal.Unitize();

                // Unit direction from start to end; added at the end, it places the end level
                // label beyond the end.
                Point2d length_marker_vector = new Point2d(end_transform2D - start_transform2D);
                Vector2d length_marker_vector_normal = new Vector2d(length_marker_vector.X, length_marker_vector.Y);
                length_marker_vector_normal.Unitize();

                Point2d rise_marker_vector = new Point2d(start_transform2D - end_transform2D);
                Vector2d rise_marker_vector_normal = new Vector2d(rise_marker_vector.X, rise_marker_vector.Y);
                rise_marker_vector_normal.Unitize();
                // A quarter turn of the end-to-start direction gives a perpendicular to the sloped
                // line, used to lift the grade label off its midpoint.
                rise_marker_vector_normal.Rotate(Math.PI / 2);

                Point2d start_marker_vector = new Point2d(opp_transform2D - start_transform2D);
                Vector2d start_marker_vector_normal = new Vector2d(start_marker_vector.X, start_marker_vector.Y);
                start_marker_vector_normal.Unitize();
                start_marker_vector_normal.Rotate(Math.PI / 2);

                Point2d high_level_marker_vector = new Point2d(end_transform2D - opp_transform2D);
                Vector2d high_level_marker_vector_normal = new Vector2d(high_level_marker_vector.X, high_level_marker_vector.Y);
                high_level_marker_vector_normal.Unitize();
                high_level_marker_vector_normal.Rotate(Math.PI / 2);

                // For a unit vector 1 - X is never negative, so this test holds only when the
                // rotated normal has negative screen Y; either branch leaves its Y at or below
                // zero. The same sign goes to the two leg normals so all three labels flip
                // together. Example: start at screen (0,0), end at (100,0) gives normal (0,-1),
                // the test holds, and the grade label lands at (50,-20).
                if (Math.Atan2(-rise_marker_vector_normal.Y, 1 - rise_marker_vector_normal.X) > 0)
                {
                    rise_marker_vector_normal *= markerSize;
                    high_level_marker_vector_normal *= markerSize;
                    start_marker_vector_normal *= markerSize;
                }
                else
                {
                    rise_marker_vector_normal *= -markerSize;
                    high_level_marker_vector_normal *= -markerSize;
                    start_marker_vector_normal *= -markerSize;
                }
                // The level label offsets run along the line itself, so they need no flip.
                grade_marker_vector_normal *= markerSize;
                length_marker_vector_normal *= markerSize;

                // Adding the scaled offsets to their anchors gives absolute screen positions: leg
                // and line midpoints for length, rise and grade, the endpoints for the two levels.
                rise_marker_vector = new Point2d(rise_marker_vector_normal + mid_start_end_transform2D);
                start_marker_vector = new Point2d(start_marker_vector_normal + mid_start_opp_transform2D);
                high_level_marker_vector = new Point2d(high_level_marker_vector_normal + mid_end_opp_transform2D);
                grade_marker_vector = new Point2d(grade_marker_vector_normal + start_transform2D);
                length_marker_vector = new Point2d(length_marker_vector_normal + end_transform2D);

                // calculate grade
                var grade_calc = GradeCalculator.CalculatePoint2Point(pt_start, e.CurrentPoint);

                // draw stuff
                e.Display.DrawLine(pt_start,
                    e.CurrentPoint,
                    Color.Crimson,
                    line_width);
                e.Display.DrawLine(pt_start,
                    new Point3d(opp),
                    Color.Black,
                    1);
                e.Display.DrawLine(new Point3d(opp),
                    e.CurrentPoint,
                    Color.Blue,
                    1);
                // Horizontal length sits by the horizontal leg and rise by the vertical leg, each
                // in its leg's colour, on white masks whose offset and corner radius come from the
                // preferences scaled by DPI.
                e.Display.Draw2dText(grade_calc.LengthRounded.ToString(),
                    Color.Crimson,
                    start_marker_vector,
                    true,
                    Fonts.SmallFont,
                    Color.White,
                    ui_mask_offset,
                    ui_mask_corner_radius);
                e.Display.Draw2dText(grade_calc.RiseRounded.ToString(),
                    Color.Blue,
                    high_level_marker_vector,
                    true,
                    Fonts.SmallFont,
                    Color.White,
                    ui_mask_offset,
                    ui_mask_corner_radius);
                // Start level beside the start point, end level beside the end point.
                e.Display.Draw2dText(grade_calc.RLStartString,
                    Color.Black,
                    grade_marker_vector,
                    true,
                    Fonts.SmallFont,
                    Color.White,
                    ui_mask_offset,
                    ui_mask_corner_radius);
                e.Display.Draw2dText(grade_calc.RLEndString,
                    Color.Black,
                    length_marker_vector,
                    true,
                    Fonts.SmallFont,
                    Color.White,
                    ui_mask_offset,
                    ui_mask_corner_radius);
                // Only the grade label, at the middle of the sloped line, gets a yellow mask.
                e.Display.Draw2dText(grade_calc.GradeString,
                    Color.Black,
                    rise_marker_vector,
                    true,
                    Fonts.SmallFont,
                    Color.Yellow,
                    ui_mask_offset,
                    ui_mask_corner_radius);

                // This only works when the active viewport is the target of the command
                if (e.Viewport.Id == e.RhinoDoc.Views.ActiveView.ActiveViewportID)
                {
                    // Advice is rebuilt on each redraw from the previewed grade; a one-element
                    // array is passed because DrawOverlay can lay out several.
                    IAdvice[] advice_list = { AdviceFactory.GenerateAccessibilityAdvice(grade_calc.Grade) };
                    DrawOverlay(advice_list, e);
                }
            };

            // Second pick; the preview above keeps running until it returns.
            gp.Get();
            if (gp.CommandResult() != Result.Success)
                return gp.CommandResult();

            Point3d pt_end = gp.Point();

            // The entered number, 20.0 by default, sets the end height; the picked end only fixes
            // the plan position.
            GetNumber ga = new GetNumber();
            ga.SetDefaultNumber(20.0);
            ga.SetCommandPrompt(Strings.GTDrawGrade_03);
            ga.Get();
            if (ga.CommandResult() != Result.Success)
                return ga.CommandResult();

            GetNumber gw = new GetNumber();
            gw.SetDefaultNumber(Width);
            gw.SetCommandPrompt(Strings.GTDrawGrade_08);
            gw.Get();
            if (gw.CommandResult() != Result.Success)
                return gw.CommandResult();

            GradeCalculationResult calcs = GradeCalculator.CalculatePoint2Point(pt_start, pt_end);
            // The elevation change is computed in decimal from the horizontal run and the entered
            // number, then converted back to double for the geometry.
            decimal r = GradeCalculator.CalculateElevation((decimal)calcs.Run, (decimal)ga.Number());

            // Subtracting r puts the end below the start when r is positive and above it when r is
            // negative; only X and Y of the picked end are kept.
            Point3d grade_end = new Point3d(pt_end.X, pt_end.Y, pt_start.Z + ((double)(-r)));
            Line geometry = new Line(pt_start, grade_end);

            // Stored before use so the next run offers this width as its default.
            Width = gw.Number();
            // Only an exact zero gives the single-line result.
            if (Width != 0)
            {
                // Each side is offset by half, so the two polylines end up Width apart; a negative
                // width only swaps which polyline is on which side.
                double halfWidth = Width * 0.5;
                Curve gradeCurve = geometry.ToNurbsCurve();
                // Sample the line every 100 model units from the start. The end point is added
                // when the length is no multiple of 100, or the line is shorter than 100.
                double[] resampleParameters = gradeCurve.WithEndParameter(gradeCurve.DivideByLength(100, true), doc.ModelAbsoluteTolerance);

                List<Point3d> polyline1 = new List<Point3d>();
                List<Point3d> polyline2 = new List<Point3d>();

                // If no division parameters come back, nothing is added for a nonzero width.
                if (resampleParameters != null)
                {
                    polyline1.Clear();
                    polyline2.Clear();
                    foreach (double parameter in resampleParameters)
                    {
                        gradeCurve.PlanarFrameAt(parameter, out var resultFrame);
                        Point3d framePoint = resultFrame.Origin;

                        // Offset once
                        Point3d offsetPoint = new Point3d(framePoint);
                        // Moving along +Y and then -Y by half the width puts one point on each
                        // side of the centre line.
                        var translate = Transform.Translation(resultFrame.YAxis * halfWidth);
                        offsetPoint.Transform(translate);

                        polyline1.Add(offsetPoint);

                        // Offset twice
                        Point3d offsetPoint2 = new Point3d(framePoint);
                        translate = Transform.Translation(resultFrame.YAxis * -halfWidth);
                        offsetPoint2.Transform(translate);

                        polyline2.Add(offsetPoint2);
                    }

                    // Each side becomes its own open polyline; they are not joined into an
                    // outline.
                    doc.Objects.AddPolyline(polyline1.ToArray());
                    doc.Objects.AddPolyline(polyline2.ToArray());
                }
            }
            else
            {
                // With zero width the graded centre line itself is added.
                doc.Objects.AddLine(geometry);
            }

            // Redraw so the new objects show at once.
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Draws the advice as a panel near the top-left of the viewport in screen pixels: each
        /// title, then one row per advice line with a coloured marker and its text.
        /// </summary>
        private void DrawOverlay(IAdvice[] advice_list, GetPointDrawEventArgs e)
        {
            float scale = e.Display.DpiScale;
            var font_height = Fonts.SmallFont.Height;
            int line_width = (int)(2 * scale);
            // Titles start one small-font height in from both edges; row text starts 2.3 heights
            // in, leaving room for the marker.
            var titleTransform = new Point2d(font_height, font_height);
            var contentTransform = new Point2d(font_height * 2.3, font_height);
            foreach (var advice in advice_list)
            {
                e.Display.Draw2dText(advice.Title, Color.Black, titleTransform, false,
                    Fonts.NormalFont.Height);
                // Both columns move down 1.7 normal-font heights after a title so row Y stays in
                // step. Example: with small height 10 and normal height 14, the title is at Y 10,
                // the first row at Y 33.8 and the next at 43.8.
                titleTransform.Y += Fonts.NormalFont.Height * 1.7;
                contentTransform.Y += Fonts.NormalFont.Height * 1.7;

                foreach (var row in advice.Rows)
                {
                    // Marker anchored half a height right of and a quarter height below the title
                    // column at the current row.
                    PointF point1 = new PointF((float)(titleTransform.X + (float)(font_height * .5)), 
                        (float)(titleTransform.Y + (float)(font_height * .25)));
                    // Pass gets a light green marker and Warning a tomato one; any other type gets
                    // no marker, but its text is still drawn.
                    switch (row.Item1)
                    {
                        case CalviViaAdviceType.Pass:
                            { 
                                e.Display.DrawRoundedRectangle(point1,
                                   font_height,
                                   font_height * 0.75f,
                                   (float)(Fonts.SmallFont.Height * 0.5),
                                   Color.LightGreen,
                                   line_width,
                                   Color.LightGreen);
                            }
                            break;
                        case CalviViaAdviceType.Warning:
                            {
                                e.Display.DrawRoundedRectangle(point1,
                                   font_height, 
                                   font_height * 0.75f,
                                   (float)(Fonts.SmallFont.Height * 0.5),
                                   Color.Tomato,
                                   line_width,
                                   Color.Tomato);
                            }
                            break;
                    }
                    e.Display.Draw2dText(row.Item2, Color.Black, contentTransform, false,
                        Fonts.SmallFont.Height);

                    // Each row moves both columns down one small-font height, and the next advice
                    // title continues below.
                    titleTransform.Y += font_height;
                    contentTransform.Y += font_height;
                }
            }
        }
    }
}
