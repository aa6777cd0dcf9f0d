/*
 * Two small value types pair a mesh face centre with the material for that face: one holds a
 * RenderMaterial, the other a material table index.
 */
using TELSAZO.Grade.Data;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;



namespace TELSAZO.Grade.Extensions
{
    public struct MeshFaceRenderMaterialMapping
    {
        /// <summary>
        /// Leaving out render_material gives a null RenderMaterial.
        /// </summary>
        public MeshFaceRenderMaterialMapping(Point3d face_centre, RenderMaterial render_material = null)
        {
            this.RenderMaterial = render_material;
            this.FaceCentre = face_centre;
            
        }

        public RenderMaterial RenderMaterial { get; set; }
        public Point3d FaceCentre { get; set;  }
    }

    /// <summary>
    /// As a struct it is copied on assignment, so changing a property on a copy taken from a list
    /// leaves the stored entry unchanged.
    /// </summary>
    public struct MeshFaceMaterialMapping
    {
        /// <summary>
        /// material_index is -1 when not given.
        /// </summary>
        public MeshFaceMaterialMapping(Point3d face_centre, int material_index = -1)
        {
            this.MaterialIndex = material_index;
            this.FaceCentre = face_centre;

        }

        public int MaterialIndex { get; set; }
        public Point3d FaceCentre { get; set; }
    }
}
