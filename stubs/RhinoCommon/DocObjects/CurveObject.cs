// Part of the stand-in for the Rhino host: a curve object.

namespace Rhino.DocObjects
{
    public class CurveObject : RhinoObject
    {
        internal CurveObject() { }
        public override ObjectType ObjectType => ObjectType.Curve;
    }
}
