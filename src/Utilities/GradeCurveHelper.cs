/*
 * Samples a centre curve at roughly equal arc-length steps and offsets each sample sideways by
 * half_width along the curve's planar frame Y axis, giving left and right rails. Both rails are
 * always assigned, and stay empty for a null curve, a non-positive width or a failed division.
 */
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.UI;
using TELSAZO.Grade.Extensions;

namespace TELSAZO.Grade.Utilities
{
	internal class GradeCurveHelper
	{
		internal static void BuildOffsetRails(
			Rhino.Geometry.Curve centreLine, double half_width, double segment_length,
			out Polyline left_rail, out Polyline right_rail)
		{
			left_rail = new Polyline();
			right_rail = new Polyline();

			if (centreLine == null || half_width <= 0.0)
			{
				return;
			}

			var nurbs = centreLine.ToNurbsCurve();
			// Passing true also returns the parameter at the curve's start.
			var sample_params = nurbs.DivideByLength(segment_length, true);

			if (sample_params == null || sample_params.Length == 0)
			{
				return;
			}

			foreach (var t in sample_params)
			{
				// Get local plane
				nurbs.PlanarFrameAt(t, out var frame);

				var origin = frame.Origin;
				var normal = frame.YAxis; // Horizontal orientation

				// Left is the +Y side: origin (0,0,0), YAxis (0,1,0), half_width 2 gives left
				// (0,2,0) and right (0,-2,0).
				var left_pt = origin;
				left_pt.Transform(Transform.Translation(normal * half_width));
				left_rail.Add(left_pt);

				var right_pt = origin;
				right_pt.Transform(Transform.Translation(normal * -half_width));
				right_rail.Add(right_pt);
			}
		}
	}
}
