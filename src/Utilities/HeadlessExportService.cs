using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

namespace TELSAZO.Grade.Utilities
{
	public static class HeadlessExportService
	{
		/// <summary>Build a new 3dm and export only the selected layers (optionally their descendants).</summary>
		/// <param name="srcDoc">Source doc (where your selection came from).</param>
		/// <param name="layerFullPaths">Full layer paths selected in the UI (e.g. "Parent::Child").</param>
		/// <param name="exportPath">Where to save the .3dm.</param>
		/// <param name="includeDescendants">If true, also include objects on descendants of the selected layer.</param>
		/// <param name="bakeBlockInstances">If true, blocks are exploded into plain geometry. If false, they’re skipped.</param>
		/// <param name="overwrite">If true, deletes existing file at exportPath first.</param>
		public static Result ExportLayersTo3dm_Headless(
			RhinoDoc srcDoc,
			string exportPath,
			IEnumerable<string> layerFullPaths,
			bool includeDescendants = true,
			bool bakeBlockInstances = true,
			bool overwrite = true,
			Func<string, string> layerPathTranslator = null,
			string template3dmPath = null)
		{
			// Nothing is written when there is no source document or no path; an existing file is
			// kept when overwrite is false, which returns Cancel.
			if (srcDoc == null || string.IsNullOrWhiteSpace(exportPath)) return Result.Failure;

			// Overwrite handling
			if (System.IO.File.Exists(exportPath))
			{
				if (!overwrite) return Result.Cancel;
				try
				{
					var fi = new System.IO.FileInfo(exportPath);
					if (fi.IsReadOnly) fi.IsReadOnly = false;
					System.IO.File.Delete(exportPath);
				}
				catch (Exception ex)
				{
					RhinoApp.WriteLine("Unable to overwrite existing file:\n" + ex.Message);
					return Result.Failure;
				}
			}

			// Resolve selected layer indices
			var selected = ResolveExportLayerIndices(srcDoc, layerFullPaths, includeDescendants);
			// The old file has already been deleted by this point, so a selection that matches no
			// layers still leaves no file at exportPath.
			if (selected.Count == 0) return Result.Nothing;

			// Create fresh headless doc
			using (var dst = RhinoDoc.CreateHeadless(null))
			{
				// Match basics (units/tolerances) to reduce geometry sanity-check weirdness
				dst.ModelUnitSystem = srcDoc.ModelUnitSystem;
				dst.ModelAbsoluteTolerance = srcDoc.ModelAbsoluteTolerance;
				dst.PageUnitSystem = srcDoc.PageUnitSystem;
				dst.PageAbsoluteTolerance = srcDoc.PageAbsoluteTolerance;

				// ---- Optional template layers (copy full nested structure) ----

				File3dm templateFile = null;

				// Map full-path → layer and leaf-name → layer from the template
				Dictionary<string, Layer> templateLayerByPath = null;
				Dictionary<string, Layer> templateLayerByLeaf = null;
				
				// A missing or unreadable template is not fatal; both lookup maps stay null and
				// layers get default or source attributes.
				if (!string.IsNullOrWhiteSpace(template3dmPath) && System.IO.File.Exists(template3dmPath))
					try
					{
						templateFile = File3dm.Read(template3dmPath);
						templateLayerByPath = new Dictionary<string, Layer>(StringComparer.InvariantCultureIgnoreCase);
						templateLayerByLeaf = new Dictionary<string, Layer>(StringComparer.InvariantCultureIgnoreCase);

						for (int i = 0; i < templateFile.AllLayers.Count; i++)
						{
							var l = templateFile.AllLayers.FindIndex(i);
							if (l == null) continue;

							var p = l.FullPath;
							if (string.IsNullOrEmpty(p)) p = l.Name;
							// If two template layers share a leaf name, the later one wins in the
							// leaf map.
							if (!string.IsNullOrEmpty(p)) templateLayerByPath[p] = l;

							var leaf = (p ?? l.Name).Split(new[] { LayerPathSeparator }, StringSplitOptions.None);
							var leafName = leaf.Length > 0 ? leaf[leaf.Length - 1] : l.Name;
							if (!string.IsNullOrEmpty(leafName)) templateLayerByLeaf[leafName] = l;
						}
					}
					catch (Exception ex)
					{
						RhinoApp.WriteLine("Template load failed: " + ex.Message);
					}

				// Pre-create destination layer paths (preserving hierarchy), and also apply template attrs if found
				
				var pathToDstLayerIdx = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

				int exported = 0, skipped = 0;

				foreach (var idx in selected)
				{
					var srcLayer = srcDoc.Layers[idx];

					string targetFullPath = layerPathTranslator != null
						? layerPathTranslator(srcLayer.FullPath)         // caller decides
						: srcLayer.FullPath;                             // default = unchanged
					// The translator may return null to mean the path stays as in the source.
					if (targetFullPath == null) targetFullPath = srcLayer.FullPath;

					int dstLayerIdx = EnsureLayerPathWithAttrs(targetFullPath, srcLayer?.Color, srcLayer?.IsVisible, dst, templateLayerByPath, templateLayerByLeaf, pathToDstLayerIdx);

					// Move geometry from this layer
					var objs = srcDoc.Objects.FindByLayer(srcLayer) ?? Array.Empty<RhinoObject>();
					
					foreach (var obj in objs)
					{
						try
						{
							// Block instances are expanded one level, using only the definition's
							// direct objects; nested instances are copied as they are.
							if (obj.ObjectType == ObjectType.InstanceReference)
							{
								if (!bakeBlockInstances)
								{
									skipped++;
									continue;
								}

								// Explode: duplicate definition geometry with instance transform
								if (!(obj.Geometry is InstanceReferenceGeometry instRef))
								{
									skipped++;
									continue;
								}

								var def = srcDoc.InstanceDefinitions.FindId(instRef.ParentIdefId);
								if (def == null)
								{
									skipped++;
									continue;
								}

								var xform = instRef.Xform;

								foreach (var childId in def.GetObjectIds())
								{
									var child = srcDoc.Objects.Find(childId);
									if (child?.Geometry == null) continue;

									var g = child.Geometry.Duplicate();
									if (!g.Transform(xform)) continue;

									var attrs = child.Attributes?.Duplicate() ?? new ObjectAttributes();
									// Every exploded part goes on the instance's destination
									// layer, whatever layer it had inside the definition.
									attrs.LayerIndex = dstLayerIdx; // keep everything on the installed leaf layer path

									BindAnnotationStyleIfAny(srcDoc, dst, g, attrs);

									if (dst.Objects.Add(g, attrs) != Guid.Empty) exported++; else skipped++;
								}
							}
							else
							{
								// Regular geometry
								var g = obj.Geometry?.Duplicate();
								if (g == null)
								{
									skipped++;
									continue;
								}
								var attrs = obj.Attributes?.Duplicate() ?? new ObjectAttributes();
								attrs.LayerIndex = dstLayerIdx;

								BindAnnotationStyleIfAny(srcDoc, dst, g, attrs);

								if (dst.Objects.Add(g, attrs) != Guid.Empty) exported++; else skipped++;
							}
						}
						catch (Exception ex)
						{
							skipped++;
							RhinoApp.WriteLine($"Skip {obj.Id}: {ex.Message}");
						}
					}
				}

				// The template's layers have all been applied.
				templateFile?.Dispose();

				// Write out
				var opts = new Rhino.FileIO.FileWriteOptions
				{
					IncludeHistory = false,
					SuppressDialogBoxes = true,
					WriteUserData = false
				};

				// The headless document is disposed by the using block even when the write fails.
				if (!dst.Write3dmFile(exportPath, opts))
					return Result.Failure;

				RhinoApp.WriteLine($"Exported {exported} objects (skipped {skipped}) → {exportPath}");
				return Result.Success;
			}
		}

