// Part of the stand-in for the Rhino host: a point object.

namespace Rhino.DocObjects
{
    public class PointObject : RhinoObject
    {
        internal PointObject() { }
        public override ObjectType ObjectType => ObjectType.Point;
    }
}
