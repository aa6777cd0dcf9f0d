/*
 * Probes document objects with vertical lines and reports, for each test point, the highest hit at
 * its plan position with an upward normal. Breps and extrusions are first meshed with default
 * parameters, so hits lie on the mesh approximation and not on the exact surface. One bounding box
 * around all the meshes sets where every probe line starts and ends.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Collections.Generic;


namespace TELSAZO.Grade.Common
{
    public partial struct GradeCalculationResult
    {
        /// <summary>
        /// Cuts a vertical line through each test point's XY with the meshes, breps and extrusions
        /// among the objects (curves and nulls are skipped). Each result is the topmost hit with its
        /// face normal turned upward, or Unset where nothing is hit. True when the arrays are filled.
        /// </summary>
        public static bool IntersectObjects(RhinoObject[] robjs, Point3d[] test_points, out Point3d[] intersection_points, out Vector3d[] intersection_normals, double tolerance)
        {
            intersection_points = new Point3d[test_points.Length];
            intersection_normals = new Vector3d[test_points.Length];

            var meshes = new List<Mesh>();
            foreach (var robj in robjs)
            {
                switch (robj?.Geometry)
                {
                    case Mesh mesh:
                        meshes.Add(mesh);
                        break;
                    case Brep brep:
                        meshes.AddRange(Mesh.CreateFromBrep(brep, MeshingParameters.Default));
                        break;
                    case Extrusion extrusion:
                        meshes.AddRange(Mesh.CreateFromBrep(extrusion.ToBrep(), MeshingParameters.Default));
                        break;
                }
            }

            var box = BoundingBox.Empty;
            foreach (var mesh in meshes)
                box.Union(mesh.GetBoundingBox(true));
            // The box is grown by one unit plus the tolerance, so surfaces lying on its top or
            // bottom still cross the line. For example, meshes spanning Z 0 to 10 with tolerance
            // 0.01 give a probe from -1.01 to 11.01. With no meshes, every result stays Unset.
            box.Inflate(1.0 + tolerance);

            for (int i = 0; i < test_points.Length; i++)
            {
                intersection_points[i] = Point3d.Unset;
                intersection_normals[i] = Vector3d.Unset;
                if (!box.IsValid)
                    continue;

                // The test point's own Z is ignored; only its X and Y place the line.
                var line = new Line(new Point3d(test_points[i].X, test_points[i].Y, box.Min.Z), new Point3d(test_points[i].X, test_points[i].Y, box.Max.Z));
                foreach (var mesh in meshes)
                {
                    var hits = Intersection.MeshLine(mesh, line, out int[] faces);
                    if (hits == null)
                        continue;
                    for (int k = 0; k < hits.Length; k++)
                    {
                        // Keeps the highest hit across all meshes; a hit of equal height keeps the
                        // one found first.
                        if (intersection_points[i].IsValid && hits[k].Z <= intersection_points[i].Z)
                            continue;
                        Vector3d normal = mesh.FaceNormals[faces[k]];
                        intersection_points[i] = hits[k];
                        // A downward face normal is negated, so the stored normal's Z is never
                        // below zero.
                        intersection_normals[i] = normal.Z < 0 ? -normal : normal;
                    }
                }
            }
            // Returns true whatever the hits; a miss shows only as Unset in the arrays.
            return true;
        }
    }
}