		/// <summary>
		/// Resolve selected nodes (by FULL PATH) to source-doc layer indices.
		/// Optionally includes descendants (exact full-path prefix).
		/// </summary>
		private static HashSet<int> ResolveExportLayerIndices(
			RhinoDoc doc,
			IEnumerable<string> fullPaths,
			bool includeDescendants)
		{
			var selected = new HashSet<int>();
			if (doc == null) return selected;

			foreach (var targetFullPath in fullPaths ?? Enumerable.Empty<string>())
			{
				if (string.IsNullOrWhiteSpace(targetFullPath)) continue;

				// 1) Exact FULL PATH lookup.
				int idx = doc.Layers.FindByFullPath(targetFullPath, -1);

				// 2) Fallback: allow callers to pass just the leaf name if it's unique.
				if (idx < 0)
				{
					// A leaf name counts only when exactly one live layer has it; ambiguous names
					// are reported as not found.
					var leafMatches = Enumerable.Range(0, doc.Layers.Count)
						.Where(i =>
							!doc.Layers[i].IsDeleted &&
							string.Equals(doc.Layers[i].Name, targetFullPath, StringComparison.InvariantCultureIgnoreCase))
						.ToList();

					if (leafMatches.Count == 1) idx = leafMatches[0];
				}

				if (idx >= 0)
				{
					selected.Add(idx);

					if (includeDescendants)
					{
						// descendants = any layer whose full path starts with this full path + separator
						var prefix = doc.Layers[idx].FullPath + LayerPathSeparator;
						for (int i = 0; i < doc.Layers.Count; i++)
						{
							var l = doc.Layers[i];
							if (l.IsDeleted) continue;
							if (l.FullPath.StartsWith(prefix, StringComparison.InvariantCulture))
								selected.Add(i);
						}
					}
				}
				else
				{
					RhinoApp.WriteLine($"⚠️ Layer not found: \"{targetFullPath}\"");
				}
			}

			return selected;
		}

