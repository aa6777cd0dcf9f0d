// Part of the stand-in for the Rhino host.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class ConstructionPlane
    {
        public Plane Plane { get; set; }
    }
}
