using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Collections.Generic;
using TELSAZO.Grade.Common;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using static System.Math;

namespace TELSAZO.Grade.Commands
{
    public partial class GenerateSection
    {
        /// <summary>
        /// Rebuilds the drawing of every section definition in the document from its stored start point, end point and
        /// target scale, and replaces the definition's geometry with it, so every instance shows the new drawing.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Result RedrawSections(RhinoDoc doc)
        {
            Layer marker_layer = doc.Layers.GetGeneratedSectionMarkerLayer();
            Layer ground_layer = doc.Layers.GetGeneratedSectionGroundLayer();
            Layer ground_existing_layer = doc.Layers.GetGeneratedSectionGroundExistingLayer();
            Layer ground_existing_off_layer = doc.Layers.GetGeneratedSectionGroundExistingOffLayer();
            Layer mass_layer = doc.Layers.GetGeneratedSectionMassLayer();
            Layer tick_minor_layer = doc.Layers.GetGeneratedSectionTickMinorLayer();
            Layer tick_major_layer = doc.Layers.GetGeneratedSectionTickMajorLayer();
            Layer text_layer = doc.Layers.GetGeneratedSectionTextLayer();
            Layer tpz_layer = doc.Layers.GetSurveyTPZLayer();
            Layer site_boundary_layer = doc.Layers.GetSiteBoundaryLayer();
            Layer section_tpz_layer = doc.Layers.GetGeneratedSectionSurveyTPZLayer();
            Layer section_site_boundary_layer = doc.Layers.GetGeneratedSectionSiteBoundaryLayer();

            // The ground is cut from the meshes on the TIN layers; hidden terrain counts, as in cut and fill.
            RhinoObject[] generated_tins = LocalFindMeshes(doc, doc.Layers.GetGeneratedTINLayer());
            RhinoObject[] existing_tins = LocalFindMeshes(doc, doc.Layers.GetExistingTINLayer());
            RhinoObject[] existing_off_tins = LocalFindMeshes(doc, doc.Layers.GetExistingTINOffLayer());

            LocalStructCanon canon = new LocalStructCanon { doc = doc, lbl_text_style = doc.DimStyles.GetSectionTextGradeStyle() };

            foreach (InstanceDefinition idef in doc.InstanceDefinitions)
            {
                if (!idef.GetIsSection())
                    continue;

                Point3d pt_start = idef.GetSectionStartPoint();
                Point3d pt_end = idef.GetSectionEndPoint();
                Vector3d vx = pt_end - pt_start;
                double length = vx.Length;
                if (length <= doc.ModelAbsoluteTolerance)
                    continue;
                vx.Unitize();

                // Model units per drawing millimetre: the drawing's sizes, offsets and tick spacing are in millimetres
                // at the section's target scale (1:100 draws a minor tick every 100 mm and a major one every metre).
                double drawing_scale = idef.GetTargetScale() * RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem);
                double tick_extend = (double)SCALE_TICK_EXTEND * drawing_scale;

                SectionData section_data = new SectionData
                {
                    geometry = new List<GeometryBase>(),
                    attributes = new List<ObjectAttributes>(),
                    section_curve = new Line(pt_start, pt_end).ToNurbsCurve(),
                    vx = vx,
                    GUIDE_LABEL_VERTICAL_OFFSET = (double)LABEL_VERTICAL_OFFSET * drawing_scale,
                    GUIDE_LABEL_HORIZONTAL_OFFSET = (double)TICK_TEXT_OFFSET * drawing_scale,
                    VERTICAL_LABEL_MULTIPLIER = drawing_scale,
                };

                // the section line, as placed by Add
                LocalAddToSection(section_data.section_curve, doc.CreateDefaultAttributes(marker_layer, true), ref section_data);

                // the ground profiles: the vertical plane through the section line cuts each mesh
                List<Curve> ground = LocalCutProfiles(generated_tins, pt_start, pt_end, doc.ModelAbsoluteTolerance);
                List<Curve> ground_existing = LocalCutProfiles(existing_tins, pt_start, pt_end, doc.ModelAbsoluteTolerance);
                List<Curve> ground_existing_off = LocalCutProfiles(existing_off_tins, pt_start, pt_end, doc.ModelAbsoluteTolerance);

                BoundingBox ground_box = BoundingBox.Empty;
                foreach (var (profiles, layer) in new[] { (ground, ground_layer), (ground_existing, ground_existing_layer), (ground_existing_off, ground_existing_off_layer) })
                {
                    foreach (Curve profile in profiles)
                    {
                        LocalAddToSection(profile, doc.CreateDefaultAttributes(layer, true), ref section_data);
                        ground_box.Union(profile.GetBoundingBox(true));
                    }
                }

                if (ground_box.IsValid)
                {
                    // The scale runs over whole major steps around the ground; its lowest level is the datum the
                    // designed ground's mass stands on.
                    double minor_step = drawing_scale;
                    double major_step = 10 * minor_step;
                    long first = (long)Floor(ground_box.Min.Z / major_step) * 10;
                    long last = (long)Ceiling(ground_box.Max.Z / major_step) * 10;
                    double datum = first * minor_step;

                    foreach (Curve profile in ground)
                    {
                        // the profile, down to the datum and back along it
                        profile.TryGetPolyline(out Polyline outline);
                        outline.Add(new Point3d(profile.PointAtEnd.X, profile.PointAtEnd.Y, datum));
                        outline.Add(new Point3d(profile.PointAtStart.X, profile.PointAtStart.Y, datum));
                        outline.Add(profile.PointAtStart);

                        foreach (Hatch mass in Hatch.Create(new PolylineCurve(outline), 0, 0.0, 1.0, doc.ModelAbsoluteTolerance))
                        {
                            LocalAddToSection(mass, doc.CreateDefaultAttributes(mass_layer, true), ref section_data);
                        }
                    }

                    // Each tick runs across the section and past both ends; a major one is labelled with its level
                    // beyond the start.
                    var document_settings = CalviViaPlugIn.Instance.DocumentSettings;
                    for (long i = first; i <= last; i++)
                    {
                        bool major = i % 10 == 0;
                        double level = i * minor_step;
                        Point3d tick_start = new Point3d(pt_start.X, pt_start.Y, level) - vx * tick_extend;
                        Point3d tick_end = new Point3d(pt_end.X, pt_end.Y, level) + vx * tick_extend;
                        LocalAddToSection(new LineCurve(tick_start, tick_end), doc.CreateDefaultAttributes(major ? tick_major_layer : tick_minor_layer, true), ref section_data);

                        if (major)
                        {
                            string text = GradeCalculator.CalculateGradePoint(tick_start, null, doc.ModelUnitSystem, document_settings.GetTargetUnits(), document_settings.GetTargetUnitsLinearResolution()).RLStartString;
                            Plane tPlane = new Plane(tick_start - vx * ((double)TICK_TEXT_OFFSET * drawing_scale), vx, Vector3d.ZAxis);
                            TextEntity tE = TextEntity.Create(text, tPlane, canon.lbl_text_style, false, 0.0, 0.0);
                            tE.TextHorizontalAlignment = Rhino.DocObjects.TextHorizontalAlignment.Right;
                            tE.TextVerticalAlignment = Rhino.DocObjects.TextVerticalAlignment.Middle;
                            tE.TextHeight = tE.TextHeight * drawing_scale;
                            LocalAddToSection(tE, doc.CreateDefaultAttributes(text_layer, true), ref section_data);
                        }
                    }
                }

                // the cut markers span the whole drawing
                section_data.bbox = BoundingBox.Empty;
                foreach (GeometryBase g in section_data.geometry)
                {
                    section_data.bbox.Union(g.GetBoundingBox(true));
                }

                LocalAnnotateWithCuts(ref tpz_layer, ref section_tpz_layer, tick_extend, Strings.TPZ, ref canon, ref section_data);
                LocalAnnotateWithCuts(ref site_boundary_layer, ref section_site_boundary_layer, tick_extend, Strings.SiteBoundary, ref canon, ref section_data);

                doc.InstanceDefinitions.ModifyGeometry(idef.Index, section_data.geometry, section_data.attributes);
            }

            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// The meshes on the layer, hidden ones included.
        /// </summary>
        static RhinoObject[] LocalFindMeshes(RhinoDoc doc, Layer layer)
        {
            return doc.Objects.FindByFilter(new ObjectEnumeratorSettings { LayerIndexFilter = layer.Index, ObjectTypeFilter = ObjectType.Mesh, HiddenObjects = true });
        }

