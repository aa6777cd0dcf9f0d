using TELSAZO.Grade.Common;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System.Collections.Generic;
using System.Linq;

namespace TELSAZO.Grade.Extensions
{
    internal static class Curve_ExtensionMethods
    {
        /// <summary>
        /// DivideByLength's parameters with the curve's end added when the last one falls short of
        /// it, as when the length is no multiple of the segment; null, for a curve shorter than one
        /// segment, gives its start and end.
        /// </summary>
        public static double[] WithEndParameter(this Curve curve, double[] parameters, double tolerance)
        {
            var result = new List<double>(parameters ?? new[] { curve.Domain.Min });
            if (curve.PointAt(result[^1]).DistanceTo(curve.PointAtEnd) > tolerance)
                result.Add(curve.Domain.Max);
            return result.ToArray();
        }

        /// <summary>
        /// Builds a span list
        /// Breaks out a rational list of points, based on min and max increments, no overlaps, sets list with each one higher than the last.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="tolerance"></param>
        /// <param name="angle_tolerance"></param>
        /// <param name="min_segment_length"></param>
        /// <param name="max_segment_length"></param>
        /// <param name="split_angle_threshold"></param>
        /// <returns></returns>
        public static Point3d[] ExtractRationalPointsOptimised(this Curve curve, double tolerance, double angle_tolerance, double min_segment_length, double max_segment_length, double split_angle_threshold)
        {
            // The HashSet drops duplicate points, but its enumeration order is not guaranteed to
            // follow the curve.
            HashSet<Point3d> pts = new HashSet<Point3d>();
            var closed = curve.IsClosed;
            List<Point3d> points = new List<Point3d>();

            // And remove short segments
            curve.RemoveShortSegments(tolerance);

            // We start by converting the curve to polyline or convert borders to polylines...
            PolylineCurve poly = curve.ToPolyline(tolerance, angle_tolerance, min_segment_length, max_segment_length);

            if (poly == null)
                return pts.ToArray();

            // We check the maximum number of points allowed based on polyline length
            double length = poly.GetLength();

            // A polyline no longer than one minimum segment is returned whole. Closed curves get
            // their start point appended again, because the set removed the duplicate end.
            if (length <= min_segment_length)
            {
                pts.UnionWith(poly.ToPolyline());
                points = pts.ToList();
                if (curve.IsClosed && points[0] != points[^1])
                    points.Add(points[0]);
                return points.ToArray();
            }

            // This is the maximum point budget. For example, a length of 10 with a minimum of 2
            // allows 5 segments.
            int segments = (int)(length / min_segment_length);

            // If the polyline is already within budget it needs no rebuilding.
            if (poly.PointCount <= segments)
            {
                pts.UnionWith(poly.ToPolyline());
                points = pts.ToList();
                if (curve.IsClosed && points[0] != points[^1])
                    points.Add(points[0]);
                return points.ToArray();
            }

            // If our polyline has too many segments, we use the N max segments and replace them

            if (ExplodeAtKinks(curve, split_angle_threshold, tolerance, angle_tolerance, min_segment_length, max_segment_length, out Curve[] parts))
                foreach (Curve c in parts)
                {
                    // Each kink-free piece is rebuilt as a degree-1 curve to fit its own budget,
                    // so the corners between pieces are kept.
                    PolylineCurve pc = c.ToPolyline(tolerance, angle_tolerance, min_segment_length, max_segment_length);
                    if (pc != null)
                    {
                        length = pc.GetLength();
                        segments = (int)(length / min_segment_length);

                        if (pc.PointCount > segments)
                        {
                            // A piece shorter than two minimum lengths is rebuilt as a single span.
                            if (pc.Rebuild(System.Math.Max(segments, 2), 1, true).TryGetPolyline(out Polyline pp))
                                pts.UnionWith(pp);
                        }
                        else
                            pts.UnionWith(pc.ToPolyline());
                    }
                }
            else
                pts.UnionWith(poly.ToPolyline());

            points = pts.ToList();
            // Uses the closure state captured before RemoveShortSegments changed the curve.
            if (closed && points[0] != points[^1])
                points.Add(points[0]);
            return points.ToArray();

        }