		private static (int dstIndex, DimensionStyle dst) EnsureDimStyleInDoc(
			RhinoDoc dst, RhinoDoc src, Guid srcStyleId)
		{
			if (dst == null || src == null || srcStyleId == Guid.Empty) return (-1, null);

			var srcStyle = src.DimStyles.FindId(srcStyleId);
			if (srcStyle == null) return (-1, null);

			// 1) Prefer GUID match (stable)
			for (int i = 0; i < dst.DimStyles.Count; i++)
			{
				var ds = dst.DimStyles[i];
				// Matching by GUID first means a style that was already copied is reused instead
				// of added again.
				if (ds?.Id == srcStyleId) return (i, dst.DimStyles[i]);
			}

			// 2) Fallback: name match
			for (int i = 0; i < dst.DimStyles.Count; i++)
			{
				if (dst.DimStyles[i]?.Name.Equals(srcStyle.Name, StringComparison.InvariantCultureIgnoreCase) == true)
					return (i, dst.DimStyles[i]);
			}

			// 3) Create (append) a copy
			int added = dst.DimStyles.Add(srcStyle, false);
			// The source style is appended to the destination table, and its new index is what the
			// attributes must point to.
			return (added, dst.DimStyles[added]);
		}

		private static void BindAnnotationStyleIfAny(RhinoDoc srcDoc, RhinoDoc dstDoc, GeometryBase g, ObjectAttributes at)
		{
			if (!(g is AnnotationBase ann)) return;

			// Prefer geometry’s own ID, else attribute (and on 8.2+), else source current
			var srcStyleId = ann.DimensionStyleId;
			// Fallback order is the annotation's own style, then the attribute style, then the
			// source document's current style.
			if (srcStyleId == Guid.Empty)
				srcStyleId = DimensionStyleExportCompatibility.GetAttrDimStyleId(srcDoc, at);
			if (srcStyleId == Guid.Empty)
				srcStyleId = DimensionStyleExportCompatibility.GetCurrentDimStyleId(srcDoc);

			var (dstIdx, dstStyle) = EnsureDimStyleInDoc(dstDoc, srcDoc, srcStyleId);
			if (dstStyle == null) return;

			// Make it current in dst
			dstDoc.DimStyles.SetCurrent(dstStyle.Index, /*quiet*/ true);

			// Force the annotation to DIM STYLE IMPLEMENTATION (normalize), not per-entity look/leader
			ann.DimensionStyleId = dstStyle.Id;

			// Set both pointers to the SAME index (8.2+ & RDK quirk)
			DimensionStyleExportCompatibility.TrySetAttrDimStyleIndex(at, dstIdx);

			// 🔒 Ensure TextEntity has nonzero height (headless sanitize needs this)
			if (g is TextEntity te)
			{
				double h = te.TextHeight;
				// A zero text height falls back to the destination style's height, then to 1.0 in
				// model units.
				if (h <= RhinoMath.ZeroTolerance)
				{
					// Prefer style height, else a sane default
					try { h = dstStyle.TextHeight; } catch { }
					if (h <= RhinoMath.ZeroTolerance) h = 1.0; // document units
					te.TextHeight = h;
				}
			}
		}

