/*
 * Colours terrain meshes by slope so a user can inspect grade, then restores the scene. The
 * command loops on a prompt where the analysis mode and the object source can be changed. It maps
 * the mode to one of three colour gradient presets and gathers meshes either from the generated
 * TIN layer or from picked objects. The source objects are hidden while a nested display conduit
 * draws coloured copies and a legend. After the user answers the continue prompt, objects that
 * were visible beforehand are shown again and the conduit is switched off. The static gradient
 * field is shared with the conduit, so it must be set before the conduit is built.
 */
using System;
using System.Collections.Generic;
using TELSAZO.Grade.Common;
using static TELSAZO.Grade.Common.ColourComposer;
using TELSAZO.Grade.Extensions;
using TELSAZO.Logging;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace TELSAZO.Grade.Commands
{
    public class AnalyseSurfaceGrade : Command
    {
        /// <summary>
        /// Draws slope-coloured copies of the analysed meshes with flat per-face colours, plus a
        /// screen-space legend. Mesh colours are set once in the constructor, while the legend
        /// reads the static gradient definition on every draw.
        /// </summary>
        private class DrawGradeColourConduit : DisplayConduit
        {
            /// <summary>
            /// Holds duplicates rather than the document's meshes, so unwelding and recolouring
            /// leave the model geometry untouched.
            /// </summary>
            private Mesh[] m_mesh;
            // Boundingbox
            private BoundingBox m_bbox = BoundingBox.Unset;

            public DrawGradeColourConduit(Mesh[] meshes)
            {
                m_mesh = new Mesh[meshes.Length];
                for(int i = 0; i < meshes.Length; i++)
                {
                    Mesh mesh = meshes[i].DuplicateMesh();
                    // An angle tolerance of 0 splits every edge, so no vertex is shared by two
                    // faces. Otherwise a shared vertex would take the colour of whichever face was
                    // written last, and the colour would blend across neighbours.
                    mesh.Unweld(0, false); // Don't need to consider welding to improve gradient calculation scale.

                    Rhino.Geometry.Collections.MeshFaceNormalList faceNormals = mesh.FaceNormals;
                    Rhino.Geometry.Collections.MeshFaceList faces = mesh.Faces;
                    // Calculate meshface colours
                    // - all 3 vertices must be coloured the same colour to achieve face colours.
                    System.Drawing.Color[] colours = new System.Drawing.Color[mesh.Vertices.Count];
                    // Each face's slope comes from its face normal, and the matching gradient
                    // colour is written to every corner of that face.
                    for (int j = 0; j < mesh.Faces.Count; j++)
                    {
                        // Mesh face that will get the gradient colour
                        var f = faces[j]; 
                        // Slope value
                        var sv = GradeCalculator.CalculateSlopeAngleFromNormal(faceNormals[j]);
                        // Gradient colour
                        var new_colour = _gradient_definition.ColourAt(sv, true);
                        colours[f.A] = new_colour;
                        colours[f.B] = new_colour;
                        colours[f.C] = new_colour;
                        // Rhino triangles repeat their third index as D, so D is written
                        // separately only for quads.
                        if (f.C != f.D)
                        {
                            colours[f.D] = new_colour;
                        }
                    }
                    // Set the new mesh colours to the mesh
                    mesh.VertexColors.SetColors(colours);
                    m_mesh[i] = mesh;

                    // update bbox
                    if (mesh != null && mesh.IsValid)
                    {
                        // The union covers every valid coloured copy and is reported to the view,
                        // because the hidden source objects no longer add to the extents.
                        m_bbox.Union(mesh.GetBoundingBox(true)); 
                    }
                }
            }

            /// <summary>
            /// Adds the coloured meshes' extents so the viewport's clipping range includes them;
            /// otherwise parts of the copies could be clipped away.
            /// </summary>
            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                base.CalculateBoundingBox(e);
                e.IncludeBoundingBox(m_bbox);
            }

            /// <summary>
            /// Draws the false-colour meshes, using the per-vertex colours set in the constructor,
            /// before the document objects are drawn.
            /// </summary>
            protected override void PreDrawObjects(DrawEventArgs e)
            {
                base.PreDrawObjects(e);
                var vp = e.Display.Viewport;
                foreach (var mesh in m_mesh)
                {
                    e.Display.DrawMeshFalseColors(mesh);
                }
            }

            /// <summary>
            /// Lays out the legend in pixels scaled by DPI. At scale 1 the title height is 16, the
            /// row step 27 and the border 2, with the title at (27, 27) and stop text starting at x
            /// 62.1. The first row starts 27.2 pixels below the title, and each stop with a
            /// non-null label adds one 27-pixel row.
            /// </summary>
            protected override void DrawOverlay(DrawEventArgs e)
            {
                var scale = e.Display.DpiScale;
                var padding = 15;
                var rect_dimension_x = (int) (padding * scale);
                var rect_dimension_y = (int) (padding * 1.1 * scale);
                var label_padding = (int) (padding * 1.8 * scale);
                var border_width = (int) (2 * scale);
                var start_position_label = new Point2d(label_padding, label_padding);
                var start_position_text = new Point2d(label_padding * 2.3, label_padding); // multiple of 2.3 determined through examples, basically allow for a padding column
                e.Display.Draw2dText(_gradient_definition.Label, System.Drawing.Color.Black, start_position_label, false, rect_dimension_y);
                start_position_label.Y += rect_dimension_y * 1.7;
                start_position_text.Y += rect_dimension_y * 1.7;
                foreach (var colour_stop in _gradient_definition.ColourStops)
                {
                    // Stops with a null label get neither a swatch nor a row.
                    if (colour_stop.Label != null)
                    {
                        // The swatch is nudged half a padding right and a quarter padding down
                        // from the row origin, e.g. (40.5, 60.95) for the first row at scale 1. It
                        // is 27 by 20.25 pixels, with an unscaled corner radius of 7.5.
                        var point = new System.Drawing.PointF((float) (start_position_label.X + label_padding * 0.5), (float) (start_position_label.Y + label_padding * 0.25));
                        e.Display.DrawRoundedRectangle(point, label_padding, (float) (label_padding * 0.75), (float) (padding * 0.5), colour_stop.HSL_LEFT.Color, border_width, colour_stop.HSL_RIGHT.Color);
                        // An empty label still gets its swatch and row; only the text is left out.
                        if (colour_stop.Label.ToString() != string.Empty)
                        {
                            e.Display.Draw2dText(colour_stop.Label.ToString(), System.Drawing.Color.Black, start_position_text, false, rect_dimension_x);
                        }
                        start_position_label.Y += label_padding;
                        start_position_text.Y += label_padding;
                    }
                }
            }
        }

        /// <summary>
        /// Static, so the chosen mode carries over between runs of the command.
        /// </summary>
        private static CalviViaAnalysisMode _analysis_mode;
        /// <summary>
        /// Set from the mode just before the conduit is created; it is read by the conduit's
        /// constructor and by its legend drawing.
        /// </summary>
        private static HSLGradientDefinition _gradient_definition;
        /// <summary>
        /// Starts on picking objects and carries over between runs as long as the same command
        /// instance is used.
        /// </summary>
        private TELSAZOObjectSource _object_source = TELSAZOObjectSource.Object;

        public override string EnglishName => "DLGRAnalyseSurfaceGrade";
        protected override string CommandContextHelpUrl => Language.Strings.CommandContextHelpUrl_AnalyseSurfaceGrade;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The EULA check sits inside the try, so its exceptions are logged like any other; a
            // refused EULA returns Failure without running the command.
            try
            {
                if (!Licensing.LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
                    return Result.Failure;
                return CommandLogic(doc, mode);
            }
            catch (Exception ex)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
                return Result.Failure;
            }
        }
                
        private Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            // Options are shown whether the command is typed or scripted; Enter keeps the
            // remembered mode and source.
            {
                // Loop so that users can adjust analysis mode (gradients)
                while (true)
                {
                    // A fresh GetOption on each pass rebuilds the option list, so each enum option
                    // shows its newly chosen value.
                    var go = new GetOption();
                    go.ClearCommandOptions();
                    go.SetCommandPrompt($"{Language.Strings.AnalysisOptions}:");
                    // Enter gives GetResult.Nothing, which leaves the loop with the current
                    // choices.
                    go.AcceptNothing(true);

                    var gopt_analysis_mode = go.AddOptionEnumList<CalviViaAnalysisMode>(Language.Strings.CmdAnalysisMode, _analysis_mode);
                    var gopt_object_source = go.AddOptionEnumList<TELSAZOObjectSource>(Language.Strings.ObjectSource, _object_source);

                    var res = go.Get();
                    if (res == GetResult.Cancel)
                    {
                        return Result.Cancel;
                    }

                    // Any result other than an option click, Enter included, ends the prompt loop.
                    if (res != GetResult.Option)
                    {
                        break;
                    }

                    var opt = go.Option();
                    if (opt != null)
                    {
                        if (opt.Index == gopt_analysis_mode)
                        {
                            _analysis_mode = go.GetSelectedEnumValue<CalviViaAnalysisMode>();
                        }
                        if (opt.Index == gopt_object_source)
                        {
                            _object_source = go.GetSelectedEnumValue<TELSAZOObjectSource>();
                        }
                    }
                }
            }
            // Set the correct gradient definition based on the analysis mode.
            switch (_analysis_mode)
            {
                case CalviViaAnalysisMode.Access:
                    _gradient_definition = ColourComposer.AccessibleGradeGradientPreset;
                    break;
                case CalviViaAnalysisMode.Planting:
                    _gradient_definition = ColourComposer.LandscapeUseGradientPreset;
                    break;
                case CalviViaAnalysisMode.Drainage:
                    _gradient_definition = ColourComposer.LandscapeDrainageGradientPreset;
                    break;
            }
            var meshes = new List<Mesh>();
            // Maps each source object to its visibility before the command, so only objects that
            // were visible are shown again at the end.
            var was_hidden = new Dictionary<Guid, bool>();
            if (_object_source == TELSAZOObjectSource.Layer)
            {
                // If the generated TIN layer does not exist, no meshes are gathered and the
                // command fails below.
                if (doc.Layers.GetGeneratedTINLayerExists())
                {
                    var rl = doc.Layers.GetGeneratedTINLayer();
                    var ros = doc.Objects.FindByFilter(new ObjectEnumeratorSettings { LayerIndexFilter = rl.Index, ObjectTypeFilter = ObjectType.Mesh});
                    foreach (var ro in ros)
                    {
                        meshes.AddRange(ro.GetMeshes(MeshType.Default));
                        was_hidden[ro.Id] = ro.IsHidden;
                    }
                }
            }
            else
            {
                var go = new GetObject();
                go.SetCommandPrompt(Language.Strings.SelectObjectsToAnalyse);
                go.GeometryFilter = ObjectType.Mesh | ObjectType.Surface | ObjectType.Brep | ObjectType.PolysrfFilter | ObjectType.Extrusion;
                go.SubObjectSelect = false;
                go.EnablePreSelect(true, true);
                // At least one object is required, and there is no upper limit.
                go.GetMultiple(1, 0);
                if (go.CommandResult() != Result.Success)
                {
                    return go.CommandResult();
                }
                if (go.ObjectCount == 0)
                {
                    return Result.Failure;
                }
                foreach (var objref in go.Objects())
                {
                    var ro = objref.Object();
                    // Objects that cannot be meshed are skipped and are neither hidden nor
                    // analysed.
                    if (ro.IsMeshable(MeshType.Default))
                    {
                        was_hidden[ro.Id] = ro.IsHidden;
                        if (ro.ObjectType == ObjectType.Mesh)
                        {
                            meshes.Add((ro as MeshObject).MeshGeometry);
                        }
                        else
                        {
                            // Non-mesh objects get analysis meshes built with the document's
                            // quality meshing settings, so the colouring follows that
                            // tessellation.
                            ro.CreateMeshes(MeshType.Analysis, doc.GetMeshingParameters(MeshingParameterStyle.Quality), false);
                            meshes.AddRange(ro.GetMeshes(MeshType.Analysis));
                        }
                    }
                }
            }
            // Reached when the layer is missing or empty, or when no picked object could be
            // meshed.
            if (meshes.Count == 0)
            {
                return Result.Failure;
            }
            // Hiding the source objects stops them from drawing over the coloured copies; hiding
            // an already hidden object changes nothing.
            foreach (var id_vis in was_hidden)
            {
                doc.Objects.Hide(id_vis.Key, true);
            }
            // Apply the colours to the meshes
            var conduit = new DrawGradeColourConduit(meshes.ToArray()) { Enabled = true };
            doc.Views.Redraw();
            var s = string.Empty;
            // Waits for the user; the result is ignored, so Enter and any other response both lead
            // to the cleanup below.
            RhinoGet.GetString(Language.Strings.EnterToContinue, true, ref s);

            foreach (var id_vis in was_hidden)
            {
                if (id_vis.Value == false)
                {
                    doc.Objects.Show(id_vis.Key, true);
                }
            }
            // Disabling the conduit and redrawing removes the coloured meshes and the legend from
            // the views.
            conduit.Enabled = false;
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
