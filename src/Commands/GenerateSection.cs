/*
 * Runs a hidden command that adds, edits or refreshes plan sections once the user has accepted the
 * EULA. An opening option prompt chooses the path. Add takes two picked points and sets Z to zero
 * on both. It adds a plain line on the section-marker layer, builds an instance definition from
 * the same line, tags the definition with section data and places one instance. Edit collects the
 * distinct section definitions behind the selected block instances and applies one flip, scale,
 * rename or reposition to them. Both paths, like Update, end in RedrawSections.
 * LocalAnnotateWithCuts fills a SectionData with vertical cut markers and optional labels wherever
 * curves on a named layer cross the section curve.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using static System.Math;

namespace TELSAZO.Grade.Commands
{
    [CommandStyle(Style.Hidden)]
    public partial class GenerateSection : Command
    {
        /// <summary>
        /// Holds the last constructed command object; the constructor sets it and the Instance
        /// property returns it.
        /// </summary>
        static GenerateSection _instance;

        //----- declare instance of command class
        //-------------------------------------------------------------
        public GenerateSection()
        {
            _instance = this;
        }

        ///<summary>The only instance of the GenerateSection command.</summary>
        public static GenerateSection Instance
        {
            get { return _instance; }
        }

        //----- primary attributes for command
        //------------------------------------------------------------
        public override string EnglishName
        {
            // This is the name typed at the command line; the class attribute marks the command as
            // hidden.
            get { return "DLGRGenerateSection"; }
        }

        protected override string CommandContextHelpUrl { get { return Strings.CommandContextHelpUrl_GenerateSection; } }

        //----- primary command run
        //--------------------------------------------------------------
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // When the EULA check fails the command returns Failure before showing any prompt.
            if (!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn)) return Result.Failure;

            // Any exception from the prompts or document edits goes to the logger along with the
            // document, and the command reports Failure instead of propagating it.
            try
            {
                return CommandLogic(doc, mode);
            }
            catch (System.Exception e)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(e, doc);
                return Result.Failure;
            }
        }

        //------- main command logic
        //-------------------------------------------------------------

        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            // Declared outside the switch so that the DynamicDraw delegate in the Add branch
            // captures this variable, not a copy of it.
            Point3d pt_start;

            // attempt command level switch
            GetOption go = new GetOption();

            go.SetCommandPrompt(Strings.GenerateSection);
            // Option indices follow the order the options are added, starting at 1: Add is 1, Edit
            // is 2, Update is 3.
            go.AddOption(Strings.Add);
            go.AddOption(Strings.Edit);
            go.AddOption(Strings.Update);
            go.Get();

            // check command result
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // A null option means the Get ended without an option being picked.
            CommandLineOption clo = go.Option();

            // check command option result and add section OR run section update
            if (clo == null)
                return Result.Failure;

            // C# matches cases by value, so placing default before case 1 has no effect; any index
            // outside 1 to 3 cancels.
            switch (clo.Index)
            {
                case 2:
                    return EditSections(doc); ;
                case 3:
                    return RedrawSections(doc);
                default:
                    return Result.Cancel; ;
                case 1: // ADD a new section
                        // One attribute set, on the section-marker layer, is used for the plain
                        // line, the definition geometry and the placed instance.
                        Layer section_marker_layer = doc.Layers.GetGeneratedSectionMarkerLayer();
                        ObjectAttributes attributes = doc.CreateDefaultAttributes(section_marker_layer,true);

                    GetPoint gp = new GetPoint();
                    gp.SetCommandPrompt(Strings.StartOfSection);
                    gp.Get();
                    if (gp.CommandResult() != Result.Success)
                        return gp.CommandResult();

                    pt_start = gp.Point();
                    gp.SetCommandPrompt(Strings.EndOfSection);
                    // The end point is picked relative to the start point; false keeps the
                    // distance out of the status bar.
                    gp.SetBasePoint(pt_start, false);

                    // While the cursor moves, the preview draws the real 3D segment in chartreuse
                    // and its flattened copy at Z = 0 in black; a start of (0,0,5) and a cursor at
                    // (10,0,8) give a black line from (0,0,0) to (10,0,0).
                    gp.DynamicDraw +=
                        delegate (Object sender, GetPointDrawEventArgs e)
                        {
                            RhinoView view = e.RhinoDoc.Views.ActiveView;

                            // Point3d is a struct, so zeroing Z on this local copy leaves pt_start
                            // as picked.
                            Point3d start = pt_start;
                            start.Z = 0;
                            Point3d end = e.CurrentPoint;
                            end.Z = 0;

                            e.Display.DrawLine(pt_start, e.CurrentPoint, Color.Chartreuse, 3);
                            e.Display.DrawLine(start, end, Color.Black, 3);
                        };

                    gp.Get();
                    if (gp.CommandResult() != Result.Success)
                        return gp.CommandResult();

                    // get user supplied section name
                    GetString name = new GetString();
                    name.SetCommandPrompt(Strings.SectionName);
                    name.SetDefaultString(Strings.Section);
                    name.AcceptNothing(false);
                    // A literal string takes the whole input, spaces included, as the section
                    // name.
                    name.GetLiteralString();

                    if (name.CommandResult() != Result.Success)
                        return name.CommandResult();

                    string section_name = name.StringResult();

                    // transform to 2D for Instance Definition
                    Point3d pt_end = gp.Point();
                    // Both ends are flattened before anything is stored; a start of (2,3,7) and an
                    // end of (12,3,1) become (2,3,0) and (12,3,0).
                    pt_start.Z = 0.0;
                    pt_end.Z = 0.0;

                    // get a unique section name to track dynamic block successfully
                    string uniqueName = doc.UniqueInstanceName("GRADE_SECTION_(" + section_name + ")");

                    // A separate plain line object goes on the marker layer in addition to the
                    // block instance added later.
                    doc.Objects.AddLine(new Line(pt_start, pt_end), attributes);

                    // create new instance definition
                    Curve iLine = new Line(pt_start, pt_end).ToNurbsCurve();

                    // The base point is the world origin, so block coordinates match world
                    // coordinates; that is why the instance is placed with Transform.Identity
                    // below. The warning string is stored as the definition description.
                    int index = doc.InstanceDefinitions.Add(uniqueName, Strings.DynamicBlockOverwriteWarning, Point3d.Origin, iLine, attributes);

                    // create new block
                    InstanceDefinition idef = doc.InstanceDefinitions[index];

                    // These values are read back later: EditSections filters on GetIsSection, and
                    // it uses GetTargetScale and GetSectionName as prompt defaults.
                    idef.SetSectionStartPoint(pt_start);
                    idef.SetSectionEndPoint(pt_end);
                    idef.SetTargetScale(100); // default
                    idef.SetIsSection(true);
                    idef.SetSectionName(section_name);


                    // output instanced section -- attributes are the marker-layer set above
                    doc.Objects.AddInstanceObject(index, Transform.Identity, attributes);

                    // The return value of RedrawSections is ignored; once this point is reached
                    // the command reports Success.
                    RedrawSections(doc);

                    return Result.Success;
            }
        }

        /// <summary>
        /// This public command allows a geometry-type independent edit operation on selected sections... and also enables additional scripting hooks.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Result EditSections(RhinoDoc doc)
        {
            // Only block instances can be picked; GetMultiple(1, 0) requires at least one and sets
            // no upper limit.
            GetObject go0 = new GetObject();
            go0.GeometryFilter = Rhino.DocObjects.ObjectType.InstanceReference;
            go0.SetCommandPrompt(Strings.EditSectionPrompt);
            go0.EnableUnselectObjectsOnExit(true); // Allow user to deselect by holding Control.
            go0.GetMultiple(1, 0);

            if (go0.CommandResult() != Result.Success)
                return go0.CommandResult();

            // get a unique list of objects in the set
            List<InstanceDefinition> blocks = new List<InstanceDefinition>();
            // Several instances can share one definition, so the list holds each section
            // definition once and leaves out non-section blocks; four picked instances of the
            // section definitions A, A, A and B give [A, B].
            foreach (var objref in go0.Objects())
            {
                // The cast holds because the geometry filter admits only instance references.
                InstanceDefinition block = ((InstanceObject)(objref.Object())).InstanceDefinition;
                if (block.GetIsSection() && !blocks.Contains(block))
                {
                    blocks.Add(block);
                }
            }

            // When none of the picked blocks is a section, the method returns Nothing without
            // showing the edit options.
            if (blocks.Count == 0)
            {
                return Result.Nothing;
            }
            else
            { 

                GetOption go = new GetOption();
                go.SetCommandPrompt(Strings.EditSectionPrompt);
                // Indices follow the order added: Flip is 1, Scale is 2, Rename is 3, Reposition
                // is 4.
                go.AddOption(Strings.Flip);
                go.AddOption(Strings.Scale);
                go.AddOption(Strings.Rename);
                go.AddOption(Strings.Reposition);
                go.Get();

                // check command result
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                CommandLineOption clo = go.Option();

                if (clo == null)
                    return Result.Cancel;

                switch (clo.Index) {
                    case 1:

                        // flip the section
                        foreach (var block in blocks)
                        {
                            // Each distinct definition is flipped once, no matter how many of its
                            // instances were picked.
                            block.FlipSection();
                        }
                        RedrawSections(doc);
                        return Result.Success;

                    case 2:
                        // set the target scale
                        int scale = blocks[0].GetTargetScale();
                        // The value must lie between 1 and 100000; true lets Enter keep the
                        // default.
                        Result rc = RhinoGet.GetInteger(Strings.ChooseNewSectionScale, true, ref scale, 1, 100000);
                        if (rc != Result.Success)
                            return rc;

                        // now rescale all of the blocks using the same value
                        foreach (var block in blocks)
                        {
                            block.SetTargetScale(scale);
                        }
                        RedrawSections(doc);

                        return Result.Success;

                    case 3:
                        // get a new name for the section
                        GetString name = new GetString();
                        name.SetCommandPrompt(Strings.SectionName);
                        // The first definition's name is offered as the default, and the same
                        // entered name is then written to every selected section.
                        name.SetDefaultString(blocks[0].GetSectionName());
                        name.AcceptNothing(false);
                        name.GetLiteralString();

                        if (name.CommandResult() != Result.Success)
                            return name.CommandResult();

                        // now set the name of all the selected sections
                        foreach (var block in blocks)
                        {
                            block.SetSectionName(name.StringResult());
                        }
                        RedrawSections(doc);

                        return Result.Success;

                    case 4:
                        // we can really only repostion nice (x,y) on one section at a time reliably
                        if (blocks.Count > 1)
                            return Result.Nothing;

                        Point3d pt_start;
                        GetPoint gp = new GetPoint();
                        gp.SetCommandPrompt(Strings.StartOfSection);
                        gp.Get();
                        if (gp.CommandResult() != Result.Success)
                            return gp.CommandResult();

                        pt_start = gp.Point();
                        gp.SetCommandPrompt(Strings.EndOfSection);
                        gp.SetBasePoint(pt_start, false);

                        // This is the same two-line preview as in Add: the 3D segment and its Z =
                        // 0 projection.
                        gp.DynamicDraw +=
                            delegate (Object sender, GetPointDrawEventArgs e)
                            {
                                RhinoView view = e.RhinoDoc.Views.ActiveView;

                                Point3d start = pt_start;
                                start.Z = 0;
                                Point3d end = e.CurrentPoint;
                                end.Z = 0;

                                e.Display.DrawLine(pt_start, e.CurrentPoint, Color.Chartreuse, 3);
                                e.Display.DrawLine(start, end, Color.Black, 3);
                            };

                        gp.Get();
                        if (gp.CommandResult() != Result.Success)
                            return gp.CommandResult();

                        Point3d pt_end = gp.Point();
                        // Z is set to zero on both points, as in Add, so stored section points
                        // always lie in the XY plane.
                        pt_start.Z = 0.0;
                        pt_end.Z = 0.0;

                        // This branch writes only the two stored points and then calls
                        // RedrawSections.
                        blocks[0].SetSectionStartPoint(pt_start);
                        blocks[0].SetSectionEndPoint(pt_end);

                        RedrawSections(doc);

                        return Result.Success;

                    default:
                        return Result.Cancel;
                }
            }

        }

        /// <summary>
        /// Private method to repliate section marker creation from Section.cs.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="a"></param>
        /// <param name="section_data"></param>
        static void LocalAddToSection(GeometryBase g, ObjectAttributes a, ref SectionData section_data)
        {
            // Geometry and attributes are appended together so that index i in one list always
            // pairs with index i in the other.
            section_data.geometry.Add(g);
            section_data.attributes.Add(a);
        }

        /// <summary>
        /// This local method sets up the parameters to add annotation for section display cuts.
        /// </summary>
        /// <param name="source_layer"></param>
        /// <param name="target_layer"></param>
        /// <param name="line_extension_length"></param>
        /// <param name="text"></param>
        /// <param name="canon"></param>
        /// <param name="section_data"></param>
        static void LocalAnnotateWithCuts(ref Layer source_layer, ref Layer target_layer, double line_extension_length, string text, ref LocalStructCanon canon, ref SectionData section_data)
        {
            // All markers and labels from one call share these attributes on the target layer.
            ObjectAttributes attributes=canon.doc.CreateDefaultAttributes();
            attributes.LayerIndex = target_layer.Index;

            // A null source layer adds nothing to the section data.
            if (source_layer != null)
            {
                // find the target layer object by looping through all of the layers
                foreach (Layer ly in canon.doc.Layers)
                {
                    // get the target object
                    if (ly.Name == source_layer.Name)
                    {

                        // get all of the objects on the target layer
                        foreach (RhinoObject o in canon.doc.Objects.FindByLayer(ly))
                        {
                            // is this object a Curve?
                            if (o.ObjectType == ObjectType.Curve)
                            {
                                Curve curve = (Curve)o.Geometry;

                                // Flatten the target curve and the section curve to the XY plane
                                Curve curveA = Curve.ProjectToPlane(section_data.section_curve, Plane.WorldXY);
                                Curve curveB = Curve.ProjectToPlane(curve, Plane.WorldXY);

                                CurveIntersections ci = Intersection.CurveCurve(curveA, curveB, canon.doc.ModelAbsoluteTolerance, canon.doc.ModelAbsoluteTolerance);

                                if (ci != null)
                                {

                                    // Loop through each intersection event and check for point intersections
                                    foreach (IntersectionEvent ie in ci)
                                    {
                                        // Overlap events are ignored; only single-point crossings
                                        // produce a marker.
                                        if (ie.IsPoint)
                                        {
                                            // draw the line marker (these can be degenerate)
                                            PolylineCurve marker_line = new PolylineCurve(new Point3d[] {
                                                            new Point3d(ie.PointA.X, ie.PointA.Y,section_data.bbox.Min.Z-line_extension_length),
                                                            new Point3d(ie.PointA.X, ie.PointA.Y, section_data.bbox.Max.Z+line_extension_length)
                                                        });

                                            if (marker_line != null)
                                            {
                                                // these are always added as we always want the cut line associated with each instanced section
                                                if (text != null)
                                                {
                                                    if (text.Length > 0)
                                                    {
                                                        // calculate offset vectors in the section X-Y plane
                                                        var vo = new Vector3d(0, 0, section_data.GUIDE_LABEL_VERTICAL_OFFSET);
                                                        vo = vo + (section_data.vx * section_data.GUIDE_LABEL_HORIZONTAL_OFFSET);

                                                        // offset the text plane based on these offset vectors
                                                        var p = Point3d.Add(marker_line.PointAtStart, vo);
                                                        // The plane's X axis is the marker's upward tangent
                                                        // and its Y axis is vx, so the text runs up
                                                        // alongside the marker.
                                                        Plane tPlane = new Plane(p, marker_line.TangentAtStart, section_data.vx); // flat, up orientation

                                                        // The text is created unwrapped, with zero rectangle
                                                        // width and zero rotation, using the label dimension
                                                        // style.
                                                        TextEntity tE = TextEntity.Create(text, tPlane, canon.lbl_text_style, false, 0.0, 0.0);

                                                        // Right and top alignment place the text relative to
                                                        // the offset origin rather than over the marker.
                                                        tE.TextHorizontalAlignment = Rhino.DocObjects.TextHorizontalAlignment.Right;
                                                        tE.TextVerticalAlignment = Rhino.DocObjects.TextVerticalAlignment.Top;

                                                        // The style height is scaled; a height of 2.5 with a
                                                        // multiplier of 1.2 gives 3.0.
                                                        tE.TextHeight = tE.TextHeight * section_data.VERTICAL_LABEL_MULTIPLIER; // extra spacing

                                                        // The label is added before its marker line, so each
                                                        // labelled crossing appends the text first and then
                                                        // the line.
                                                        LocalAddToSection(tE, attributes, ref section_data);
                                                    }
                                                }
                                                // The marker is added whether or not the text is
                                                // null or empty; without text only the line is
                                                // added.
                                                LocalAddToSection(marker_line, attributes, ref section_data);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        private const decimal SCALE_TICK_EXTEND = 0.5m;
        private const decimal LABEL_VERTICAL_OFFSET = 0.5m;
        private const decimal TICK_TEXT_OFFSET = 0.1m;

        /// <summary>
        /// Groups the document and the label dimension style so that both can be passed by
        /// reference into LocalAnnotateWithCuts.
        /// </summary>
        private struct LocalStructCanon
        {
            public RhinoDoc doc;
            public DimensionStyle lbl_text_style;
        }

        /// <summary>
        /// Collects the output and inputs for annotation: section_curve is the curve that is
        /// intersected, bbox gives the marker's vertical extent, and vx sets both the label's
        /// horizontal offset and the text plane's Y axis.
        /// </summary>
        private struct SectionData
        {
            /// <summary>
            /// Both lists must be created before LocalAddToSection is called, because a default
            /// struct leaves them null.
            /// </summary>
            public List<GeometryBase> geometry;
            public List<ObjectAttributes> attributes;
            public Curve section_curve;
            public BoundingBox bbox;
            public double GUIDE_LABEL_VERTICAL_OFFSET;
            public Vector3d vx;
            public double GUIDE_LABEL_HORIZONTAL_OFFSET;
            public double VERTICAL_LABEL_MULTIPLIER;
        }

        }
    }
