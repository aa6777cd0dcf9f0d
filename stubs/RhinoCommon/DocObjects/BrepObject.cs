// Part of the stand-in for the Rhino host: a brep (polysurface) object.

namespace Rhino.DocObjects
{
    public class BrepObject : RhinoObject
    {
        internal BrepObject() { }
        public override ObjectType ObjectType => ObjectType.Brep;
    }
}
