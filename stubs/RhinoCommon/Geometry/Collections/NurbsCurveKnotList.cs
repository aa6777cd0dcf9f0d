// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    /// <summary>The knots of a degree-1 curve are its vertex parameters; inserting one adds a vertex there.</summary>
    public class NurbsCurveKnotList : IEnumerable<double>
    {
        public IEnumerator<double> GetEnumerator() => _curve.Parameters.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        readonly Curve _curve;
        internal NurbsCurveKnotList(Curve curve) { _curve = curve; }


        public bool InsertKnot(double t)
        {
            int i = _curve.SegmentAt(t, out var s);
            if (i < 0 || !_curve.Domain.IncludesParameter(t) || _curve.Parameters.Contains(t)) return false;
            _curve.Vertices.Insert(i + 1, _curve.PointAt(t));
            _curve.Parameters.Insert(i + 1, t);
            return true;
        }
    }
}
