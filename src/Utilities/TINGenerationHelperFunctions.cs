using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

// ReSharper disable ArrangeThisQualifier
// ReSharper disable once CheckNamespace

namespace TELSAZO.Grade.Utilities;

/// <summary>
/// Intersection helpers for curves flattened onto a plane.
/// </summary>
internal static class TINGenerationHelperFunctions
{
	/// <summary>
	/// Determines the intersection points of a given set of curves projected
	/// and subsequently orientated to the reference plane provided.
	/// </summary>
	/// <param name="curves">The input curves to check for planar curve intersections.</param>
	/// <param name="plane">The plane to which the input curves are projected.</param>
	/// <param name="source_intersection_points">The points of intersection in the original coordinate space.</param>
	/// <param name="tolerance">The tolerance for determining intersections; defaults to 0.001.</param>
	/// <returns>True if intersections are found; otherwise, false.</returns>
	internal static bool HasPlanarCurveIntersections(Curve[] curves, Plane plane,
		out List<Point3d> source_intersection_points, double tolerance = 0.001)
	{
		var local_intersection_points = new List<Point3d>();
		// This negated normal is not used below; the lifting line uses plane.Normal.
		Vector3d normal = -plane.Normal;
		normal.Unitize();

		// Project curves to the provided plane
		var planarized_curves = new List<Curve>();
		// Curves that fail to duplicate, fail to project or come out invalid are dropped without
		// error.
		foreach (Curve orig_crv in curves)
		{
			Curve project_curve = orig_crv.DuplicateCurve();
			if (project_curve == null)
			{
				continue;
			}

			project_curve = Curve.ProjectToPlane(project_curve, plane);
			if (project_curve == null)
			{
				continue;
			}

			if (project_curve.IsValid)
			{
				planarized_curves.Add(project_curve);
			}
		}

		// Find the intersections between the curves in object space
		for (var i = 0; i < planarized_curves.Count; i++)
		{
			Curve curve_a = planarized_curves[i];

			if (curve_a == null)
			{
				continue;
			}

			// Self-intersections count too, so a single looping curve gives a result.
			CurveIntersections se = Intersection.CurveSelf(curve_a, tolerance);
			if (se is { Count: > 0 })
			{
				foreach (IntersectionEvent sp in se)
				{
					var point = curve_a.PointAt(sp.ParameterA);
					local_intersection_points.Add(point);
				}
			}

			// Starting j at i + 1 tests each pair once.
			for (int j = i + 1; j < planarized_curves.Count; j++)
			{
				Curve curve_b = planarized_curves[j];

				if (curve_b == null)
				{
					continue;
				}

				CurveIntersections ss = Intersection.CurveCurve(curve_a, curve_b, tolerance, tolerance);
				if (ss is { Count: > 0 })
				{
					foreach (IntersectionEvent p in ss)
					{
						var point = curve_a.PointAt(p.ParameterA);
						local_intersection_points.Add(point);
					}
				}
			}
		}

		// Convert the intersection points to world space
		source_intersection_points = new List<Point3d>();
		// Lifts each planar hit back onto the original curves along a line through it in the
		// plane's normal direction. A source curve that meets that line elsewhere adds a point
		// there too.
		foreach (Point3d point_in_object_space in local_intersection_points)
		{
			foreach (Curve source_curve in curves)
			{
				CurveIntersections ssx = Intersection.CurveLine(source_curve,
					new Line(point_in_object_space, point_in_object_space + plane.Normal), tolerance, tolerance);
				if (ssx == null)
				{
					continue;
				}

				foreach (IntersectionEvent source_point in ssx)
				{
					var point_in_local_plane = source_curve.PointAt(source_point.ParameterA);
					// Contains uses exact Point3d equality, so points differing by rounding are
					// all kept.
					if (!source_intersection_points.Contains(point_in_local_plane))
					{
						source_intersection_points.Add(point_in_local_plane);
					}
				}
			}
		}

		// Return whether there were any intersections found
		return source_intersection_points.Count > 0;
	}

	internal static bool HasPlanarCurveIntersections(Polyline[] polylines, Plane plane,
		out List<Point3d> source_intersection_points, double tolerance = 0.001)
	{
		// An empty array gives no curves, so the result is false with an empty list.
		return HasPlanarCurveIntersections(
			Array.ConvertAll(polylines, x => (Curve)x.ToNurbsCurve()),
			plane,
			out source_intersection_points,
			tolerance
		);
	}
}
