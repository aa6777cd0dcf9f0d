// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    /// <summary>Settings for meshing breps; the stand-in's breps carry their mesh, so none is needed.</summary>
    public class MeshingParameters
    {
        public static MeshingParameters Default => new MeshingParameters();
    }
}
