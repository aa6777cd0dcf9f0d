// Part of the stand-in for the Rhino host: a hatch object.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class HatchObject : RhinoObject
    {
        internal HatchObject() { }
        public override ObjectType ObjectType => ObjectType.Hatch;
        public Hatch HatchGeometry => (Hatch)Geometry;
    }
}