		private static readonly string LayerPathSeparator = ModelComponent.NamePathSeparator;

		static int EnsureLayerPathWithAttrs(
			string targetFullPath,
			System.Drawing.Color? leafColor,
			bool? leafVisible,
			RhinoDoc dst,
			Dictionary<string, Layer> templateLayerByPath,
			Dictionary<string, Layer> templateLayerByLeaf,
			Dictionary<string, int> pathToDstLayerIdx)
		{
			// Fast path: already created
			if (pathToDstLayerIdx.TryGetValue(targetFullPath, out var existing))
				return existing;

			var parts = targetFullPath.Split(new[] { LayerPathSeparator }, StringSplitOptions.None);
			Guid parentId = Guid.Empty;
			var accum = new List<string>();
			int lastIdx = -1;

			// Find template leaf layer (optional)
			Layer tmplLeaf = null;
			if (templateLayerByPath != null)
			{
				templateLayerByPath.TryGetValue(targetFullPath, out tmplLeaf);
				if (tmplLeaf == null && parts.Length > 0)
				{
					var leaf = parts[parts.Length - 1];
					templateLayerByLeaf?.TryGetValue(leaf, out tmplLeaf);
				}
			}

			for (int i = 0; i < parts.Length; i++)
			{
				accum.Add(parts[i]);
				// For example, "A::B::C" builds "A", then "A::B", then "A::B::C", and each new
				// layer is parented to the one before it.
				var pathSoFar = string.Join(LayerPathSeparator, accum);

				if (pathToDstLayerIdx.TryGetValue(pathSoFar, out var idx))
				{
					lastIdx = idx;
					parentId = dst.Layers[idx].Id;
					continue;
				}

				// Build a new layer for this segment
				var leaf = new Layer
				{
					Name = parts[i],
					Color = System.Drawing.Color.Black,
					IsVisible = true
				};

				// Apply caller attrs to the leaf passed in
				if (i == parts.Length - 1)
				{
					if (leafColor.HasValue) leaf.Color = leafColor.Value;
					if (leafVisible.HasValue) leaf.IsVisible = leafVisible.Value;

					// If template has this leaf, import its explorer attributes
					if (tmplLeaf != null)
					{
						// draw attrs
						try { leaf.Color = tmplLeaf.Color; } catch { }
						try { leaf.IsVisible = tmplLeaf.IsVisible; } catch { }
						try { leaf.PlotColor = tmplLeaf.PlotColor; } catch { }
						try { leaf.PlotWeight = tmplLeaf.PlotWeight; } catch { }

						// linetype by index (most exporters store index; name lookup is optional)
						try { leaf.LinetypeIndex = tmplLeaf.LinetypeIndex; } catch { }
					}
				}

				if (parentId != Guid.Empty)
					leaf.ParentLayerId = parentId;

				idx = dst.Layers.Add(leaf);
				lastIdx = idx;
				parentId = dst.Layers[idx].Id;
				pathToDstLayerIdx[pathSoFar] = idx;
			}

			return lastIdx;
		}


	}
}
