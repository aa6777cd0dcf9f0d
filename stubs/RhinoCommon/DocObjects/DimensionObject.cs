// Part of the stand-in for the Rhino host: a dimension object.

namespace Rhino.DocObjects
{
    public class DimensionObject : AnnotationObjectBase
    {
        internal DimensionObject() { }
    }
}
