/*
 * Paints the generated TIN by hatch layer. It gathers the meshes on the generated-TIN layer and
 * merges them into one cleaned mesh, then asks PaintTINMeshByHatchLayer for a material per face.
 * It replaces the input meshes with one new mesh per material, plus one mesh for the faces left
 * unmapped. A second, hidden command deletes the stored EULA acceptance through LicenceManagement.
 * In both commands RunCommand wraps a private CommandLogic and hands any exception to Logger's
 * support dialog before reporting Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELVOVEX.GradingTools;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using TELSAZO.Grade;
using Rhino;
using System.Drawing;
using TELSAZO.Grade.Extensions;
using Rhino.UI;

namespace BELVOVEX.GradingTools.Commands
{
    public class CmdPaintTIN : Command
    {
        public static CmdPaintTIN Instance{ get; private set; }

        #region Overrides
        public override string EnglishName
        {
            get
            {
                return "DLGRPaintTIN";
            }
        }
        /// <summary>
        /// The finally hides the progress meter on every exit path, including the early returns and
        /// exceptions thrown after CommandLogic has shown it.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            try
            { 
                return CommandLogic(doc, mode); 
            } 
            catch (Exception ex) 
            { 
                TELSAZO.Logging.Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
                return Result.Failure;
            }
            finally 
            {
                Rhino.UI.StatusBar.HideProgressMeter();
            }
        }
        #endregion

        private Result CommandLogic(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            // The property is read and its value discarded; only the access itself is kept.
            _ = CalviViaPlugIn.Instance.DocumentSettings;
            // With no generated TIN layer there is nothing to paint, and this case reports
            // Failure, whereas an empty layer further down reports Nothing.
            if (!doc.Layers.GetGeneratedTINLayerExists())
                return Result.Failure;
            Layer inputLayer = doc.Layers.GetGeneratedTINLayer();
            MeshObject[] inputMeshes = doc.Objects.FindByFilter(new ObjectEnumeratorSettings() { ObjectTypeFilter = ObjectType.Mesh, LayerIndexFilter = inputLayer.Index }).OfType<MeshObject>().ToArray();
            if (inputMeshes.Length == 0)
                return Result.Nothing;
            var hatchObjects = doc.Objects.GetEligiblePaintTINHatchObjects();
            // The meter's upper bound is the hatch count plus the mesh count, so 3 hatches and 2
            // meshes give a range of 1 to 5; no step in this method moves it.
            Rhino.UI.StatusBar.ShowProgressMeter(1, hatchObjects.Length + inputMeshes.Length, TELSAZO.Grade.Language.Strings.PaintingTIN, true, true);

            // Appending every input into one mesh gives the painting a single face index space,
            // which the grouping below relies on.
            Mesh mesh = new Rhino.Geometry.Mesh();
            foreach (Rhino.DocObjects.MeshObject obj in inputMeshes)
                mesh.Append(obj.MeshGeometry);
            // Culling and Compact renumber faces, so they must run before painting; the returned
            // mappings index into this compacted mesh.
            mesh.Faces.CullDegenerateFaces();
            mesh.Vertices.CullUnused();
            mesh.Compact();
            // Every vertex starts white before painting.
            mesh.VertexColors.CreateMonotoneMesh(Color.White);
            // Each entry's MaterialIndex is read by position, so the array is taken to hold one
            // mapping per face of the compacted mesh, in face order. A null or empty result adds
            // nothing and leaves the input meshes in place.
            MeshFaceMaterialMapping[] faceMaterialMappings = mesh.PaintTINMeshByHatchLayer(hatchObjects, tolerance: 10);
            if (faceMaterialMappings == null)
            {
                return Result.Nothing;
            }
            if (faceMaterialMappings.Length == 0)
                return Result.Nothing;
            // Face indices are grouped by material index, and -1 marks a face with no material.
            // For example, materials [2, -1, 2, 5] give {2: [0, 2], 5: [3]} and unmapped [1].
            Dictionary<int, List<int>> materialIndicesUsed = new Dictionary<int, List<int>>();
            List<int> faceIndicesWithoutAMaterial = new List<int>();
            for (int i = 0; i < faceMaterialMappings.Length; i++)
            {
                int materialIndex = faceMaterialMappings[i].MaterialIndex;
                if (materialIndex == -1)
                {
                    faceIndicesWithoutAMaterial.Add(i);
                    continue;
                }
                if(!materialIndicesUsed.ContainsKey(materialIndex))
                    materialIndicesUsed.Add(materialIndex, new List<int>());
                materialIndicesUsed[materialIndex].Add(i);
            }
            // New meshes go on the input layer, and MaterialFromObject makes each one use its own
            // MaterialIndex rather than the layer's material.
            ObjectAttributes attributes = doc.CreateDefaultAttributes(inputLayer, true);
            attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
            foreach (KeyValuePair<int, List<int>> kvp in materialIndicesUsed)
            {
                // ExtractFaces removes the faces from the mesh it is called on, so each group
                // works on a fresh duplicate; this keeps the shared mesh whole and the later
                // groups' indices valid.
                var mesh_with_this_material = mesh.DuplicateMesh().Faces.ExtractFaces(kvp.Value);
                // The one attributes object is reused, and only its MaterialIndex changes from
                // group to group.
                attributes.MaterialIndex = kvp.Key;
                doc.Objects.Add(mesh_with_this_material, attributes);
            }
            if (faceIndicesWithoutAMaterial.Count > 0)
            {
                var meshWithoutAMaterial = mesh.DuplicateMesh();
                meshWithoutAMaterial = meshWithoutAMaterial.Faces.ExtractFaces(faceIndicesWithoutAMaterial);
                // Fresh default attributes keep the unmapped faces from inheriting the
                // MaterialIndex left by the last group.
                attributes = doc.CreateDefaultAttributes(inputLayer, true);
                attributes.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                doc.Objects.Add(meshWithoutAMaterial, attributes);
            }
            // The inputs are deleted only after every replacement mesh has been added, so an
            // earlier return leaves the document untouched.
            foreach (MeshObject obj in inputMeshes)
                doc.Objects.Delete(obj, true);
            Rhino.UI.StatusBar.HideProgressMeter();
            doc.Views.ActiveView.Redraw();
            return Result.Success;
        }
    }

    [CommandStyle(Style.Hidden)]
    public class ResetEULA : Command
    {
        public ResetEULA()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static ResetEULA Instance
        {
            get; private set;
        }

        #region Overrides
        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get
            {
                return "DLGRResetEULA";
            }
        }
        /// <summary>
        /// Unlike the paint command there is no finally here, as this command shows no progress
        /// meter.
        /// </summary>
        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            try { return CommandLogic(doc, mode); } catch (Exception ex)
            {
                TELSAZO.Logging.Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);

                return Result.Failure;
            }
        }

        #endregion
        private Result CommandLogic(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            // With the stored acceptance deleted, the next EnsureUserHasAcceptedEULA call shows
            // the dialog again.
            TELSAZO.Licensing.LicenceManagement.ResetEULAAcceptanceMetadata(this.PlugIn);
            return Result.Success;
        }
    }
}
