using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Render;
using TELSAZO.Logging;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade;

namespace BELVOVEX.GradingTools.Commands
{
    [CommandStyle(Style.Hidden)]
    public class CmdPaintTINLegacy : Command
    {
        #region Singleton
        static CmdPaintTINLegacy _instance;
        public static CmdPaintTINLegacy Instance
        {
            get => _instance;
            private set => _instance = value;
        }
        #endregion

        #region Command Overrides
        public override string EnglishName => "DLGRPaintTINLegacy";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // Start a stopwatch
                var sw = Stopwatch.StartNew();

                // Run the command logic
                var cmdResult = CommandLogic(doc, mode);

                // Stop the stopwatch
                sw.Stop();

                // Report back to the user about what happened and how long it took.
                var ts = sw.Elapsed;
                // Milliseconds / 10 gives hundredths, for example 1234 ms shows as "00:00:01.23".
                var elapsedTime = $"{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}.{ts.Milliseconds / 10:00}";
                RhinoApp.WriteLine($"Timer: {elapsedTime}");
                return cmdResult;
            } catch (Exception ex)
            {
                // Log the error and give the user the chance to send feedback
                Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
                return Result.Failure;
            }
        }

        /// <summary>
        /// Logic for New Command
        /// </summary>
        private Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            // Variables
            var gradeSettings = CalviViaPlugIn.Instance.DocumentSettings;

            // Check to see if the "Generated TIN" layer Exists
            if (!doc.Layers.GetGeneratedTINLayerExists())
            {
                return Result.Failure;
            }

            // Get a reference to the generated TIN layer.
            var generatedTINLayer = doc.Layers.GetGeneratedTINLayer();

            // Make sure there are TINS to paint
            var tinsToPaint = doc.Objects.FindByFilter(new ObjectEnumeratorSettings()
            {
                ObjectTypeFilter = ObjectType.Mesh,
                LayerIndexFilter = generatedTINLayer.Index
            });
            // The cast holds because the filter returned only mesh objects.
            var meshObjectsToPaint = Array.ConvertAll(tinsToPaint, item => (MeshObject)item);

            // Grab hatches to paint TIN with (in descending area order)
            var hatchObjs = doc.Objects.FindByFilter(new ObjectEnumeratorSettings()
            {
                ObjectTypeFilter = ObjectType.Hatch,
                HiddenObjects = true,
                DeletedObjects = false,
                VisibleFilter = false,
                ReferenceObjects = true
            });
            // The descending-area order sets which hatch wins for overlapping regions; see the
            // face loop below.
            var hatchObjsDesc = hatchObjs.OrderByDescending(o => AreaMassProperties.Compute(((HatchObject)o).HatchGeometry).Area).ToArray();
            var hatchObjectsToPaintWith = Array.ConvertAll(hatchObjsDesc, item => (HatchObject)item);

            // Check there are TINs to paint
            if (meshObjectsToPaint.Length == 0) return Result.Nothing;

            // Create a dictionary keeping track of reference material ids and their local counterpart ids
            var mat_id_dict = new Dictionary<Guid, Guid>();

            // Loop through the document render materials to populate the dictionary
            foreach (var mat in doc.RenderMaterials)
            {
                if (mat.IsReference())
                {
                    // Reference materials start as Guid.Empty, which leaves their faces unpainted
                    // until a reference hatch below maps them to a local material.
                    mat_id_dict.Add(mat.Id, Guid.Empty);
                }
                else
                {
                    mat_id_dict.Add(mat.Id, mat.Id);
                }
            }

            // Check reference hatches for inheriting layers which need to be added to the doc and their materials
            foreach(var hatch in hatchObjectsToPaintWith)
            {
                if (hatch.IsReference)
                {
                    var hatch_layer = doc.Layers[hatch.Attributes.LayerIndex];
                    if(hatch_layer.RenderMaterial != null)
                    {
                        var mat = hatch_layer.RenderMaterial;
                        var mat_name = mat.Name;
                        var index = mat_name.LastIndexOf(':');

                        if (index != -1)
                        {
                            // A reference material name such as "Site: Grass" gives the local name
                            // "Grass", taken after the last colon with leading spaces trimmed.
                            var mat_local_name = mat_name.Substring(index + 1).TrimStart();

                            var mat_local_id = Guid.Empty;
                            foreach (var local_mat in doc.RenderMaterials)
                            {
                                // If several local materials share the name, the last one found is
                                // used.
                                if (!local_mat.IsReference() && local_mat.Name == mat_local_name)
                                {
                                    mat_local_id = local_mat.Id;
                                }
                            }

                            // With no local match, the reference material is copied under the
                            // local name, so the painted meshes use a material that belongs to
                            // this document.
                            if(mat_local_id == Guid.Empty)
                            {
                                var new_mat = (RenderMaterial)hatch_layer.RenderMaterial.MakeCopy();
                                new_mat.Name = mat_local_name;
                                // The copy is ended before it is added, so the document receives
                                // the renamed material.
                                new_mat.EndChange();
                                doc.RenderMaterials.Add(new_mat);

                                mat_id_dict[hatch_layer.RenderMaterial.Id] = new_mat.Id;
                            }
                            else
                            {
                                mat_id_dict[hatch_layer.RenderMaterial.Id] = mat_local_id;
                            }
                        }
                        else
                        {
                            // Overwrites empty GUID set from earlier so we know that this reference material doesn't need any special consideration
                           mat_id_dict[hatch_layer.RenderMaterial.Id] = hatch_layer.RenderMaterial.Id;
                        }
                    }
                }
            }


            // Here the magic begins!
            foreach (var mo in meshObjectsToPaint)
            {
                var faces_materials = new Guid[mo.MeshGeometry.Faces.Count];

                // For Each Hatch, we take the hatch object and assign a material to it from the hatch layer.
                // If the TIN face lands within the hatch exterior curves, we check that it isn't in the interior curves.
                foreach (var hatch in hatchObjectsToPaintWith)
                {
                    var outlines = hatch.HatchGeometry.Get3dCurves(true);
                    var holes = hatch.HatchGeometry.Get3dCurves(false);
                    var hatch_layer = doc.Layers[hatch.Attributes.LayerIndex];
                    var mat_id = hatch_layer.RenderMaterial == null ? Guid.Empty : mat_id_dict[hatch_layer.RenderMaterial.Id];

                    // Only faces still holding Guid.Empty are tested, so a face keeps the first
                    // material it gets. Hatches run largest area first, so where hatches overlap
                    // the larger one wins. A face left in a hole, or under a hatch whose layer has
                    // no material, stays Guid.Empty and can still be taken by a later, smaller
                    // hatch. Each parallel task writes only its own index i.
                    Parallel.ForEach((from x in faces_materials.Select((id, index) => new { Guid = id, Index = index }) where x.Guid == Guid.Empty select x.Index).ToArray(), i => {
                        for (int j = 0; j < outlines.Length; j++)
                        {
                            var outline = outlines[j];
                            var face_center = mo.MeshGeometry.Faces.GetFaceCenter(i);
                            // Containment is tested in plan on world XY, so face and curve
                            // elevations are ignored. A centre lying on the curve within tolerance
                            // does not count as inside.
                            if(outline.Contains(face_center, Plane.WorldXY, doc.ModelAbsoluteTolerance) == PointContainment.Inside)
                            {
                                faces_materials[i] = mat_id;

                                // A hole clears the material just set by this outline, and the
                                // face stays open for the remaining hatches.
                                foreach (var hole in holes)
                                {
                                    if (hole.Contains(face_center, Plane.WorldXY, doc.ModelAbsoluteTolerance) == PointContainment.Inside)
                                    {
                                        faces_materials[i] = Guid.Empty;
                                        break;
                                    }
                                }
                            }
                        }
                    });
                }

                // Now we just need to split the mesh into segments with common materials
                foreach (var rmid in faces_materials.Select(m => m).Distinct())
                {
                    var material_faces_indices = (from x in faces_materials.Select((id, index) => new { Guid = id, Index = index }) where x.Guid == rmid select x.Index).ToArray();

                    // Check that there are faces to split
                    if (material_faces_indices.Length == 0) continue;
                    
                    // Get the Render Material
                    var mat = doc.RenderMaterials.Where(rm => rm.Id == rmid).SingleOrDefault();

                    // Split the face off into a new mesh...
                    var meshToAdd = mo.MeshGeometry.DuplicateMesh().Faces.ExtractFaces(material_faces_indices);

                    // Set the layers and materials...
                    var attributes = doc.CreateDefaultAttributes(generatedTINLayer, true);

                    // Only set the attributes rendermaterial and materialsource if there is a valid reference material
                    if (mat != null)
                    {
                        attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                        attributes.RenderMaterial = mat;
                    }

                    // Add the mesh segment back to the document
                    doc.Objects.AddMesh(meshToAdd, attributes);
                }
            }
            

            //Delete the old meshes
            foreach (var mo in meshObjectsToPaint)
            {
                doc.Objects.Delete(mo, true);
            }

            doc.Views.ActiveView.Redraw();
            return Result.Success;
        }
        #endregion
    }
}
