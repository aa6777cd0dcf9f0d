// Part of the stand-in for the Rhino host: an annotation object (text, leader, dimension).

namespace Rhino.DocObjects
{
    public class AnnotationObjectBase : RhinoObject
    {
        internal AnnotationObjectBase() { }
        public override ObjectType ObjectType => ObjectType.Annotation;
    }
}
