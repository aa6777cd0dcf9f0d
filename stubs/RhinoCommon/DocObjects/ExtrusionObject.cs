// Part of the stand-in for the Rhino host: an extrusion object.

namespace Rhino.DocObjects
{
    public class ExtrusionObject : RhinoObject
    {
        internal ExtrusionObject() { }
        public override ObjectType ObjectType => ObjectType.Extrusion;
    }
}
