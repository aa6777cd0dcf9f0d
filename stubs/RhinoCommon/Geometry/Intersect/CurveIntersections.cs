// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry.Intersect
{
    /// <summary>The events of an intersection, in order along curve A.</summary>
    public class CurveIntersections
    {
        readonly List<IntersectionEvent> _events;
        internal CurveIntersections(IEnumerable<IntersectionEvent> events) { _events = new List<IntersectionEvent>(events); }

        public IEnumerator<IntersectionEvent> GetEnumerator() => _events.GetEnumerator();
        public int Count => _events.Count;
    }
}
