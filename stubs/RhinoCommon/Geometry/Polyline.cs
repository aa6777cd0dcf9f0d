// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using Rhino.Collections;

namespace Rhino.Geometry
{
    public class Polyline : Point3dList
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }

        /// <summary>
        /// Valid needs only two points and a positive total length here, so a zero-length segment
        /// or an invalid point still passes, unlike RhinoCommon, which rejects both.
        /// </summary>
        public bool IsValid => Count >= 2 && Length > 0;
        public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
        public int SegmentCount => Math.Max(0, Count - 1);
        public double Length { get { double l = 0; for (int i = 1; i < Count; i++) l += this[i - 1].DistanceTo(this[i]); return l; } }

        public Polyline Duplicate() => new Polyline(this);
        public Line[] GetSegments()
        {
            var lines = new Line[SegmentCount];
            for (int i = 0; i < lines.Length; i++) lines[i] = new Line(this[i], this[i + 1]);
            return lines;
        }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(this);
        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);

        /// <summary>Removes each point that lies within the tolerance of the one before it.</summary>
        public int RemoveNearlyEqualSubsequentPoints(double tolerance)
        {
            int removed = 0;
            for (int i = Count - 1; i > 0; i--)
                if (this[i].DistanceTo(this[i - 1]) <= tolerance) { RemoveAt(i); removed++; }
            return removed;
        }

        /// <summary>Splits the polyline at each inner vertex whose turn exceeds the angle (radians).</summary>
        public Polyline[] BreakAtAngles(double angle)
        {
            var result = new List<Polyline>();
            var current = new Polyline();
            for (int i = 0; i < Count; i++)
            {
                current.Add(this[i]);
                if (i > 0 && i < Count - 1 && Vector3d.VectorAngle(this[i] - this[i - 1], this[i + 1] - this[i]) > angle)
                {
                    result.Add(current);
                    current = new Polyline { this[i] };
                }
            }
            if (current.Count > 1) result.Add(current);
            return result.ToArray();
        }
    }
}
