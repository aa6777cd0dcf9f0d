// Part of the stand-in for the Rhino host: a text object.

namespace Rhino.DocObjects
{
    public class TextObject : AnnotationObjectBase
    {
        internal TextObject() { }
    }
}
