// Part of the stand-in for the Rhino host: a text dot object.

namespace Rhino.DocObjects
{
    public class TextDotObject : RhinoObject
    {
        internal TextDotObject() { }
        public override ObjectType ObjectType => ObjectType.TextDot;
    }
}
