/*
 * Assigns materials to the faces of a terrain mesh from hatch regions seen in plan, tests faces
 * for degeneracy and turns mesh normals upward. Each painting method builds one mapping per face,
 * indexed by face index and holding the face centre. For each hatch it keeps only unpainted faces
 * whose centre lies inside the hatch's XY bounding box. It then paints a face when its centre is
 * inside an outline curve and inside no hole curve, tested on the WorldXY plane. Once a face holds
 * a material, later hatches skip it. In the sequential method hatch order therefore decides the
 * winner, while in the parallel methods thread timing does.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace TELSAZO.Grade.Extensions
{
    /// <summary>
    /// Extension methods for the <see cref="Mesh"/> type.
    /// </summary>
    public static class Mesh_ExtensionMethods
    {
        public static MeshFaceRenderMaterialMapping[] PaintTINMeshByHatchLayerParallel(
            this Mesh mesh, 
            HatchObject[] hatches,
            ProgressCallback progress = null,
            double tolerance = 10.0)
        {
            // Index i of this array is face i; a null RenderMaterial marks a face no hatch has
            // painted yet.
            var mesh_face_material_mapping = Enumerable
                .Range(0, mesh.Faces.Count)
                .Select(i => new MeshFaceRenderMaterialMapping(mesh.Faces.GetFaceCenter(i), null))
                .ToArray();

            // Each hatch may run on its own thread, all sharing mesh_face_material_mapping, so the
            // progress callback can be invoked concurrently and out of order; i is zero-based, so
            // messages run from "0 of N".
            Parallel.For(0, hatches.Length, i =>
            {
                var hatchObject = hatches[i];

                if (progress != null)
                {
                    progress(1, $"Processing ({i} of {hatches.Length}):{hatchObject.Id}");
                }

                // The material comes from the hatch's layer, not the hatch itself; if it is null,
                // painting writes null and the face stays open to later hatches.
                var rm = hatchObject.Document.Layers[hatchObject.Attributes.LayerIndex].RenderMaterial;

                var hatch = hatchObject.HatchGeometry;

                // Get3dCurves(true) returns the outer boundary loops and Get3dCurves(false) the
                // inner (hole) loops.
                var outlines = hatch.Get3dCurves(true);
                var holes = hatch.Get3dCurves(false);

                // Only X and Y of this box are tested below, so faces at any height are
                // candidates; the fast, non-accurate box may be looser than the hatch, which only
                // widens the prefilter.
                var bbx = hatch.GetBoundingBox(false);


                // Extract face centers within the current hatch object's bounding box
                var mappings_within_current_hatch =
                    mesh_face_material_mapping
                        .Select((o, index) => new { o, index })
                        .Where(p =>
                            (p.o.FaceCentre.X >= bbx.Min.X) && (p.o.FaceCentre.X <= bbx.Max.X) &&
                            (p.o.FaceCentre.Y >= bbx.Min.Y) && (p.o.FaceCentre.Y <= bbx.Max.Y) &&
                            (p.o.RenderMaterial == null)
                        )
                        .Select(p => p.index)
                        .ToArray();


                // Iterate through the candidate face indexes
                foreach (var faceIndex in mappings_within_current_hatch)
                {
                    var mapping = mesh_face_material_mapping[faceIndex];

                    var faceCenter = mapping.FaceCentre;

                    var face_within_an_outline = false;

                    for (var o = 0; o < outlines.Length; o++)
                    {
                        // Contains reports a point within tolerance of the curve as Coincident
                        // rather than Inside, so with the default tolerance of 10 a face centre 5
                        // units from an outline edge is not painted.
                        if (outlines[o].Contains(faceCenter, Plane.WorldXY, tolerance) == PointContainment.Inside)
                        {
                            face_within_an_outline = true;
                            break;
                        }
                    }

                    //
                    // Burn all 'potential matches' and then identify unwanted areas using hole curve...
                    //
                    if (face_within_an_outline == true)
                    {
                        var face_within_a_hole = false;

                        foreach (var h in holes)
                        {
                            // The same tolerance applies here: a centre 5 units from a hole edge
                            // counts as Coincident, not in the hole, so that face is painted.
                            if (h.Contains(faceCenter, Plane.WorldXY, tolerance) == PointContainment.Inside)
                            {
                                face_within_a_hole = true;
                                break;
                            }
                        }

                        if (face_within_a_hole == false)
                        {
                            // Checked again under the lock, so a face painted meanwhile by another
                            // hatch keeps its first material.
                            lock (mesh_face_material_mapping)
                            {
                                if (mesh_face_material_mapping[faceIndex].RenderMaterial == null)
                                    mesh_face_material_mapping[faceIndex].RenderMaterial = rm;
                            }
                        }
                    }
                }
            });

            // Faces that no hatch covered still hold a null RenderMaterial.
            return mesh_face_material_mapping;
        }


        /// <summary>
        /// A face counts as degenerate when A lies within tolerance of both B and C. A quad also
        /// counts when D alone lies within tolerance of A, whatever B and C are. For example, a
        /// triangle with A = B = (0,0,0) and C = (1,0,0) returns false.
        /// </summary>
        public static bool IsFaceDegenerate(this Mesh mesh, int faceIndex, double tolerance = 0.00000001)
        {
            var face = mesh.Faces[faceIndex];
            var pA = mesh.Vertices[face.A];
            var pB = mesh.Vertices[face.B];
            var pC = mesh.Vertices[face.C];

            // Check for A, B, C degeneracy
            if (pA.DistanceTo(pB) < tolerance && pA.DistanceTo(pC) < tolerance) return true;

            if (face.IsQuad)
            {
                var pD = mesh.Vertices[face.D];

                // Check for A, B, C, D degeneracy
                if (pA.DistanceTo(pD) < tolerance) return true;
            }

            return false;
        }




        /// <summary>
        /// Paints the mesh faces with the render material of the layer of each hatch whose outlines
        /// contain the face centre, processing the hatches in parallel.
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="hatches"></param>
        /// <param name="progress"></param>
        /// <param name="tolerance"></param>
        public static MeshFaceRenderMaterialMapping[] PaintTINMeshByHatchLayer_OPTIMISED(
            this Mesh mesh,
            HatchObject[] hatches,
            ProgressCallback progress = null,
            double tolerance = 10.0)
        {
            // As in PaintTINMeshByHatchLayerParallel, entry i is face i and null means unpainted.
            var meshFaceMaterialMapping = Enumerable.Range(0, mesh.Faces.Count).Select(i => new MeshFaceRenderMaterialMapping(mesh.Faces.GetFaceCenter(i), null)).ToArray();

            // The layer material, bounding box and curves of every hatch are computed once on the
            // calling thread, so the parallel loop only reads prepared data.
            var preparedHatchObjects = hatches
                .Select((hatchObject, index) => new { 
                    hatchObject, 
                    index, 
                    rm = hatchObject.Document.Layers[hatchObject.Attributes.LayerIndex].RenderMaterial, 
                    bbx = hatchObject.HatchGeometry.GetBoundingBox(false),
                    outlines = hatchObject.HatchGeometry.Get3dCurves(true), 
                    holes = hatchObject.HatchGeometry.Get3dCurves(false)
                })
                .ToArray();


            Parallel.ForEach(preparedHatchObjects, hatch =>
            {
                // Uses index + 1, so messages run from "1 of N"; like Parallel.For, this may be
                // invoked from several threads at once.
                progress?.Invoke(1, $"Processing ({hatch.index + 1} of {hatches.Length}): {hatch.hatchObject.Id}");


                // Iterate through the candidate face indexes
                foreach (var faceIndex in meshFaceMaterialMapping
                    .Select((mapping, faceIndex) => new { mapping, faceIndex })
                    .Where(p => (p.mapping.RenderMaterial == null) &&
                        (p.mapping.FaceCentre.X >= hatch.bbx.Min.X) && (p.mapping.FaceCentre.X <= hatch.bbx.Max.X) &&
                        (p.mapping.FaceCentre.Y >= hatch.bbx.Min.Y) && (p.mapping.FaceCentre.Y <= hatch.bbx.Max.Y))
                    .Select(p => p.faceIndex)
                    .ToArray())
                {
                    var faceCenter = meshFaceMaterialMapping[faceIndex].FaceCentre;


                    // Any stops at the first outline that contains the centre, and the hole test
                    // runs only when an outline matched, which is the same rule as the explicit
                    // loops in PaintTINMeshByHatchLayerParallel.
                    if
                    (
                        hatch.outlines.Any(outline => outline.Contains(faceCenter, Plane.WorldXY, tolerance) == PointContainment.Inside) &&
                        hatch.holes.Any(hole => hole.Contains(faceCenter, Plane.WorldXY, tolerance) == PointContainment.Inside) == false
                    )
                    {
                        // Checked again under the lock, as in PaintTINMeshByHatchLayerParallel.
                        lock (meshFaceMaterialMapping)
                        {
                            if (meshFaceMaterialMapping[faceIndex].RenderMaterial == null)
                                meshFaceMaterialMapping[faceIndex].RenderMaterial = hatch.rm;
                        }
                    }
                }
            });

            return meshFaceMaterialMapping;
        }

        /// <summary>
        /// Runs sequentially, so no lock is needed, and returns document material indices rather
        /// than render materials, with -1 marking an unpainted face.
        /// </summary>
        public static MeshFaceMaterialMapping[] PaintTINMeshByHatchLayer(
            this Mesh mesh, 
            HatchObject[] hatches,
            ProgressCallback progress = null,
            double tolerance = 10.0)
        {
            // Returns null, not an empty array, when there are no hatches, so callers must check
            // for null.
            if (hatches.Length == 0)
            {
                // Our PaintTINByHatchLayer (above) code will screw this all up if we pass it no hatches..
                return null;
            }

            // Every hatch's layer and material is looked up in the first hatch's document.
            var doc = hatches[0].Document;

            // Reset all the material mappings back to -1
            var meshFaceMaterialMapping = Enumerable
                .Range(0, mesh.Faces.Count)
                .Select(i => new MeshFaceMaterialMapping(mesh.Faces.GetFaceCenter(i), -1))
                .ToArray();

            // Iterate through the objects once (as this seems faster than doing a single iteration of 
            // each face for each hatch below)
            for (var i = 0; i < hatches.Length; i++)
            {
                var hatchObject = hatches[i];

                if (progress != null)
                {
                    progress(1, $"Processing ({i} of {hatches.Length}):{hatchObject.Id}");
                }

                // Unlike the parallel methods, the layer is looked up in doc rather than in each
                // hatch's own document.
                var rm = doc.Layers[hatchObject.Attributes.LayerIndex].RenderMaterial;

                var hatch = hatchObject.HatchGeometry;

                var outlines = hatch.Get3dCurves(true);
                var holes = hatch.Get3dCurves(false);


                var bbx = hatch.GetBoundingBox(false);



                // Extract face centers within the current hatch object's bounding box
                var mappings_within_current_hatch =
                    meshFaceMaterialMapping
                        .Select((o, index) => new { o, index })
                        .Where(p =>
                            (p.o.FaceCentre.X >= bbx.Min.X) && (p.o.FaceCentre.X <= bbx.Max.X) &&
                            (p.o.FaceCentre.Y >= bbx.Min.Y) && (p.o.FaceCentre.Y <= bbx.Max.Y) &&
                            (p.o.MaterialIndex == -1)
                        )
                        .Select(p => p.index)
                        .ToArray();


                // Iterate through the candidate face indexes
                foreach (var faceIndex in mappings_within_current_hatch)
                {
                    var mapping = meshFaceMaterialMapping[faceIndex];

                    var faceCenter = mapping.FaceCentre;

                    var face_within_an_outline = false;

                    for (var o = 0; o < outlines.Length; o++)
                    {
                        if (outlines[o].Contains(faceCenter, Plane.WorldXY, tolerance) == PointContainment.Inside)
                        {
                            face_within_an_outline = true;
                            break;
                        }
                    }

                    //
                    // Burn all 'potential matches' and then identify unwanted areas using hole curve...
                    //
                    if (face_within_an_outline == true)
                    {
                        var face_within_a_hole = false;

                        foreach (var h in holes)
                        {
                            if (h.Contains(faceCenter, Plane.WorldXY, tolerance) == PointContainment.Inside)
                            {
                                face_within_a_hole = true;
                                break;
                            }
                        }

                        if (face_within_a_hole == false)
                        {
                            // A linear search of the document's material table runs for every
                            // painted face, matching on the layer render material's id.
                            var material = doc.Materials.FirstOrDefault(mm => mm.RenderMaterialInstanceId == rm.Id);

                            if (material is not null)
                            {
                                meshFaceMaterialMapping[faceIndex].MaterialIndex = material.Index;
                            }
                            else
                            {
                                // With no matching document material the face stays at -1, so a
                                // later hatch covering it can still paint it; otherwise earlier
                                // hatches in the array win.
                                meshFaceMaterialMapping[faceIndex].MaterialIndex = -1;
                            }
                        }
                    }
                }
            }

            return meshFaceMaterialMapping;
        }

        /// <summary>
        /// Before a Mesh is used it should pass through this method to ensure good normals (net overall upwards)
        /// </summary>
        /// <param name="mesh"></param>
        public static void EnsureMeshNormalsAreGenerallyFacingUp(this Mesh mesh)
        {
            // A null mesh is left alone, with no error.
            if (mesh == null)
            {
                return;
            }

            // Face normals are recomputed first, so the average below reflects the current
            // geometry rather than stale normals.
            mesh.RebuildNormals();

            // An empty mesh with no face normals is left as rebuilt, without flipping.
            if (mesh.FaceNormals.Count > 0) // Only really concerned with FaceNormals not vertex ones...
            {
                double faceNormalZAverage = 0;

                foreach (var faceNormal in mesh.FaceNormals)
                {
                    Vector3d faceVector = faceNormal;

                    faceNormalZAverage += faceVector.Z;
                }

                // The mean Z of the unit face normals decides orientation: for faces with Z of
                // 0.9, 0.8 and -1 it is 0.233, so the mesh is kept.
                faceNormalZAverage /= mesh.FaceNormals.Count;

                // Only a strictly positive mean is kept; a mean of exactly 0, as with all-vertical
                // faces, also triggers Flip(true, true, true), which reverses vertex normals, face
                // normals and face orientation together.
                if (faceNormalZAverage > 0)
                {
                    // Most normals point up.. so leave as is...
                    return;
                }
                else
                {
                    // Mesh needs to be flipped to ensure normals are facing up (generally)
                    mesh.Flip(true, true, true);
                }
            }
        }
    }
}
