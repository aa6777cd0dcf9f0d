/*
 * Compares existing and proposed terrain meshes to get cut and fill volumes and matching solids.
 * The command gathers meshes, hidden ones included, from the two existing TIN layers and from the
 * generated TIN layer, and passes them to CutFill. It scales the results to cubic metres and
 * replaces earlier output on the cut and fill volume layers. CutFill casts vertical lines through
 * a grid over the combined extents and compares where each line hits the two terrains. For each
 * column it builds a box-shaped cut or fill solid and adds up the volumes; columns run in
 * parallel, with per-worker totals merged at the end.
 */
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino;
using TELSAZO.Grade.Extensions;
using System.Collections.Generic;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using TELSAZO.Logging;

namespace TELSAZO.Grade.Commands
{
    /// <summary>
    /// Accumulator for one parallel worker: running volumes plus the column solids it built, merged
    /// after the loop.
    /// </summary>
    public class CutFillData
    {
        public double Cut;
        public double Fill;
        public List<Mesh> CutMeshes = new List<Mesh>();
        public List<Mesh> FillMeshes = new List<Mesh>();
    }
    public class CalculateCutFill : Command
    {
        // Singleton Access
        private static CalculateCutFill _instance;
        /// <summary>
        /// Records the instance for the static Instance property.
        /// </summary>
        public CalculateCutFill()
        {
            _instance = this;
        }
        ///<summary>The only instance of this command.</summary>
        public static CalculateCutFill Instance
        { get { return _instance; } }

