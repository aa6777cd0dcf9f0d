// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>A hatch: a planar region held as its outer loop(s) and the holes in them.</summary>
    public class Hatch : GeometryBase
    {
        List<Curve> _outer = new List<Curve>();
        List<Curve> _inner = new List<Curve>();

        internal Hatch(IEnumerable<Curve> outerLoops, IEnumerable<Curve> holes)
        {
            _outer.AddRange(outerLoops.Select(c => c.DuplicateCurve()));
            _inner.AddRange(holes.Select(c => c.DuplicateCurve()));
        }

        /// <summary>
        /// Hatches from closed planar curves (others are skipped): a loop inside an odd number of
        /// the others is a hole in the loop just around it; every other loop bounds one hatch.
        /// </summary>
        internal static Hatch[] Create(IEnumerable<Curve> closedCurves)
        {
            var loops = closedCurves.Where(c => c != null && c.IsClosed).ToList();
            var depth = new int[loops.Count];
            for (int i = 0; i < loops.Count; i++)
                for (int j = 0; j < loops.Count; j++)
                    if (i != j && Inside(loops[i].Vertices[0], loops[j])) depth[i]++;
            var hatches = new List<Hatch>();
            for (int i = 0; i < loops.Count; i++)
            {
                if (depth[i] % 2 == 1) continue;
                var holes = Enumerable.Range(0, loops.Count).Where(h => depth[h] == depth[i] + 1 && Inside(loops[h].Vertices[0], loops[i])).Select(h => loops[h]);
                hatches.Add(new Hatch(new[] { loops[i] }, holes));
            }
            return hatches.ToArray();
        }

        /// <summary>Hatches bounded by the closed curve, none where it encloses no area (the pattern, rotation and scale are not kept).</summary>
        public static Hatch[] Create(Curve curve, int hatchPatternIndex, double rotationRadians, double scale, double tolerance) =>
            Create(new[] { curve }).Where(h => h.Area > tolerance * tolerance).ToArray();

        /// <summary>Copies of the outer loops (true) or of the holes (false).</summary>
        public Curve[] Get3dCurves(bool outer) => (outer ? _outer : _inner).Select(c => c.DuplicateCurve()).ToArray();

        /// <summary>The outer loops' area less the holes'.</summary>
        internal double Area => _outer.Sum(LoopArea) - _inner.Sum(LoopArea);

        private protected override void CopyInto()
        {
            _outer = _outer.Select(c => c.DuplicateCurve()).ToList();
            _inner = _inner.Select(c => c.DuplicateCurve()).ToList();
        }

        private protected override void ApplyTransform(Transform xform)
        {
            foreach (var c in _outer.Concat(_inner)) c.Transform(xform);
        }

        private protected override IEnumerable<Point3d> BoxPoints() => _outer.Concat(_inner).SelectMany(c => c.Vertices);

        /// <summary>Twice the loop's area vector (Newell's sum): normal to the loop's plane.</summary>
        static Vector3d AreaVector(Curve loop)
        {
            var n = Vector3d.Zero;
            var v = loop.Vertices;
            for (int i = 0; i < v.Count; i++)
            {
                var a = v[i]; var b = v[(i + 1) % v.Count];
                n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            return n;
        }

        static double LoopArea(Curve loop) => AreaVector(loop).Length / 2;

        /// <summary>Whether a point lies inside the loop, judged in the loop's plane (crossing count).</summary>
        static bool Inside(Point3d point, Curve loop)
        {
            var plane = new Plane(loop.Vertices[0], AreaVector(loop));
            var p = plane.ToLocal(point);
            return Curve.PlanSide(loop.Vertices.Select(plane.ToLocal).ToList(), p, 0) > 0;
        }
    }
}
