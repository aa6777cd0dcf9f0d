// Part of the stand-in for the Rhino host: a leader object.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class LeaderObject : AnnotationObjectBase
    {
        internal LeaderObject() { }
        public Leader LeaderGeometry => (Leader)Geometry;
    }
}
