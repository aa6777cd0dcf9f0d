/*
 * Removes repeated points from polylines in two ways. The overload without a tolerance drops only
 * consecutive points that lie within Rhino's zero tolerance of the last kept point, and it keeps a
 * closing point. The overload with a tolerance drops any point within the given distance of any
 * earlier kept point. It does this with a hash set whose comparer sends every point to the same
 * bucket.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Rhino.Geometry;

namespace TELSAZO.Grade.Extensions
{
    public static class Polyline_ExtensionMethods
    {

        /// <summary>
        /// Null or single-point input is returned unchanged. Example: (0,0,0), (0,0,0), (1,0,0)
        /// gives (0,0,0), (1,0,0).
        /// </summary>
        public static Polyline RemoveDuplicatePoints(this Polyline polyline)
        {
            if(polyline == null || polyline.Count < 2)
            {
                return polyline;
            }

            List<Point3d> points = new List<Point3d>();
            double tolerance = Rhino.RhinoMath.ZeroTolerance;
            bool closed = polyline.IsClosed;
            for (int i = 0; i < polyline.Count; i++)
            {
                if(i > 0)
                {
                    //skip duplicated
                    if(polyline[i].DistanceTo(points.Last()) < tolerance)
                    {
                        // For a closed polyline, the final point is still added when it also
                        // matches the first point, even if it lands on the previous kept point, so
                        // the result keeps its closure.
                        if(!closed || i != polyline.Count - 1)
                        {
                            continue;
                        }
                        else if(closed && polyline[i].DistanceTo(polyline[0]) < tolerance)
                        {
                            points.Add(polyline[i]);
                            continue;
                        }
                        continue;
                    }
                }
            
                points.Add(polyline[i]);
            }

            return new Polyline(points); 
        }

        public static Polyline RemoveDuplicatePoints(this Polyline polyline, double tolerance)
        {
            if (polyline == null)
                throw new ArgumentNullException(nameof(polyline));

            if (tolerance < 0)
                throw new ArgumentOutOfRangeException(nameof(tolerance), "Tolerance must be non-negative.");

            var newPolyline = new Polyline();
            // All hashes collide, so each Add tests the new point against every kept point, and
            // the cost grows with the square of the point count. A closed polyline's last point
            // equals its first, so it is dropped here.
            var seen = new HashSet<Point3d>(new Point3dEqualityComparer(tolerance));

            foreach (var point in polyline)
            {
                if (seen.Add(point))
                {
                    newPolyline.Add(point);
                }
            }

            return newPolyline;
        }

        private class Point3dEqualityComparer : IEqualityComparer<Point3d>
        {
            private readonly double _tolerance;

            public Point3dEqualityComparer(double tolerance)
            {
                _tolerance = tolerance;
            }

            public bool Equals(Point3d x, Point3d y)
            {
                // Compares squared distances to avoid a square root; a tolerance of 0 treats only
                // identical points as equal.
                return x.DistanceToSquared(y) <= _tolerance * _tolerance;
            }

            public int GetHashCode(Point3d obj)
            {
                // points within tolerance must share a hash, so all points are compared by Equals
                return 0;
            }
        }
    }
    
}