        /// <summary>
        /// Cuts each mesh with the vertical plane through the section line and keeps the parts of the cuts that lie
        /// between its start and end.
        /// </summary>
        static List<Curve> LocalCutProfiles(RhinoObject[] tins, Point3d pt_start, Point3d pt_end, double tolerance)
        {
            List<Curve> profiles = new List<Curve>();
            Vector3d vx = pt_end - pt_start;
            double length = vx.Length;
            vx.Unitize();

            Plane section_plane = new Plane(pt_start, vx, Vector3d.ZAxis);
            Plane start_plane = new Plane(pt_start, vx);
            Plane end_plane = new Plane(pt_end, vx);

            foreach (RhinoObject tin in tins)
            {
                foreach (Curve cut in Mesh.CreateContourCurves((Mesh)tin.Geometry, section_plane))
                {
                    // split the cut where it passes the ends of the section line
                    List<double> splits = new List<double>();
                    foreach (Plane end in new[] { start_plane, end_plane })
                    {
                        CurveIntersections ci = Intersection.CurvePlane(cut, end, tolerance);
                        if (ci != null)
                        {
                            foreach (IntersectionEvent ie in ci)
                                splits.Add(ie.ParameterA);
                        }
                    }

                    // an uncut curve is kept or dropped whole
                    foreach (Curve piece in cut.Split(splits) ?? new Curve[] { cut })
                    {
                        double along = (piece.PointAtNormalizedLength(0.5) - pt_start) * vx;
                        if (along > 0 && along < length)
                            profiles.Add(piece);
                    }
                }
            }

            return profiles;
        }
    }
}
