// Part of the stand-in for the Rhino host: a surface object.

namespace Rhino.DocObjects
{
    public class SurfaceObject : RhinoObject
    {
        internal SurfaceObject() { }
        public override ObjectType ObjectType => ObjectType.Surface;
    }
}
