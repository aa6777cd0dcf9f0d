// Part of the stand-in for the Rhino host: a mesh object.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class MeshObject : RhinoObject
    {
        internal MeshObject() { }
        public override ObjectType ObjectType => ObjectType.Mesh;
        public Mesh MeshGeometry => (Mesh)Geometry;
    }
}
