/*
 * Applies a TINMappingDefinition to a mesh object as a planar texture mapping on the definition's
 * channel, can force the Rendered display mode, and then commits the changes to the object.
 */
using TELSAZO.Grade.Data;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;

// ReSharper disable AccessToModifiedClosure

// ReSharper disable once CheckNamespace

namespace TELSAZO.Grade.Extensions;

public static class MeshObject_Extensions
{
	public static void ApplyCustomMappingPreset(this MeshObject mobj, TINMappingDefinition custom_mapping,
		bool override_display_mode = true)
	{
		// The mapping spans 0..Width by 0..Height on the plane. The third interval stays fixed at
		// 0..1.
		var mapping = TextureMapping.CreatePlaneMapping(
			custom_mapping.Plane,
			new Interval(0, custom_mapping.Width),
			new Interval(0, custom_mapping.Height),
			new Interval(0, 1));

		mobj.SetTextureMapping(custom_mapping.Channel, mapping);
		if (override_display_mode)
		{
			mobj.Attributes.SetDisplayModeOverride(DisplayModeDescription.GetDisplayMode(DisplayModeDescription
				.RenderedId));
		}

		mobj.CommitChanges();
	}
}