        /// <summary>
        /// Builds a span list
        /// Breaks out a rational list of points, based on min and max increments, no overlaps, sets list with each one higher than the last.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="tolerance"></param>
        /// <param name="angle_tolerance"></param>
        /// <param name="min_segment_length"></param>
        /// <param name="max_segment_length"></param>
        /// <param name="split_angle_threshold"></param>
        /// <returns></returns>
        public static Point3d[] ExtractRationalPoints(this Curve curve, double tolerance, double angle_tolerance, double min_segment_length, double max_segment_length, double split_angle_threshold)
        {
            List<Point3d> points = new List<Point3d>();

            // And remove short segments
            curve.RemoveShortSegments(tolerance);

            // We start by converting the curve to polyline or convert borders to polylines...
            PolylineCurve poly = curve.ToPolyline(tolerance, angle_tolerance, min_segment_length, max_segment_length);

            if (poly == null)
                return points.ToArray();

            // We check the maximum number of points allowed based on polyline length
            double poly_length = poly.GetLength();

            // Unlike the optimised version, order and duplicate end points are preserved here and
            // closure is not re-added.
            if (poly.GetLength() <= min_segment_length)
            {
                points.AddRange(poly.ToPolyline());
                return points.ToArray();
            }

            int poly_segments_max = (int)(poly_length / min_segment_length);

            if (poly.PointCount <= poly_segments_max)
            {
                points.AddRange(poly.ToPolyline());
                return points.ToArray();
            }

            // If our polyline has too many segments, we use the N max segments and replace them

            Polyline polyline = new Polyline();

            if (ExplodeAtKinks(curve, split_angle_threshold, tolerance, angle_tolerance, min_segment_length, max_segment_length, out Curve[] curve_parts))
            {
                foreach (Curve c in curve_parts)
                {
                    PolylineCurve pc = c.ToPolyline(tolerance, angle_tolerance, min_segment_length, max_segment_length);
                    if (pc == null)
                        continue;
                    // This assignment is never read; the budget uses the length of pc.
                    poly_length = poly.GetLength();
                    poly_segments_max = (int)(pc.GetLength() / min_segment_length);
                    if (pc.PointCount > poly_segments_max)
                    {
                        // A piece shorter than two minimum lengths is rebuilt as a single span.
                        if (pc.Rebuild(System.Math.Max(poly_segments_max, 2), 1, true).TryGetPolyline(out Polyline pp))
                            polyline.AddRange(pp);
                    }
                    else
                        polyline.AddRange(pc.ToPolyline());
                }
                // Adjacent pieces share their break points, so the near-duplicates are collapsed
                // before Distinct removes any exact repeats left.
                polyline.RemoveNearlyEqualSubsequentPoints(tolerance);
                return polyline.Distinct().ToArray();
            }
            else
                return poly.ToPolyline().Distinct().ToArray(); ;

        }

        /// <summary>
        /// Explode the curve at kinks of the specified angle.
        /// This method divides a curve up based on angle. Lines and Polylines are ok with angles of 0, but Arcs, Curves, etc. must be greater than 0.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="radian">Angle in Radians</param>
        /// <param name="minimum_length"></param>
        /// <param name="maximum_length"></param>
        /// <returns></returns>
        public static bool ExplodeAtKinks(this Curve curve, double radian, double tolerance, double angle_tolerance, double minimum_length, double maximum_length, out Curve[] parts)
        {
            parts = new Curve[0];
            if (curve == null)
                return false;

            // Polylines are split directly; other curves are first approximated with the same
            // sampling limits. The method always reports true unless the curve is null.
            if (curve.TryGetPolyline(out Polyline polyline))
            {
                Polyline[] polylines = polyline.BreakAtAngles(radian);
                parts = new PolylineCurve[polylines.Length];
                for (int i = 0; i < polylines.Length; i++)
                    parts[i] = polylines[i].ToPolylineCurve();
                return true;
            }
            else
            {
                // ToPolyline may return null, which would throw here.
                Polyline[] polylines = curve.ToPolyline(tolerance, angle_tolerance, minimum_length, maximum_length).ToPolyline().BreakAtAngles(radian);
                parts = new PolylineCurve[polylines.Length];
                for (int i = 0; i < polylines.Length; i++)
                    parts[i] = polylines[i].ToPolylineCurve();
                return true;
            }
        }
        /// <summary>
        /// Returns a horizontal frame at the length along the curve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="t"></param>
        /// <param name="frame"></param>
        /// <returns></returns>
        public static Plane HorizontalFrameAt(this Curve curve, double t, out Plane frame)
        {
            // The tangent keeps its Z, so on a sloped curve the X axis is not horizontal despite
            // the name.
            Vector3d vector3D = curve.TangentAt(t);
            Vector3d rhs = Vector3d.CrossProduct(Vector3d.ZAxis, vector3D);
            return (frame = new Plane(curve.PointAt(t), vector3D, rhs));
        }

