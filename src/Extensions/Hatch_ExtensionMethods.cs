/*
 * Finds which faces of a mesh lie inside a hatch when both are seen from above, and returns their
 * indexes. Both methods run the same test. A null mesh, or bounding boxes that do not overlap in
 * XY, gives an empty array. Otherwise each face centre is checked against the hatch's outer curves
 * in the world XY plane and dropped if it also falls inside any inner curve. One method spreads
 * the faces over threads and guards the shared result list with a lock; the other walks them in
 * order.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TELSAZO.Grade.Extensions
{
    public static class Hatch_ExtensionMethods
    {
        /// <summary>
        /// The index order in the result depends on how the parallel loop schedules faces, so
        /// callers that need ascending indexes must sort it.
        /// </summary>
        public static int[] IdentifyContainedMeshFacesParallel(this Hatch hatch, Mesh mesh, double tolerance = 10.0)
        {
            var mesh_face_indexes = new List<int>();

            if (mesh == null)
            {
                return new int[0];
            }

            var mesh_bbox = mesh.GetBoundingBox(false);
            var hatch_bbox = hatch.GetBoundingBox(false);

            // This cheap rejection comes before any per-face work: with no XY overlap, no face
            // centre can be inside the hatch.
            if (!mesh_bbox.OverlapsInXYPlane(hatch_bbox))
            {
                return new int[0];
            }

            // true yields the outer boundary curves and false the hole curves; the loop threads
            // only read these arrays.
            Curve[] outlines = hatch.Get3dCurves(true);
            Curve[] holes = hatch.Get3dCurves(false);
            var srf_count = mesh.Faces.Count;
            
            //check each face to see if it is contained by the outline curves and NOT contained by the hole curves;

            System.Threading.Tasks.Parallel.For(0, srf_count, (i) =>
            {
                // Each face is represented only by its centre, so a face partly inside the hatch
                // counts only if its centre is inside.
                var center = mesh.Faces.GetFaceCenter(i);

                for (int j = 0; j < outlines.Length; j++)
                {
                    // Containment is tested in Plane.WorldXY, so heights are ignored. A centre
                    // within tolerance of the curve is reported as coincident rather than Inside
                    // and is left out, so with the default of 10.0 faces near the edge can be
                    // excluded.
                    if (outlines[j].Contains(center, Plane.WorldXY, tolerance) == PointContainment.Inside)
                    {
                        var is_in_hole = false;
                        foreach (var inner in holes)
                        {
                            if (inner.Contains(center, Plane.WorldXY, tolerance) == PointContainment.Inside)
                            {
                                is_in_hole = true;
                                break;
                            }
                        }

                        if (!is_in_hole)
                        {
                            // List<int> is not thread safe, so every Add from the parallel body
                            // takes this lock.
                            lock (mesh_face_indexes)
                            {
                                mesh_face_indexes.Add(i);
                            }
                        }
                    }
                }
            });

            return mesh_face_indexes.ToArray();

        }

        public static int[] IdentifyContainedMeshFaces(this Hatch hatch, Mesh mesh, double tolerance = 10.0)
        {
            var mesh_face_indexes = new List<int>();

            if( mesh == null)
            {
                return new int[0];
            }

            var mesh_bbox = mesh.GetBoundingBox(false);
            var hatch_bbox = hatch.GetBoundingBox(false);

            if( !mesh_bbox.OverlapsInXYPlane(hatch_bbox))
            {
                return new int[0];
            }

            Curve[] outlines = hatch.Get3dCurves(true);
            Curve[] holes = hatch.Get3dCurves(false);
            var srf_count = mesh.Faces.Count;
            //check each face to see if it is contained by the outline curves and NOT contained by the hole curves;
            for (int i = 0; i < srf_count; i++)
            {
                // Here faces are visited one at a time, so indexes come out in ascending face
                // order.
                var center = mesh.Faces.GetFaceCenter(i);

                for (int j = 0; j < outlines.Length; j++)
                {
                    if (outlines[j].Contains(center, Plane.WorldXY, tolerance) == PointContainment.Inside)
                    {
                        var is_in_hole = false;
                        foreach (var inner in holes)
                        {
                            if (inner.Contains(center, Plane.WorldXY, tolerance) == PointContainment.Inside)
                            {
                                is_in_hole = true;
                                break;
                            }
                        }

                        if (!is_in_hole)
                        {
                            mesh_face_indexes.Add(i);
                        }
                    }
                }

                
            }
            return mesh_face_indexes.ToArray();
        }
    }
}
