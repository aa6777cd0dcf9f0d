/*
 * Builds a terrain mesh from curves, points and surfaces found on named document layers, then
 * derives 3D contours, flattened 2D contour pieces, contour labels and flattened batter lines,
 * placing every result on generated layers. RunCommand checks EULA acceptance, suppresses redraw
 * and moves work into a model view, then calls CommandLogic and restores the starting view and
 * redraw however the run ends. CommandLogic gathers boundaries, inner holes, inner surface meshes
 * and fixed points, and stops with on-screen dots if boundaries cross in plan. Otherwise it clears
 * earlier output, patches one mesh per outer boundary (optionally a second pass with seam points),
 * contours the combined mesh and cuts gaps around labels where label guide curves cross. The
 * chosen generation mode is kept in a static field between runs.
 */
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Strings = TELSAZO.Grade.Language.Strings;
using MessageBox = Eto.Forms.MessageBox;
using MessageBoxType = Eto.Forms.MessageBoxType;

namespace TELSAZO.Grade.Commands
{
    /// <summary>
    /// Rhino command run as DLGRGenerateTIN; all work happens inside RunCommand and CommandLogic,
    /// and the only state kept between runs is in the two static fields.
    /// </summary>
    public class GenerateSurface : Command
    {
        /// <summary>
        /// Set by the constructor and read back through Instance.
        /// </summary>
        static GenerateSurface _instance;
        /// <summary>
        /// Mode remembered between runs. It is written only when CommandLogic returns Nothing (no
        /// boundary) or Success, so a cancelled or failed run leaves the previous mode in place.
        /// Before any run it holds the enum's default value.
        /// </summary>
        private static DOCOTINGenerationMode _sticky_tin_generation_mode;