        /// <summary>
        /// Returns a horizontal frame at the length along the curve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="t"></param>
        /// <param name="frame"></param>
        /// <returns></returns>
        public static Plane PlanarFrameAt(this Curve curve, double t, out Plane frame)
        {
            Vector3d vector3D = curve.TangentAt(t);
            // Dropping Z keeps both frame axes horizontal, so batter rays are rotated about a
            // level axis. A vertical tangent gives a zero vector here.
            vector3D.Z = 0;
            Vector3d rhs = Vector3d.CrossProduct(Vector3d.ZAxis, vector3D);
            return (frame = new Plane(curve.PointAt(t), vector3D, rhs));
        }

        /// <summary>
        /// Splits a composite curve into component curves
        /// </summary>
        /// <param name="curve"></param>
        /// <returns>The segments that compose a Curve</returns>
        private static List<Curve> ExplodeDiscontinuous(this Curve curve)
        {
            List<Curve> curveList = new List<Curve>();
            double max = curve.Domain.T1;
            double t0 = curve.Domain.T0;
            double t1;
            while (curve.GetNextDiscontinuity(Continuity.Gsmooth_continuous, t0, max, out t1))
            {
                Curve curve1 = curve.Trim(t0, t1);
                if (curve1 != null)
                    curveList.Add(curve1);
                t0 = t1;
            }
            if (t0 != max)
            {
                Curve curve1 = curve.Trim(t0, max);
                if (curve1 != null)
                    curveList.Add(curve1);
            }
            return curveList;
        }

        /// <summary>
        /// The curve is flattened at its start elevation, then rebuilt so each vertex rises from
        /// the previous one by the grade applied to their horizontal spacing.
        /// </summary>
        public static Curve Grade(this Curve curve, double grade, double tolerance, double angle_tolerance, double minimum_length, double maximum_length)
        {
            Plane plane = Plane.WorldXY;
            plane.OriginZ = curve.PointAtStart.Z;
            Curve flat = Curve.ProjectToPlane(curve, plane);

            if (flat == null)
                return null;

            // The domain is normalised so callers get parameters from 0 to 1 whichever branch
            // returns.
            flat.Domain = new Interval(0, 1);

            // Getting the horizontal distance or run
            double distance = flat.GetLength();
            Curve result = flat.DuplicateCurve();

            double ledgeElevationDelta;
            // POLYLINE GRADING

            if (result.TryGetPolyline(out Polyline ledgeLine))
            {
                // Polyline can be immediately processed as we know it is a polyline
                Polyline modified_polyline = ledgeLine.Duplicate();
                for (int i = 1; i < modified_polyline.Count(); i++)
                {
                    Point3d ledgePoint = ledgeLine[i];
                    Point3d referencePoint = ledgeLine[i - 1];
                    Point3d modifiedPoint = modified_polyline[i];

                    // Adapting the elevation based on its distance and the previous Z
                    ledgeElevationDelta = GradeCalculator.CalculateElevation(modifiedPoint.DistanceTo(modified_polyline[i - 1]), grade);
                    ledgePoint.Z = referencePoint.Z + ledgeElevationDelta;
                    ledgeLine[i] = ledgePoint;
                }

                // The new horizontal but graded curve is created or returned if its already a polyline
                PolylineCurve polylineFunctionOutput = ledgeLine.ToPolylineCurve();
                polylineFunctionOutput.Domain = new Interval(0, 1);
                return polylineFunctionOutput;
            }

            // NURBS GRADING

            NurbsCurve nurbsCurveHorizontal = result.ToNurbsCurve();
            // Sampling spacing grows with the knot count, so dense NURBS do not produce more
            // points than knots.
            double biggerTolerance = ((result.GetLength() / minimum_length) < nurbsCurveHorizontal.Knots.Count())
                ? result.GetLength() / nurbsCurveHorizontal.Knots.Count()
                : minimum_length;
            // The maximum spacing is never smaller than the minimum spacing passed to ToPolyline.
            double checkFinalTolerance = (biggerTolerance > maximum_length)
                ? biggerTolerance
                : maximum_length;
            // we build the right rational array to get the points for the action with the lowest possible element ratio. We need a polyline


            PolylineCurve ledgeArray = result.ToPolyline(tolerance, angle_tolerance, biggerTolerance, checkFinalTolerance);
            if (ledgeArray == null) return result;

            // ELEVATION CALCULATION WITH GRADE
            // Solving the edge elevations based on distance and grade
            if (ledgeArray.TryGetPolyline(out Polyline ledgeLine2))
            {
                // Only points within the border get shifted, at this point, the new elevation affect the final shape
                Polyline modified_polyline = ledgeLine2.Duplicate();
                for (int i = 1; i < modified_polyline.Count(); i++)
                {
                    Point3d ledgePoint = ledgeLine2[i];
                    Point3d referencePoint = ledgeLine2[i - 1];
                    Point3d modifiedPoint = modified_polyline[i];

                    // Adapting the elevation based on its distance and the previous Z
                    ledgeElevationDelta = GradeCalculator.CalculateElevation(modifiedPoint.DistanceTo(modified_polyline[i - 1]), grade);
                    ledgePoint.Z = referencePoint.Z + ledgeElevationDelta;
                    ledgeLine2[i] = ledgePoint;
                }
                // The new horizontal but graded curve is created or returned if its already a polyline
                PolylineCurve polylineFunctionOutput2 = ledgeLine2.ToPolylineCurve();
                // Rebuilt as a cubic with one control point per vertex (at least the four a cubic
                // needs), so the result is smooth but passes near the graded points rather than
                // exactly through them.
                NurbsCurve finalNurbs = polylineFunctionOutput2.ToNurbsCurve().Rebuild(System.Math.Max(ledgeLine2.Count, 4), 3, true);
                finalNurbs.Domain = new Interval(0, 1);
                return finalNurbs;
            }
            else
                return result;
        }