        public override string EnglishName => "DLGRCalculateCutFill";
        protected override string CommandContextHelpUrl => Language.Strings.CommandContextHelpUrl_CalculateCutFill;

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
                Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
                return Result.Failure;
            }
        }
        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            var existing_layer = doc.Layers.GetExistingTINLayer();
            var existing_off_layer = doc.Layers.GetExistingTINOffLayer();
            var proposed_layer = doc.Layers.GetGeneratedTINLayer();
            var out_cut_volume_layer = doc.Layers.GetGeneratedCutVolumeLayer();
            var out_fill_volume_layer = doc.Layers.GetGeneratedFillVolumeLayer();

            var existing_dtm = new List<GeometryBase>();
            // HiddenObjects is set so hidden terrain meshes still count.
            var ros_existing = doc.Objects.FindByFilter(new ObjectEnumeratorSettings { LayerIndexFilter = existing_layer.Index, ObjectTypeFilter = ObjectType.Mesh, HiddenObjects = true});
            foreach (var ro in ros_existing)
            {
                existing_dtm.Add(ro.Geometry);
            }
            // Meshes on the existing-off layer are treated as part of the existing terrain too.
            var ros_existing_off = doc.Objects.FindByFilter(new ObjectEnumeratorSettings { LayerIndexFilter = existing_off_layer.Index, ObjectTypeFilter = ObjectType.Mesh, HiddenObjects = true});
            foreach (var ro in ros_existing_off)
            {
                existing_dtm.Add(ro.Geometry);
            }

            var proposed_dtm = new List<GeometryBase>();
            var ros_proposed = doc.Objects.FindByFilter(new ObjectEnumeratorSettings { LayerIndexFilter = proposed_layer.Index, ObjectTypeFilter = ObjectType.Mesh, HiddenObjects = true });
            foreach (var ro in ros_proposed)
            {
                proposed_dtm.Add(ro.Geometry);
            }

            // Without both terrains there is nothing to compare, so the user is warned and the
            // command returns Nothing rather than Failure.
            if (proposed_dtm.Count == 0 || existing_dtm.Count == 0)
            {
                Eto.Forms.MessageBox.Show(Language.Strings.NotEnoughInformationForCutAndFillCalculation, Language.Strings.CutFillResults, Eto.Forms.MessageBoxType.Warning);
                return Result.Nothing;
            }

            // Largest sample spacing in model units; the columns are stretched to fit the terrain,
            // e.g. 1100 units wide gives five columns of 220.
            double sample_size = 250;

            double volume_cut, volume_fill;
            Mesh c_mesh, f_mesh;
            CutFill(existing_dtm, proposed_dtm, sample_size, out volume_cut, out volume_fill, out c_mesh, out f_mesh);

            // Apply units scale to volume calculation
            var scale = Math.Pow(RhinoMath.UnitScale(doc.ModelUnitSystem, UnitSystem.Meters), 3);
            // Volumes come out in cubic model units, and scale is the metre factor cubed; e.g.
            // millimetres give 0.001³ = 1e-9, so 2e9 mm³ becomes 2 m³.
            var cut = volume_cut * scale;
            var fill = volume_fill * scale;
            // A positive balance means more fill than cut.
            var balance = fill - cut;

            // Redraw is suspended while old output is deleted and new meshes are added, then
            // turned back on.
            doc.Views.RedrawEnabled = false;
            // Earlier cut and fill solids are removed first, so repeated runs replace output
            // rather than stacking it.
            doc.Objects.DeleteObjectsByLayer(out_cut_volume_layer, true);
            doc.Objects.DeleteObjectsByLayer(out_fill_volume_layer, true);
            var attributes = doc.CreateDefaultAttributes();
            // One attribute object serves both meshes; only the layer index changes between the
            // two adds.
            attributes.UserDictionary.SetTELSAZOObjectIsGenerated(true);

            if (c_mesh != null)
            {
                attributes.LayerIndex = out_cut_volume_layer.Index;
                doc.Objects.AddMesh(c_mesh, attributes);
            }

            if (f_mesh != null)
            {
                attributes.LayerIndex = out_fill_volume_layer.Index;
                doc.Objects.AddMesh(f_mesh, attributes);
            }
            doc.Views.RedrawEnabled = true;

            Eto.Forms.MessageBox.Show($"{Language.Strings.Cut} = {Math.Round(cut, 2)}M3, {Language.Strings.Fill} = {Math.Round(fill, 2)}M3, {Language.Strings.Balance} = {Math.Round(balance, 2)}M3", Language.Strings.CutFillResults, Eto.Forms.MessageBoxType.Information);

            return Result.Success;
        }

        /// <param name="dtm_existing">List of GeometryBases that form the existing terrain.</param>
        /// <param name="dtm_proposed">List of GeometryBases that form the proposed terrain.</param>
        /// <param name="sample_size">The larger the sample size the 'less accurate' the calculation becomes.</param>
        public static void CutFill(List<GeometryBase> dtm_existing, List<GeometryBase> dtm_proposed, double sample_size, out double volume_cut, out double volume_fill, out Mesh cut_mesh, out Mesh fill_mesh)
        {
            // Outputs start at zero and as empty meshes; the column solids are appended to these
            // meshes at the end.
            volume_cut = 0;
            volume_fill = 0;
            cut_mesh = new Mesh();
            fill_mesh = new Mesh();
            // Calculate an max boundingbox that encapsulates both existing and proposed DTMs and union those two together
            var bbx = BoundingBox.Empty;
            // Every input must be a Mesh, because each one is cast to Mesh when it is intersected
            // below.
            foreach (var ge in dtm_existing)
            {
                bbx.Union(ge.GetBoundingBox(true));
            }
            foreach (var gp in dtm_proposed)
            {
                bbx.Union(gp.GetBoundingBox(true));
            }

            // Step counts are rounded up and the cells stretched to fit, so a span smaller than
            // sample_size gets one cell and no remainder strip is left unsampled.
            var x_steps = (int)Math.Ceiling((bbx.Max.X - bbx.Min.X) / sample_size);
            // A zero span gives zero steps, so no columns run and both volumes stay 0. A depth of
            // 100 with a sample size of 250 gives one row 100 deep.
            var y_steps = (int)Math.Ceiling((bbx.Max.Y - bbx.Min.Y) / sample_size);
            var x_size = (bbx.Max.X - bbx.Min.X) / x_steps;
            var y_size = (bbx.Max.Y - bbx.Min.Y) / y_steps;
            // Cell-sized intervals centred on zero, so each column's face is centred on its sample
            // point.
            var x_interval = new Interval(-x_size / 2, x_size / 2);
            var y_interval = new Interval(-y_size / 2, y_size / 2);
            
            var data_bag = new ConcurrentBag<CutFillData>();
            // Runs the x columns in parallel. Each worker gets its own CutFillData from the init
            // lambda, and the body adds every y cell of a column to it. The final lambda puts each
            // worker's data in the concurrent bag. Parallel.For returns only after all workers
            // finish, so the bag is complete when it is read.
            Parallel.For(0, x_steps,
                () => new CutFillData { Cut=0, Fill=0 },
                (int x, ParallelLoopState state, CutFillData data) =>
                {
                    for (var y = 0; y < y_steps; y++)
                    {
                        // The sample point is the cell centre, e.g. column 0 with a cell width of
                        // 220 and Min.X 0 gives x 110. The line runs from the top of the combined
                        // box straight down to its bottom, so it crosses every terrain at that
                        // spot.
                        var te_bp = new Point3d((x + 0.5) * x_size + bbx.Min.X, (y + 0.5) * y_size + bbx.Min.Y, bbx.Max.Z);
                        // This is the top point of the line used to calculate intersections
                        var te_tp = new Point3d(te_bp);
                        te_tp.Z = bbx.Min.Z;
                        // This is the bottom point of the line used to calculate intersections
                        var te_line = new Line(te_bp, te_tp);

                        // Get Intersections for existing and proposed terrain CutFill.
                        var pte = new List<Point3d>();
                        var ppe = new List<Point3d>();

                        foreach (var ge in dtm_existing)
                        {
                            // Hit points are collected from every mesh, so overlapping meshes can
                            // give several hits per terrain.
                            pte.AddRange(Intersection.MeshLine((Mesh)ge, te_line, out _));
                        }
                        foreach (var gp in dtm_proposed)
                        {
                            ppe.AddRange(Intersection.MeshLine((Mesh)gp, te_line, out _));
                        }
                        // Columns outside either terrain's footprint add nothing.
                        if (pte.Count == 0 || ppe.Count == 0)
                        {
                            continue;
                        }

                        // With one hit per terrain, the min and max Z coincide, so a column is
                        // cut, fill or neither; several hits can make it both.
                        var bbx_te = new Point3dList(pte).BoundingBox;
                        var bbx_pe = new Point3dList(ppe).BoundingBox;
                        // Both of these if statements are for calculating the Cut & Fill volumetric mesh
                        if (bbx_te.Min.Z > bbx_pe.Min.Z)
                        {
                            // Existing ground above proposed means cut. E.g. existing at 12 and
                            // proposed at 10 give a height of 2, which with 220 by 200 cells is
                            // about 88000 cubic units.
                            var cut_height = bbx_te.Min.Z - bbx_pe.Min.Z;
                            var plane = new Plane(bbx_te.Min, Vector3d.ZAxis);
                            // A single-face cell centred on the sample point and as large as its
                            // column, offset into a solid whose volume is about area × height.
                            var mesh = Mesh.CreateFromPlane(plane, x_interval, y_interval, 1, 1);
                            // The solidified offset turns the single face into a closed box whose
                            // volume is then measured.
                            mesh = mesh.Offset(cut_height, true);
                            data.Cut += mesh.Volume();
                            data.CutMeshes.Add(mesh);
                        }
                        if (bbx_te.Max.Z < bbx_pe.Max.Z)
                        {
                            // Proposed ground above existing means fill, measured from the highest
                            // existing hit to the highest proposed hit.
                            var fill_height = bbx_pe.Max.Z - bbx_te.Max.Z;
                            var plane = new Plane(bbx_te.Max, Vector3d.ZAxis);
                            var mesh = Mesh.CreateFromPlane(plane, x_interval, y_interval, 1, 1);
                            // The negative distance offsets in the opposite direction along the
                            // face normal from the cut case.
                            mesh = mesh.Offset(-fill_height, true);
                            data.Fill += mesh.Volume();
                            data.FillMeshes.Add(mesh);
                        }
                    }
                    return data;
                },
                // lambda, executes after each thread has completed
                (x) =>
                {
                    data_bag.Add(x);
                });
            var combined_cut_meshes = new List<Mesh>();
            var combined_fill_meshes = new List<Mesh>();
            // Totals and mesh lists are merged in bag order, which is not fixed, so mesh order can
            // differ between runs.
            foreach (var data in data_bag)
            {
                volume_cut += data.Cut;
                volume_fill += data.Fill;
                combined_cut_meshes.AddRange(data.CutMeshes);
                combined_fill_meshes.AddRange(data.FillMeshes);
            }

            // All column solids are appended into one cut mesh and one fill mesh.
            cut_mesh.Append(combined_cut_meshes);
            fill_mesh.Append(combined_fill_meshes);
        }
    }
}
