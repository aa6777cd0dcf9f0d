// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    /// <summary>An extruded profile: a surface like any other here.</summary>
    public class Extrusion : Surface
    {
    }
}
