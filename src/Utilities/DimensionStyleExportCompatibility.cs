using System;
using System.Reflection;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

// ReSharper disable once CheckNamespace
// ReSharper disable once ObjectCreationAsStatement
// ReSharper disable once UnusedMember.Local
// ReSharper disable once PossibleNullReferenceException

namespace TELSAZO.Grade.Utilities;

/// <summary>
/// Reflection helpers that read and write dimension-style data through members looked up by name,
/// so the code still runs when a member is absent; every failure yields Guid.Empty, -1 or no change
/// rather than an exception.
/// </summary>
internal class DimensionStyleExportCompatibility
{
	internal static Guid GetAttrDimStyleId(RhinoDoc doc, ObjectAttributes attrs)
	{
		if (doc == null || attrs == null)
		{
			return Guid.Empty;
		}

		try
		{
			// Tries "DimStyleIndex" first, then "DimensionStyleIndex"; if neither exists the
			// method returns Guid.Empty.
			PropertyInfo prop = typeof(ObjectAttributes).GetProperty("DimStyleIndex")
			                    ?? typeof(ObjectAttributes).GetProperty("DimensionStyleIndex");
			if (prop != null)
			{
				object raw = prop.GetValue(attrs);
				switch (raw)
				{
					// Only an int inside the document's style table is accepted; negative or
					// out-of-range values fall through to Guid.Empty.
					case int styleIndex when styleIndex >= 0 && styleIndex < doc.DimStyles.Count:
						return doc.DimStyles[styleIndex].Id;
				}
			}
		}
		catch { /* ignore */ }

		return Guid.Empty;
	}

	internal static void TrySetAttrDimStyleIndex(ObjectAttributes attrs, int styleIndex)
	{
		if (attrs == null)
		{
			return;
		}

		try
		{
			PropertyInfo prop = typeof(ObjectAttributes).GetProperty("DimStyleIndex")
			                    ?? typeof(ObjectAttributes).GetProperty("DimensionStyleIndex");
			if (prop == null)
			{
				return;
			}

			// SetValue throws if the property is read-only or not an int; the empty catch turns
			// that into a silent no-op.
			prop.SetValue(attrs, styleIndex);
		}
		catch { /* ignore */ }
	}

	/// <summary>
	/// Four lookups in order of preference; each runs only if the previous one found nothing, and
	/// an empty style table gives Guid.Empty.
	/// </summary>
	internal static Guid GetCurrentDimStyleId(RhinoDoc doc)
	{
		if (doc == null)
		{
			return Guid.Empty;
		}

		// Best option if available
		try
		{
			object current = doc.DimStyles.GetType().GetProperty("Current")?.GetValue(doc.DimStyles);
			PropertyInfo idProperty = current?.GetType().GetProperty("Id");
			if (idProperty != null)
			{
				// Unboxing throws if Id is not a Guid; the catch then moves on to the next lookup.
				var id = (Guid)idProperty.GetValue(current);
				if (id != Guid.Empty)
				{
					return id;
				}
			}
		}
		catch { }

		// Alternative direct property (some builds)
		try
		{
			PropertyInfo p = doc.DimStyles.GetType().GetProperty("CurrentDimensionStyleId");
			if (p != null)
			{
				object raw = p.GetValue(doc.DimStyles);
				if (raw is Guid id && id != Guid.Empty)
				{
					return id;
				}
			}
		}
		catch { /* ignore */ }

		// Index-based approach when exposed
		try
		{
			PropertyInfo idxProp = doc.DimStyles.GetType().GetProperty("CurrentIndex")
			                       ?? doc.DimStyles.GetType().GetProperty("CurrentDimensionStyleIndex");
			if (idxProp != null)
			{
				object raw = idxProp.GetValue(doc.DimStyles);
				if (raw is int idx && idx >= 0 && idx < doc.DimStyles.Count)
				{
					return doc.DimStyles[idx].Id;
				}
			}
		}
		catch { /* ignore */ }

		// Last resort: try the first available style
		try
		{
			if (doc.DimStyles.Count > 0)
			{
				return doc.DimStyles[0].Id;
			}
		}
		catch { /* ignore */ }

		return Guid.Empty;
	}

	/// <summary>
	/// Returns the style's index in the file, matching by Id first and then by case-insensitive
	/// name, adding it only when neither matches.
	/// </summary>
	internal static (int index, DimensionStyle style) EnsureDimStyle(File3dm f3d, RhinoDoc doc, Guid styleId)
	{
		if (f3d == null || doc == null || styleId == Guid.Empty)
		{
			return (-1, null);
		}

		DimensionStyle src = doc.DimStyles.FindId(styleId);
		if (src == null)
		{
			return (-1, null);
		}

		// 1) Try to find existing style in the exported file by ID
		for (var i = 0; i < f3d.AllDimStyles.Count; i++)
		{
			DimensionStyle ds = f3d.AllDimStyles.FindIndex(i);
			if (ds != null && ds.Id == styleId)
			{
				return (i, ds);
			}
		}

		// 2) Try to find by name
		for (var i = 0; i < f3d.AllDimStyles.Count; i++)
		{
			DimensionStyle ds = f3d.AllDimStyles.FindIndex(i);
			if (ds != null && ds.Name.Equals(src.Name, StringComparison.InvariantCultureIgnoreCase))
			{
				return (i, ds);
			}
		}

		// 3) Not found, add it
		f3d.AllDimStyles.Add(src);
		// Assumes Add appends at the end, so the new style is at Count - 1.
		int newIndex = f3d.AllDimStyles.Count - 1;
		return (newIndex, f3d.AllDimStyles.FindIndex(newIndex));
	}

	/// <summary>
	/// Text height falls back from the entity to the style to 1.0, so the result is always
	/// positive.
	/// </summary>
	internal static double EffectiveTextHeight(TextEntity te, DimensionStyle style)
	{
		// If the TextEntity provides a valid height > 0, return it
		double h = te?.TextHeight ?? 0;
		if (h > RhinoMath.ZeroTolerance)
		{
			return h;
		}

		// Fallback to the DimensionStyle's text height
		h = style?.TextHeight ?? 0;
		if (h > RhinoMath.ZeroTolerance)
		{
			return h;
		}

		// Final safety
		return 1.0;
	}
}