        public GenerateSurface()
        {
            // Rhino only creates one instance o each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static GenerateSurface Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Name typed at the Rhino command line to start this command.
        /// </summary>
        public override string EnglishName => "DLGRGenerateTIN";

        /// <summary>
        /// Wraps CommandLogic with setup and cleanup. The finally block runs on every return path,
        /// including the early EULA failure and any exception, so the view and redraw state are
        /// always put back.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Captured before anything changes so the finally block can switch back to it.
            var starting_view = doc.Views.ActiveView;

            try
            {
                // Nothing in the document is read or changed until the EULA check passes; a
                // refusal returns Failure and the finally block still runs.
                if (!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
                {
                    return Result.Failure;
                }

                // Redraw is held off while objects are deleted and added so the views do not
                // repaint on every change; CommandLogic turns it back on only to show crossing
                // dots, and the finally block re-enables it in every case.
                doc.Views.RedrawEnabled = false;

                // When a layout page is active, the first standard model view is made active so
                // work happens in model space; the finally block switches back afterwards.
                if (doc.Views.ModelSpaceIsActive is false)
                {
                    doc.Views.ActiveView = doc.Views.GetStandardRhinoViews()[0];
                }

                return CommandLogic(doc, mode);
            }
            catch (Exception ex)
            {
                // Any exception not handled inside CommandLogic lands here, is passed to the
                // error-feedback helper, and the run reports Failure.
                ex.ManageErrorWithUserFeedbackOpportunity(doc);
                return Result.Failure;
            }
            finally
            {
                // The view is only reassigned when it was changed above, avoiding a needless view
                // switch.
                if (doc.Views.ActiveView != starting_view)
                {
                    doc.Views.ActiveView = starting_view;
                }
                doc.Views.RedrawEnabled = true;
                // Redraw is requested after re-enabling it so the generated objects appear at
                // once.
                doc.Views.ActiveView.Redraw();
            }
        }


        /// <summary>
        /// Performs the whole generation and returns Cancel (option prompt escaped), Nothing (no
        /// usable boundary), Failure (crossing boundaries) or Success. Existing generated output is
        /// deleted only after every check has passed.
        /// </summary>
        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            #region Let the user change the TIN Generation Mode

            // Starts from the mode kept from the last completed run.
            var tin_generation_mode = _sticky_tin_generation_mode;

            // Only a scripted run shows the mode prompt; an interactive run goes straight on with
            // the remembered mode.
            if (mode == RunMode.Scripted)
            {
                // Repeats the prompt until the user presses Enter or picks a mode value.
                while (true)
                {
                    // Make the options menu 
                    var go = new GetOption();
                    go.ClearCommandOptions();
                    go.SetCommandPrompt(Strings.TINGenerationModePrompt ?? "");
                    // Lets Enter accept the current mode: Get then returns Nothing, which is not
                    // Option, so the loop below breaks with the mode unchanged.
                    go.AcceptNothing(true);

                    // The returned index is how the chosen option is recognised after Get.
                    int idxMeshType = go.AddOptionEnumList(Strings.TINGenerationMode, tin_generation_mode);

                    var res = go.Get();
                    // Escape ends the whole command without saving the mode.
                    if (res == GetResult.Cancel)
                        return Result.Cancel;

                    // Any result other than an option choice (such as Nothing from Enter) keeps
                    // the current mode and leaves the loop.
                    if (res != GetResult.Option)
                    {
                        break;
                    }

                    var opt = go.Option();
                    if (opt != null)
                    {
                        if (opt.Index == idxMeshType)
                        {
                            // Picking a value ends the loop at once; the mode is only stored in
                            // the static field at the end of the run.
                            tin_generation_mode = go.GetSelectedEnumValue<DOCOTINGenerationMode>();
                            break;
                        }
                    }
                }
            }

            #endregion


            CalviViaPlugIn.Instance.UpdateTemplateCache();

            var document_settings = CalviViaPlugIn.Instance.DocumentSettings;

            var target_units = document_settings.GetTargetUnits();
            // Factor used to turn model elevations into label values. For example, with a model in
            // meters and target units in millimeters the factor is 1000, so a contour at Z 12.5 is
            // labelled from 12500.
            double scaling_factor_model_to_target = RhinoMath.UnitScale(doc.ModelUnitSystem, target_units);
            double scaling_factor_target_to_model = RhinoMath.UnitScale(target_units, doc.ModelUnitSystem);

            // Both increments are compared directly with model Z values below: the minor one
            // spaces the contour planes and the major one picks which contours go on the major
            // layers.
            double contour_increment_major = document_settings.GetContourIncrementMajor();
            double contour_increment_minor = document_settings.GetContourIncrementMinor();

            // Minimum and maximum segment lengths applied whenever a curve is turned into a
            // polyline; the maximum also sets how densely long straight batter and control
            // segments are filled with extra points.
            double min_convert_length = document_settings.GetPolylineConvertMinLength();
            double max_convert_length = document_settings.GetPolylineConvertMaxLength();
            // Only used in the multi-pass branch, as the last argument when extracting points from
            // seam curves.
            double polyline_convert_tolerance = 1.5;

            // Layers whose names start with generated receive this command's output and are
            // cleared before new output is added; the other layers are only read as input.
            doc.Layers.PopulateDefaultLayers();
            var generated_tin_layer = doc.Layers.GetGeneratedTINLayer();
            var generated_contour_minor_layer = doc.Layers.GetGeneratedContourMinorLayer();
            var generated_contour_minor_2d_layer = doc.Layers.GetGeneratedContourMinor2dLayer();
            var generated_contour_minor_2d_label_layer = doc.Layers.GetGeneratedContourMinor2dLabelLayer();
            var generated_contour_major_layer = doc.Layers.GetGeneratedContourMajorLayer();
            var generated_contour_major_2d_layer = doc.Layers.GetGeneratedContourMajor2dLayer();
            var generated_contour_major_2d_label_layer = doc.Layers.GetGeneratedContourMajor2dLabelLayer();
            var generated_batter_top_2d_layer = doc.Layers.GetGeneratedBatterTop2dLayer();
            var generated_batter_toe_2d_layer = doc.Layers.GetGeneratedBatterToe2dLayer();

            var batter_top_layer = doc.Layers.GetBatterTopLayer();
            var batter_toe_layer = doc.Layers.GetBatterToeLayer();
            var control_layer = doc.Layers.GetControlLayer();
            var seam_layer = doc.Layers.GetSeamLayer();
            var trim_layer = doc.Layers.GetTrimLayer();
            var boundary_layer = doc.Layers.GetBoundaryLayer();
            var inner_boundary_layer = doc.Layers.GetInnerBoundaryLayer();
            var inner_surface_layer = doc.Layers.GetInnerSurfaceLayer();
            var contour_label_guide_layer = doc.Layers.GetContourLabelGuideLayer();
            var mass_layer = doc.Layers.GetMassLayer();
            var paint_layer = doc.Layers.GetPaintLayer();
            var existing_tin_layer = doc.Layers.GetExistingTINLayer();
            var existing_tin_off_layer = doc.Layers.GetExistingTINOffLayer();

            var spot_grade_style = doc.DimStyles.GetSpotGradeStyle();
            var p2p_grade_style = doc.DimStyles.GetP2PGradeStyle();
            var spot_level_style = doc.DimStyles.GetSpotLevelStyle();
            var contour_label_style = doc.DimStyles.GetContourStyle();

            // One attribute set per output layer, each created with set_generated true; every
            // object this command adds uses one of these.
            var generated_tin_layer_attributes = doc.CreateDefaultAttributes(generated_tin_layer, set_generated: true);
            var generated_contour_minor_layer_attributes = doc.CreateDefaultAttributes(generated_contour_minor_layer, set_generated: true);
            var generated_contour_minor_2d_layer_attributes = doc.CreateDefaultAttributes(generated_contour_minor_2d_layer, set_generated: true);
            var generated_contour_minor_2d_label_layer_attributes = doc.CreateDefaultAttributes(generated_contour_minor_2d_label_layer, set_generated: true);
            var generated_contour_major_layer_attributes = doc.CreateDefaultAttributes(generated_contour_major_layer, set_generated: true);
            var generated_contour_major_2d_layer_attributes = doc.CreateDefaultAttributes(generated_contour_major_2d_layer, set_generated: true);
            var generated_contour_major_2d_label_layer_attributes = doc.CreateDefaultAttributes(generated_contour_major_2d_label_layer, set_generated: true);
            var generated_batter_top_2d_layer_attributes = doc.CreateDefaultAttributes(generated_batter_top_2d_layer, set_generated: true);
            var generated_batter_toe_2d_layer_attributes = doc.CreateDefaultAttributes(generated_batter_toe_2d_layer, set_generated: true);

            // Starts empty and grows with the boundary curves; its Z range sizes the vertical
            // probe lines used to find crossing points in 3D.
            BoundingBox target_bounding_box = BoundingBox.Empty;

            #region Read objects off TIN_BOUNDARY layer

            // Becomes true once at least one usable outer boundary or one closed inner boundary is
            // found; if it stays false the command stops with Nothing. Naked edges taken from
            // inner surfaces do not set it.
            bool automatic_entry_of_top_bottom_batter_and_control_curves = false;

            var outer_boundary_curves_polylines = new List<Polyline>();
            foreach (var boundary_rhino_object in doc.Objects.FindByLayer(boundary_layer))
            {
                if (boundary_rhino_object.ObjectType == ObjectType.Curve)
                {
                    var boundary_rhino_curve = (Curve)boundary_rhino_object.Geometry;

                    // A curve that is already a polyline is used as is; any other curve is
                    // approximated within the model tolerances and the min and max segment
                    // lengths.
                    if (!boundary_rhino_curve.TryGetPolyline(out Polyline boundary_rhino_polyline))
                        boundary_rhino_polyline = boundary_rhino_curve.ToPolyline(
                            doc.ModelAbsoluteTolerance,
                            doc.ModelAngleToleranceRadians,
                            min_convert_length,
                            max_convert_length).ToPolyline();

                    // At least three vertices are needed before the curve can enclose an area.
                    if (boundary_rhino_polyline.IsValid && boundary_rhino_polyline.Count > 2)
                    {
                        // An open polyline is closed by repeating its first point, so open
                        // vertices A, B, C, D become A, B, C, D, A.
                        if (boundary_rhino_polyline.IsClosed is false)
                        {
                            boundary_rhino_polyline.Add(boundary_rhino_polyline[0]);
                        }

                        // Converting through a PolylineCurve again re-segments the boundary so its
                        // segment lengths also respect the min and max lengths before it is used
                        // for patching.
                        outer_boundary_curves_polylines.Add(
                            boundary_rhino_polyline.ToPolylineCurve().ToPolyline(
                                doc.ModelAbsoluteTolerance,
                                doc.ModelAngleToleranceRadians,
                                min_convert_length,
                                max_convert_length).ToPolyline());
                        automatic_entry_of_top_bottom_batter_and_control_curves = true;
                    }
                }
                else
                {
                    // Non-curve objects on the boundary layer are ignored; in a scripted run each
                    // one is only echoed to the command line.
                    if (mode == RunMode.Scripted)
                    {
                        RhinoApp.WriteLine($"{boundary_rhino_object}");
                    }
                }
            }

            #endregion


            #region Read objects off TIN_INNER_BOUNDARY layer

            // Collects closed inner boundaries and, below, the closed naked edges of inner surface
            // meshes; all are passed to CreatePatch as inner boundary curves and are included in
            // the crossing checks.
            var inner_boundary_curves_curves = new List<Curve>();
            foreach (var inner_boundary_rhino_object in doc.Objects.FindByLayer(inner_boundary_layer))
            {
                if (inner_boundary_rhino_object.ObjectType == ObjectType.Curve)
                {
                    var inner_rhino_curve = (Curve)inner_boundary_rhino_object.Geometry;

                    // Open curves on this layer are skipped.
                    if (inner_rhino_curve.IsClosed)
                    {
                        automatic_entry_of_top_bottom_batter_and_control_curves = true;

                        // Both branches yield a PolylineCurve resampled with the same tolerances
                        // and min and max lengths; only the source of the polyline differs.
                        if (inner_rhino_curve.TryGetPolyline(out Polyline inner_boundary_rhino_polyline))
                        {
                            inner_boundary_curves_curves.Add(
                                inner_boundary_rhino_polyline.ToPolylineCurve().ToPolyline(
                                    doc.ModelAbsoluteTolerance,
                                    doc.ModelAngleToleranceRadians,
                                    min_convert_length,
                                    max_convert_length)
                                );
                        }
                        else
                        {
                            inner_boundary_curves_curves.Add(
                                inner_rhino_curve.ToPolyline(
                                    doc.ModelAbsoluteTolerance,
                                    doc.ModelAngleToleranceRadians,
                                    min_convert_length,
                                    max_convert_length)
                                );
                        }
                    }
                }
            }

            #endregion


            #region Read objects off TIN_INNER_SURFACE layer

            // Meshes taken from inner surface Breps; each is appended to the combined surface and
            // also added as a generated TIN object in its own right.
            var inner_surface_meshes = new List<Mesh>();
            foreach (var inner_surface_rhino_object in doc.Objects.FindByLayer(inner_surface_layer))
            {
                // Only Brep objects are read from this layer; anything else is ignored.
                if (inner_surface_rhino_object.ObjectType == ObjectType.Brep)
                {
                    var breps = (Brep)inner_surface_rhino_object.Geometry;

                    // A Brep with no render mesh gets one built with default meshing parameters so
                    // GetMeshes has something to return.
                    if (inner_surface_rhino_object.MeshCount(MeshType.Render, null) == 0)
                        inner_surface_rhino_object.CreateMeshes(MeshType.Render, MeshingParameters.Default, true);

                    foreach (Mesh first_extract in inner_surface_rhino_object.GetMeshes(MeshType.Render))
                    {
                        // Only open meshes are used. A closed render mesh has no naked edges to
                        // cut a hole with and is skipped entirely, so it is neither added nor
                        // appended.
                        if (first_extract.IsClosed is false)
                        {
                            foreach (Polyline naked_edge in first_extract.GetNakedEdges())
                            {
                                // Only closed naked-edge loops become inner boundaries, so the
                                // patched terrain leaves out the area covered by the inner
                                // surface.
                                if (naked_edge.IsClosed)
                                {
                                    inner_boundary_curves_curves.Add(naked_edge.ToPolylineCurve());
                                }
                            }

                            first_extract.EnsureMeshNormalsAreGenerallyFacingUp();
                            inner_surface_meshes.Add(first_extract);
                        }
                    }
                }
            }

            #endregion


            #region Read TIN_BATTERS and TIN_CONTROLS

            // Gathers objects from the batter top, batter toe and control layers into one list;
            // all of them supply points the patch must pass through.
            var batter_toe_rhino_objects = new List<RhinoObject>();
            batter_toe_rhino_objects.AddRange(doc.Objects.FindByLayer(batter_top_layer));
            batter_toe_rhino_objects.AddRange(doc.Objects.FindByLayer(batter_toe_layer));
            batter_toe_rhino_objects.AddRange(doc.Objects.FindByLayer(control_layer));
            var always_use_these_points_rhino_curves = new List<Curve>();
            // Every point here becomes an interior point of the patch after duplicates are culled.
            var always_use_these_points_to_generate_points = new List<Point3d>();


            foreach (var batter_toe_rhino_object in batter_toe_rhino_objects)
            {
                // Curves, points and point clouds contribute points; any other object type is
                // ignored.
                switch (batter_toe_rhino_object.ObjectType)
                {
                    case ObjectType.Curve:
                        var curve_rhino_curve = (Curve)batter_toe_rhino_object.Geometry;
                        // For an exact polyline all vertices are kept, and long segments get extra
                        // points in between.
                        if (curve_rhino_curve.TryGetPolyline(out Polyline curve_polyline) is true)
                        {
                            foreach (var polyline_point in curve_polyline)
                            {
                                always_use_these_points_to_generate_points.Add(polyline_point);
                            }
                            foreach (var polyline_line_segment in curve_polyline.GetSegments())
                            {
                                // A long segment is divided so no gap much exceeds the maximum
                                // length. For example, a 25-unit segment with a maximum of 10
                                // gives (int)2.5 = 2 spans; DivideByCount without end points then
                                // adds the single midpoint at 12.5.
                                if (polyline_line_segment.Length > max_convert_length)
                                {
                                    var first_extract = polyline_line_segment.ToNurbsCurve();
                                    var first_extract_parameters = first_extract.DivideByCount((int)(polyline_line_segment.Length / max_convert_length), false);
                                    foreach (var first_extract_parameter in first_extract_parameters)
                                    {
                                        always_use_these_points_to_generate_points.Add(
                                            first_extract.PointAt(first_extract_parameter));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other curves are approximated with the maximum segment length, so
                            // their vertices are already spaced closely enough and no extra
                            // division is done.
                            var converted_polyline = curve_rhino_curve.ToPolyline(
                                doc.ModelAbsoluteTolerance,
                                doc.ModelAngleToleranceRadians,
                                min_convert_length,
                                max_convert_length).ToPolyline();

                            foreach (var converted_polyline_point in converted_polyline)
                            {
                                always_use_these_points_to_generate_points.Add(converted_polyline_point);
                            }
                        }
                        break;
                    case ObjectType.Point:
                        always_use_these_points_to_generate_points.Add(
                            ((Rhino.Geometry.Point)batter_toe_rhino_object.Geometry).Location);
                        break;
                    case ObjectType.PointSet:
                        always_use_these_points_to_generate_points.AddRange(
                            ((PointCloud)batter_toe_rhino_object.Geometry).GetPoints());
                        break;
                }
            }

            #endregion


            #region Breaklines

            // Curves from the contour label guide layer; wherever one crosses a contour, a label
            // is placed and a gap is cut in the 2D contour.
            var breakline_curves = new List<Curve>();

            foreach (var breakline_curve_class_break_rhino_object in doc.Objects.FindByLayer(contour_label_guide_layer))
            {
                // Only curves are read from this layer.
                if (breakline_curve_class_break_rhino_object.ObjectType == ObjectType.Curve)
                {
                    var contour_label_guide_curve = (Curve)breakline_curve_class_break_rhino_object.Geometry;

                    breakline_curves.Add(contour_label_guide_curve);
                }
            }

            #endregion




            #region Error Conditions

            // Without any usable boundary there is nothing to patch. The message goes to the
            // command line in a scripted run and to a message box otherwise; the mode is saved and
            // the run returns Nothing before any generated objects are deleted.
            if (!automatic_entry_of_top_bottom_batter_and_control_curves)
            {
                if (mode == RunMode.Scripted)
                {
                    RhinoApp.WriteLine(Strings.NoBoundaryCurvesFound);
                }
                else
                {
                    MessageBox.Show(Strings.NoBoundaryCurvesFound, Strings.Information);
                }
                _sticky_tin_generation_mode = tin_generation_mode;
                return Result.Nothing;
            }

            // Points lying within the model absolute tolerance of one another are merged, so
            // coincident vertices from touching batter and control curves are not passed twice to
            // the patch.
            var point_list = Point3d.CullDuplicates(always_use_these_points_to_generate_points, doc.ModelAbsoluteTolerance);

            // A set, so a crossing found more than once is drawn only once; any entry makes the
            // run stop with Failure below.
            var curve_intersection_points = new HashSet<Point3d>();

            // Outer boundaries and all inner curves, including naked edges, go into one list so
            // every pair can be tested for crossings.
            var polylines_as_curves = new List<Curve>();
            foreach (Polyline outer_boundary_curves_polyline in outer_boundary_curves_polylines)
            {
                polylines_as_curves.Add(outer_boundary_curves_polyline.ToPolylineCurve());
            }
            foreach (Curve top_bottom_batter_curve in inner_boundary_curves_curves)
            {
                polylines_as_curves.Add(top_bottom_batter_curve);
            }

            // The first Union on an empty box simply takes the curve's box; later calls widen it.
            foreach (var curve in polylines_as_curves)
            {
                target_bounding_box.Union(curve.GetBoundingBox(true));
            }

            // Tests each unordered pair once, because j starts at i + 1; with three curves the
            // pairs are (0,1), (0,2) and (1,2).
            for (int i = 0; i < polylines_as_curves.Count; i++)
            {
                for (int j = i + 1; j < polylines_as_curves.Count; j++)
                {
                    // Both curves are flattened to WorldXY so crossings are found in plan,
                    // including where one curve passes above the other at a different height.
                    var curve1 = Curve.ProjectToPlane(polylines_as_curves[i], Plane.WorldXY);
                    var curve2 = Curve.ProjectToPlane(polylines_as_curves[j], Plane.WorldXY);

                    // Nested and separate curves are accepted; only MutualIntersection, where the
                    // flat outlines cross, produces points.
                    var r = Curve.PlanarClosedCurveRelationship(curve1, curve2, Plane.WorldXY, doc.ModelAbsoluteTolerance);

                    switch (r)
                    {
                        case RegionContainment.AInsideB:
                            break;
                        case RegionContainment.BInsideA:
                            break;
                        case RegionContainment.Disjoint:
                            break;
                        case RegionContainment.MutualIntersection:
                            // The events give crossing locations on the flat copies, which lie at
                            // Z 0 in WorldXY.
                            var intersection_result = Intersection.CurveCurve(curve1, curve2, doc.ModelAbsoluteTolerance, doc.ModelAbsoluteTolerance);
                            foreach (var intersection_event in intersection_result)
                            {
                                if (intersection_event.IsPoint)
                                {
                                    var pointA = intersection_event.PointA;
                                    var lineDirection = Vector3d.ZAxis;
                                    // Probe length is the boundaries' height range plus 2. For
                                    // example, with boundaries between Z 100 and 130 the line
                                    // starts at Z 99 (the flat point at Z 0 plus 99) and runs 32
                                    // units up to Z 131.
                                    var z = target_bounding_box.Max.Z - target_bounding_box.Min.Z + 2;
                                    // Vertical line through the flat intersection point, reaching
                                    // one unit below the lowest and above the highest Z of the
                                    // boundaries, so it has a length even when they lie flat.
                                    // Intersecting it with the real 3D curves gives the points on
                                    // each curve above the crossing, and those points are where
                                    // the dots are shown.
                                    var  curve_extrude = new Line(pointA + lineDirection * (target_bounding_box.Min.Z - 1), lineDirection, z);

                                    // Each original 3D curve is intersected with the probe in
                                    // turn, so both curves' points above the plan crossing are
                                    // recorded.
                                    var lineIntersection = Intersection.CurveLine(
                                        polylines_as_curves[i], curve_extrude, doc.ModelAbsoluteTolerance, doc.ModelAbsoluteTolerance);

                                    foreach (var li in lineIntersection)
                                    {
                                        curve_intersection_points.Add(li.PointA);
                                    }

                                    var lineIntersection2 = Intersection.CurveLine(
                                        polylines_as_curves[j], curve_extrude, doc.ModelAbsoluteTolerance, doc.ModelAbsoluteTolerance);

                                    foreach (var li in lineIntersection2)
                                    {
                                        curve_intersection_points.Add(li.PointA);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }



            foreach (var outer_boundary_curves_polyline in outer_boundary_curves_polylines)
            {
                target_bounding_box.Union(outer_boundary_curves_polyline.BoundingBox);
            }

            // Each outer boundary is also tested against itself, both in 3D and in plan.
            foreach (var curve in outer_boundary_curves_polylines)
            {
                var polylineCurve = curve.ToPolylineCurve();

                // Self-crossings found in 3D are added directly, whatever kind of event they are.
                CurveIntersections self_intersection_result = Intersection.CurveSelf(polylineCurve, doc.ModelAbsoluteTolerance);
                if (self_intersection_result.Count > 0) // Number of intersections
                {

                    foreach (var intersection_event in self_intersection_result)
                    {
                            curve_intersection_points.Add(intersection_event.PointA);
                    }
                }

                // The flat copy finds loops that cross over themselves at different heights; each
                // plan crossing is mapped back onto the 3D boundary with the same vertical probe
                // as above.
                CurveIntersections self_intersection_result_planar = Intersection.CurveSelf(
                    Curve.ProjectToPlane(polylineCurve, Plane.WorldXY), doc.ModelAbsoluteTolerance);
                if (self_intersection_result_planar.Count > 0) // Number of intersections
                {
                    foreach (var intersection_event in self_intersection_result_planar)
                    {
                        if (intersection_event.IsPoint)
                        {
                            var pointA = intersection_event.PointA;
                            var lineDirection = Vector3d.ZAxis;
                            var z = target_bounding_box.Max.Z - target_bounding_box.Min.Z + 2;
                            var curve_extrude = new Line(pointA + lineDirection * (target_bounding_box.Min.Z - 1), lineDirection, z);

                            var lineIntersection = Intersection.CurveLine(
                                polylineCurve, curve_extrude, doc.ModelAbsoluteTolerance, doc.ModelAbsoluteTolerance);

                            foreach (var li in lineIntersection)
                            {
                                curve_intersection_points.Add(li.PointA);
                            }
                        }
                    }
                }

                // This runs inside the boundary loop and also sees crossings found by the pairwise
                // test, so any crossing stops the run at the first outer boundary checked.
                if (curve_intersection_points.Count > 0)
                {
                    RhinoApp.WriteLine(Strings.BoundaryCurveSelfIntersectsPlanar);
                    // Redraw was held off by RunCommand; it has to be on for the dots to appear
                    // while the user is being asked.
                    doc.Views.RedrawEnabled = true;

                    // Draws a "!" dot at every crossing while enabled; the conduit holds the same
                    // set, not a copy.
                    var draw_dot_conduit = new DrawCurveIntersectionDotsConduit(curve_intersection_points, "!");
                    draw_dot_conduit.Enabled = true;
                    doc.Views.Redraw();

                    // After the message box, the command-line prompt waits for Enter so the dots
                    // stay visible while the user inspects the problem.
                    MessageBox.Show(Strings.BoundaryCurveSelfIntersectsPlanar, MessageBoxType.Error);

                    string enter_to_continue = string.Empty;
                    RhinoGet.GetString(Strings.EnterToContinue, true, ref enter_to_continue);

                    // The conduit is switched off before returning so the dots do not stay on
                    // screen.
                    draw_dot_conduit.Enabled = false;
                    doc.Views.Redraw();

                    // Failure returns before anything is deleted, so output from an earlier run
                    // stays in place and the mode is not saved.
                    return Result.Failure;
                }
            }


            #endregion /// Error Conditions


            // Earlier output on every generated layer is removed only now that all checks have
            // passed, so a stopped run never leaves the document half cleared.
            doc.Objects.DeleteObjectsByLayer(generated_tin_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_contour_minor_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_contour_minor_2d_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_contour_minor_2d_label_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_contour_major_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_contour_major_2d_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_contour_major_2d_label_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_batter_top_2d_layer, true);
            doc.Objects.DeleteObjectsByLayer(generated_batter_toe_2d_layer, true);

            // Combined mesh used for contouring; each piece is also added to the document on its
            // own.
            var final_surface = new Mesh();
            foreach (var inner_surface_mesh in inner_surface_meshes)
            {
                final_surface.Append(inner_surface_mesh);
                doc.Objects.Add(inner_surface_mesh, generated_tin_layer_attributes);
            }

            // One patch is built for each outer boundary.
            foreach (var outer_boundary_curves_polyline in outer_boundary_curves_polylines)
            {
                // The inner curves are copied for each boundary so the other outer boundaries can
                // be added as holes for this patch only. With boundaries A and B, A's patch gets B
                // as an inner curve and B's patch gets A.
                var curve_list = new List<Curve>(inner_boundary_curves_curves);
                foreach (var boundary_curve_inner in outer_boundary_curves_polylines)
                {
                    if (boundary_curve_inner != outer_boundary_curves_polyline)
                        curve_list.Add(boundary_curve_inner.ToPolylineCurve());
                }

                var mesh = new Mesh();

                // Repeated consecutive vertices are dropped from the outer boundary before
                // patching.
                var input = outer_boundary_curves_polyline.RemoveDuplicatePoints();

                if (point_list is null)
                    point_list = new Point3d[0];
                else
                    point_list = point_list.Distinct().ToArray();

                try
                {
                // Arguments in order: outer boundary, angle tolerance of 1 radian, no pullback
                // surface, inner curves as holes, both-side curves, interior points, trimback on
                // and 1 division. The result is then tidied by removing degenerate faces and
                // unused vertices, then compacting.
                mesh = Mesh.CreatePatch(
                    input, 1d, null, curve_list, always_use_these_points_rhino_curves, point_list, true, 1);
                mesh.Faces.CullDegenerateFaces();
                mesh.Vertices.CullUnused();
                mesh.Compact();
                }
                catch (Exception ex)
                {
                    // A boundary that cannot be patched is reported and left out: a null mesh is
                    // neither sampled below nor added.
                    ex.ManageErrorWithUserFeedbackOpportunity(doc);
                    mesh = null;
                }

                // The multi-pass mode builds a second patch whose interior points also include
                // seam-layer curves draped onto the first mesh.
                if (tin_generation_mode == DOCOTINGenerationMode.MultiPass && mesh is not null)
                {
                    // Seam points are lifted above the highest point of the first mesh and
                    // projected straight down, so every projection starts above the surface.
                    var raise_by = mesh.GetBoundingBox(true).Max.Z;

                    var existing_curvatures = new Point3dList();

                    var explicit_points = new Point3d[0];

                    var aggregated_points = new Point3dList();

                    bool has_explicit_points = false;

                    // Curves on the seam layer supply the extra points; non-curve objects are
                    // skipped.
                    var existing_surface_boundaries = 
                        doc.Objects.FindByLayer(seam_layer);
                    foreach (var boundary_rhino_object in existing_surface_boundaries)
                    {
                        if (boundary_rhino_object.ObjectType == ObjectType.Curve)
                        {
                            // Flattened to WorldXY so only the plan position of the seam matters;
                            // a null projection is skipped.
                            var project_boundary_object_to_extract = 
                            Curve.ProjectToPlane(
                                (Curve)boundary_rhino_object.Geometry, Plane.WorldXY);


                            if (project_boundary_object_to_extract is not null)
                            {
                                // This list is rebuilt for each seam curve, while
                                // aggregated_points keeps the results of all of them.
                                existing_curvatures = new Point3dList(
                                    project_boundary_object_to_extract.ExtractRationalPointsOptimised(
                                        doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceDegrees,
                                        min_convert_length, max_convert_length, polyline_convert_tolerance));

                                existing_curvatures.RemoveNulls();

                                var offset_z = 
                                    boundary_rhino_object.GetOffsetZ();

                                // Every point is set to 10 mm above the top of the first mesh, in
                                // model units. For example, with a mesh top at Z 42.0 in meters
                                // the points sit at Z 42.01.
                                existing_curvatures.SetAllZ(
                                    raise_by + (10 * RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem)));

                                var projectP = Rhino.Geometry.Plane.WorldXY;

                                var mp = new Mesh[] { mesh };

                                // Points are projected down onto the first mesh; seam points
                                // outside the mesh footprint give no result.
                                explicit_points =
                                Intersection.ProjectPointsToMeshes(
                                    mp, existing_curvatures, -projectP.ZAxis, doc.ModelAbsoluteTolerance);


                                if (explicit_points is not null)
                                {
                                    // A seam object's Z offset shifts its draped points. For
                                    // example, an offset of 0.5 moves a hit at Z 12.3 to 12.8, so
                                    // the second patch is pulled up along that seam.
                                    if (offset_z != 0)
                                    {
                                        for (int i= 0; i < explicit_points.Length; i++)
                                        {
                                            explicit_points[i].Z += offset_z;
                                        }
                                    }

                                    aggregated_points.AddRange(explicit_points);
                                    has_explicit_points = true;
                                }
                            }
                        }
                    }

                    // The batter and control points are kept in the second pass together with the
                    // draped seam points.
                    if (point_list is not null)
                    {
                        aggregated_points.AddRange(point_list);
                    }

                    // The second patch is only attempted when at least one seam projection
                    // returned points; otherwise the first-pass mesh is kept. If CreatePatch
                    // itself throws, the error is reported and the first-pass mesh is used.
                    if (has_explicit_points)
                    {
                        try
                        {
                        mesh = Mesh.CreatePatch(
                             outer_boundary_curves_polyline, 1d, null, curve_list, always_use_these_points_rhino_curves, aggregated_points, true, 1);
                        mesh.Faces.CullDegenerateFaces();
                        mesh.Vertices.CullUnused();
                        mesh.Compact();
                        }
                               catch (Exception ex)
                        {
                            ex.ManageErrorWithUserFeedbackOpportunity(doc);
                        }
                    }
                }

                // A boundary whose patch failed contributes nothing; every other mesh is turned to
                // face up, appended to the combined surface and added to the document.
                if (mesh is not null)
                {
                    mesh.EnsureMeshNormalsAreGenerallyFacingUp();
                    final_surface.Append(mesh);
                    doc.Objects.Add(mesh, generated_tin_layer_attributes);
                }
            }

            // Contour levels are taken from the Z range of the combined mesh, inner surfaces
            // included.
            var target_bounding_box_final = final_surface.GetBoundingBox(true);

            double target_bounding_box_final_min_z = target_bounding_box_final.Min.Z;

            // The contour start is the floor of the lowest Z, rounded down to a multiple of 1000,
            // minus another 1000. For example, 1234.7 gives 1234, then 1234 − 234 − 1000 = 0; −5.5
            // gives −6, and since the decimal remainder keeps the sign, −6 − (−6) − 1000 = −1000.
            decimal start_z = (decimal)Math.Floor(target_bounding_box_final_min_z);

            decimal contour_start = start_z - (start_z % 1000) - 1000;

            var final_mesh = final_surface;

            // Starting at a multiple of 1000 puts every contour level on a multiple of the minor
            // increment whenever that increment divides 1000, which the major-contour remainder
            // tests rely on.
            var start_point = new Point3d(0, 0, (double)contour_start);


            // Calculate the point (0, 0, target_bounding_box_final.Max.Z)
            double x = 0; // X-coordinate (unchanged)
            double y = 0; // Y-coordinate (unchanged)
            double maxZ = target_bounding_box_final.Max.Z;

            var endPoint = new Point3d(x, y, maxZ);


            // Sections the combined mesh with horizontal planes from the start point up to the top
            // Z, spaced by the minor increment; planes below the mesh produce no curves.
            var contour_crv_0 = Mesh.CreateContourCurves(
                final_mesh, start_point, endPoint, contour_increment_minor, doc.ModelAbsoluteTolerance);

            // For each contour, holds the 2D pieces kept after labelling; it starts as one
            // smoothed copy, while contour_crv_0 keeps the unsmoothed originals for the 3D output.
            var main2 = new Curve[contour_crv_0.Length][];
            int smoothing_steps = CalviViaPlugIn.Instance.DocumentSettings.GetContourSmoothingSteps();
            for (int i = 0; i < contour_crv_0.Length; i++)
            {
                main2[i] = new Curve[] { contour_crv_0[i] };

                for (int j = 0; j < smoothing_steps; j++)
                {
                    // Smooths in X and Y only with a factor of 0.1 and fixed ends, so each pass
                    // leaves the contour at its elevation; repeated as many times as the document
                    // setting asks, and not at all when that is zero.
                    main2[i][0] = main2[i][0].Smooth(0.1, true, true, false, true, SmoothingCoordinateSystem.World, Plane.WorldXY);
                }
            }


            // determine how much we need to raise the contour strings by to intersect with all surfaces

            double zmax = target_bounding_box_final.Max.Z;
            double zmin = target_bounding_box_final.Min.Z;

            // Height of the combined mesh, used as the height of the walls raised from the label
            // guide curves.
            double magnitude = Math.Abs(zmax - zmin);

            var raise = new Vector3d(0, 0, magnitude);

            // Guide curves are flattened onto a plane at the mesh's lowest corner and extruded up
            // by the height, so each wall spans every contour. For example, a mesh from Z 100 to
            // 130 gives walls from 100 to 130.
            Plane projectPlane = new Plane(target_bounding_box_final.Min, Vector3d.ZAxis);

            // Label positions and keep-out spheres for the contour being processed; cleared after
            // each contour.
            var contour_cutter_intersections = new List<(double Parameter, Point3d Point, double TextHeight, Sphere Sphere)>();

            // A perfectly flat mesh gives a zero raise; then no labels are placed and every
            // contour keeps its single smoothed piece.
            if (raise != Vector3d.Zero)
            {
                for (int j = 0; j < main2.Length; j++)
                {
                    var main = main2[j][0];

                    foreach (var contour_cutter_curve in breakline_curves)
                    {
                        var sweep1 = Surface.CreateExtrusion(Curve.ProjectToPlane(contour_cutter_curve, projectPlane), raise);
                        var intersection = Intersection.CurveSurface(main, sweep1, doc.ModelAbsoluteTolerance, doc.ModelAbsoluteTolerance);

                        foreach (var intersectionEvent in intersection)
                        {
                            if (intersectionEvent.IsPoint)
                            {
                                // The frame's X axis follows the contour's tangent at the
                                // crossing, so the label text runs along the contour.
                                main.FrameAt(intersectionEvent.ParameterA, out Plane contour_plane);

                                var contour_text_plane = contour_plane.Clone();

                                // The label is moved to Z 0 so it lies on the plan with the
                                // flattened 2D contours.
                                contour_text_plane.OriginZ = 0;

                                // The label value is the crossing's Z converted to target units in
                                // decimal, then truncated with the document's linear resolution.
                                decimal contour_value_4_truncated =
                                    (decimal)scaling_factor_model_to_target *
                                    (decimal)intersectionEvent.PointA.Z;

                                var contour_value_4_rounded =
                                    contour_value_4_truncated.TruncateDecimal(
                                        document_settings.GetTargetUnitsLinearResolution());

                                var sample_curve_label_style = doc.DimStyles.GetContourStyle();

                                var text = new TextEntity()
                                {
                                    PlainText = contour_value_4_rounded.ToString(),
                                    Plane = contour_text_plane,
                                    ParentDimensionStyle = doc.DimStyles.GetContourStyle()
                                };

                                // Keep-out radius is the text's model width times half the style's
                                // dimension scale. For example, a width of 4 with a scale of 1
                                // gives a radius of 2, a gap as wide as the text.
                                double picking_radius =
                                    text.TextModelWidth * (sample_curve_label_style.DimensionScale / 2d);

                                contour_cutter_intersections.Add((intersectionEvent.ParameterA, contour_plane.Origin, picking_radius,
                                    new Rhino.Geometry.Sphere(contour_plane.Origin, picking_radius)
                                    ));

                                // Labels go on the major layer when the contour's elevation
                                // divides exactly by the major increment. For example, with a
                                // major increment of 5, Z 15 leaves 0 and is major, while Z 16
                                // leaves 1 and is minor.
                                if ((decimal)main.PointAtStart.Z % (decimal)contour_increment_major == 0)
                                {
                                    doc.Objects.Add(text, generated_contour_major_2d_label_layer_attributes);
                                }
                                else
                                {
                                    doc.Objects.Add(text, generated_contour_minor_2d_label_layer_attributes);
                                }
                            }
                        }
                    }

                    // Each label's sphere is intersected with the contour to find where the curve
                    // enters and leaves it.
                    if (contour_cutter_intersections.Count > 0)
                    {
                        var split_parameters = new List<double>();

                        foreach (var split_event in contour_cutter_intersections)
                        {
                            var sphere = split_event.Sphere;
                            var breps = sphere.ToBrep();

                            if (Intersection.CurveBrep(main, breps, doc.ModelAbsoluteTolerance, doc.ModelAngleToleranceRadians, out double[] res))
                            {
                                split_parameters.AddRange(res);
                            }
                        }

                        // The contour is split at every entry and exit. For example, one sphere
                        // crossed at t1 and t2 gives three pieces, and the middle one is dropped
                        // below because its midpoint lies inside the sphere.
                        var split_curves = main.Split(split_parameters);

                        var final = new List<Curve>();

                        foreach (var split_curve in split_curves)
                        {

                            bool is_candidate = true;

                            foreach (var split_event in contour_cutter_intersections)
                            {
                                var sphere = split_event.Sphere;
                                var brep = sphere.ToBrep();
                                // The middle of each piece, by length, is tested against every
                                // sphere; with strictly-inside set, a point on the sphere's
                                // surface counts as outside.
                                var point_inside = brep.IsPointInside(split_curve.PointAtNormalizedLength(0.5),doc.ModelAbsoluteTolerance, true);


                                if (point_inside)
                                {
                                    is_candidate = false;
                                    break;
                                }
                            }

                            if (is_candidate)
                                final.Add(split_curve);
                        }

                        // The kept pieces replace this contour's entry; if none are kept, the
                        // contour has no 2D pieces.
                        main2[j] = final.ToArray();

                    }

                    // Cleared so one contour's spheres do not cut the next contour.
                    contour_cutter_intersections.Clear();

                }
            }

            // Outputs each contour twice: the unsmoothed 3D curve, and its flattened 2D pieces,
            // both on major or minor layers.
            for (int i = 0; i < contour_crv_0.Length; i++)
            {
                var base_curve = contour_crv_0[i];
                var split_curves = main2[i];

                // Same major test as for labels, but on the original curve's start elevation; a
                // remainder of 0 switches both output attribute sets to the major layers.
                var contour_mod_major = new decimal(base_curve.PointAtStart.Z) %
                                                (decimal)contour_increment_major;


                var minor_properties_contour = generated_contour_minor_layer_attributes;
                var minor_properties_string = generated_contour_minor_2d_layer_attributes;

                if (contour_mod_major == 0)
                {
                    minor_properties_contour = generated_contour_major_layer_attributes;
                    minor_properties_string = generated_contour_major_2d_layer_attributes;
                }

                doc.Objects.Add(base_curve, minor_properties_contour);

                foreach (var split_curve in split_curves)
                {
                    if (split_curve is not null)
                    {
                        // Pieces are flattened to WorldXY before being added, so the 2D contours
                        // lie on the plan together with the labels.
                        doc.Objects.AddCurve(
                        Curve.ProjectToPlane(split_curve, Plane.WorldXY), minor_properties_string);
                    }

                }
            }

            // Batter top curves are copied flat onto their generated 2D layer; the source curves
            // are left untouched.
            foreach (var boundary_rhino_object in doc.Objects.FindByLayer(batter_top_layer))
            {
                if (boundary_rhino_object.ObjectType == ObjectType.Curve)
                {
                    var boundary_rhino_curve = Curve.ProjectToPlane((Curve)boundary_rhino_object.Geometry, Plane.WorldXY);

                    if (boundary_rhino_curve is not null)
                    {
                        doc.Objects.AddCurve(boundary_rhino_curve, generated_batter_top_2d_layer_attributes);
                    }
                }
            }

            // Batter toe curves are treated the same way and go onto their own generated 2D layer.
            foreach (var boundary_rhino_object in doc.Objects.FindByLayer(batter_toe_layer))
            {
                if (boundary_rhino_object.ObjectType == ObjectType.Curve)
                {
                    var boundary_rhino_curve = Curve.ProjectToPlane((Curve)boundary_rhino_object.Geometry, Plane.WorldXY);

                    if (boundary_rhino_curve is not null)
                    {
                        doc.Objects.AddCurve(boundary_rhino_curve, generated_batter_toe_2d_layer_attributes);
                    }
                }
            }

            doc.UpdateDynamicCalviViaContent();
            // Saving the mode only here and on the no-boundary path means a later run starts with
            // the mode used by the last completed run.
            _sticky_tin_generation_mode = tin_generation_mode;
            return Result.Success;
        }


        /// <summary>
        /// Display conduit that draws one text dot per point, each with the same text, while it is
        /// enabled; it only draws and never changes the document.
        /// </summary>
        private class DrawCurveIntersectionDotsConduit : DisplayConduit
        {
            HashSet<Point3d> points;
            string text = string.Empty;

            /// <summary>
            /// Stores the caller's set itself, so points added to that set after construction are
            /// drawn as well.
            /// </summary>
            public DrawCurveIntersectionDotsConduit(HashSet<Point3d> points, string text)
            {
                RhinoApp.WriteLine("Conduit PreDrawObjects Triggered.");

                this.points = points;
                this.text = text;
            }

            /// <summary>
            /// The scene bounding box is widened by 1000 units in every direction before being
            /// included, so the dots are not clipped by the view's near and far planes.
            /// </summary>
            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                RhinoApp.WriteLine("Conduit PreDrawObjects Triggered.");

                var box = e.BoundingBox;
                box.Inflate(1000d);
                e.IncludeBoundingBox(box);
                base.CalculateBoundingBox(e);
            }

            /// <summary>
            /// Dots are drawn in the pre-objects pass, once per point in the set, every time a view
            /// redraws while the conduit is enabled.
            /// </summary>
            protected override void PreDrawObjects(DrawEventArgs e)
            {
                RhinoApp.WriteLine("Conduit PreDrawObjects Triggered.");

                base.PreDrawObjects(e);
                var viewport = e.Display.Viewport;

                foreach (var point in points)
                {
                    e.Display.DrawDot(point, text);
                }
            }
        }
    }
}
