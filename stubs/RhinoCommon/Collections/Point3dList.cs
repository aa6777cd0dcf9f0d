// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
    /// <summary>
    /// Holds points; ClosestIndex compares squared distances and gives -1 when the list is empty.
    /// </summary>
    public class Point3dList : RhinoList<Point3d>
    {
        public Point3dList() { }
        public Point3dList(IEnumerable<Point3d> points) : base(points) { }
        public Point3dList(params Point3d[] points) : base(points) { }

        public BoundingBox BoundingBox => new BoundingBox(this);

        public int ClosestIndex(Point3d p)
        {
            int best = -1;
            double d = double.MaxValue;
            for (int i = 0; i < Count; i++)
            {
                double di = this[i].DistanceToSquared(p);
                if (di < d) { d = di; best = i; }
            }
            return best;
        }

        public void SetAllZ(double z)
        {
            for (int i = 0; i < Count; i++) this[i] = new Point3d(this[i].X, this[i].Y, z);
        }
    }
}