        /// <summary>
        /// Uses a plane from a curve to calculate the batter position in a mesh
        /// </summary>
        /// <returns>Positions</returns>
        public static bool CalculateBatter(this Curve curve, Mesh mesh, double angle, bool flip, double segment, out Polyline[] cut, out Polyline[] fill)
        {
            cut = new Polyline[0];
            fill = new Polyline[0];
            if (mesh == null)
                return false;

            if (segment <= 0) return false;

            Curve flipped = curve.DuplicateCurve();
            if (flip)
                flipped.Reverse();

            // True includes the start point. Null is returned when the curve is shorter than one
            // segment.
            var divppts = flipped.DivideByLength(segment, true);
            if (divppts == null)
                return false;
            // The end is added when the length is no multiple of the segment.
            divppts = flipped.WithEndParameter(divppts, Rhino.RhinoMath.ZeroTolerance);

            List<Polyline> cutList = new List<Polyline>();
            List<Polyline> fillList = new List<Polyline>();
            List<Point3d> holderCut = new List<Point3d>();
            List<Point3d> holderFill = new List<Point3d>();

            foreach (double t in divppts)
            {
                PlanarFrameAt(flipped, t, out Plane plane);

                Point3d p = plane.Origin;
                Vector3d vector = new Vector3d(plane.YAxis);
                // The horizontal normal is tilted up by the angle for the cut ray and down for the
                // fill ray, in radians.
                vector.Rotate(angle, plane.XAxis);

                Ray3d ray = new Ray3d(p, vector);
                double rayCast = Intersection.MeshRay(mesh, ray);

                // A negative result means no hit. A miss ends the current run, so each polyline is
                // a continuous stretch of hits.
                if (rayCast >= 0)
                {
                    holderCut.Add(p + (vector * rayCast));
                }
                else
                {
                    if (holderCut.Count > 0)
                    {
                        cutList.Add(new Polyline(holderCut));
                        holderCut.Clear();
                    }
                }

                vector = new Vector3d(plane.YAxis);
                vector.Rotate(-angle, plane.XAxis);

                ray = new Ray3d(p, vector);
                rayCast = Intersection.MeshRay(mesh, ray);

                if (rayCast >= 0)
                {
                    holderFill.Add(p + (vector * rayCast));
                }
                else
                {
                    if (holderFill.Count > 0)
                    {
                        fillList.Add(new Polyline(holderFill));
                        holderFill.Clear();
                    }
                }
            }

            // Flush the final runs that reached the end of the curve without a miss.
            if (holderCut.Count > 0)
            {
                cutList.Add(new Polyline(holderCut));
            }

            if (holderFill.Count > 0)
            {
                fillList.Add(new Polyline(holderFill));
            }

            // Points and runs are reversed back to the original direction, for cut and fill
            // alike.
            if (flip)
            {
                cutList.Reverse();
                foreach (Polyline polyline in cutList)
                {
                    polyline.Reverse();
                }

                fillList.Reverse();
                foreach (Polyline polyline in fillList)
                {
                    polyline.Reverse();
                }
            }

            cut = cutList.ToArray();
            fill = fillList.ToArray();

            return true;
        }
    }
}
