/*
 * Resolves the document layers the grading tools draw on, creating any that are missing. Layer
 * names come from the plugin's document settings, and each named getter passes its name to
 * FindOrCreateWithDefaults. That method walks the path from the root down, reusing existing
 * layers, copying matching layers from the plugin's template cache, or creating plain ones and
 * applying the stored colour, lock, visibility and plot weight to the requested leaf.
 * PopulateDefaultLayers and EstablishLayers create whole sets up front, the Exists checks look
 * without creating, and GetGeometryIncludingReferenced gathers objects from a layer and from
 * reference layers that mirror its path.
 */
using TELSAZO.Grade.Data;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using System.ComponentModel.Design;
using Rhino.Commands;
using Eto.Forms;
using Rhino.Input.Custom;

namespace TELSAZO.Grade.Extensions
{
    public static class LayerTable_ExtensionMethods
    {
        /// <summary>
        /// Creates each layer listed in the document layer lookup; layers that already exist are
        /// returned untouched, so calling this again only adds missing ones.
        /// </summary>
        public static void PopulateDefaultLayers(this LayerTable table)
        {
            var kvps = ArchivableDictionary_ExtensionMethods.GetDocumentLayerLookup(CalviViaPlugIn.Instance.DocumentSettings).ToList();

            // Sorting by full path puts a parent such as A before A::B, because a prefix sorts
            // first. Missing parents are created anyway, so the sort mainly fixes the order in
            // which layers are added.
            kvps.Sort((a, b) => a.Key.CompareTo(b.Key));

            foreach (var kvp in kvps)
            {
                FindOrCreateWithDefaults(table, kvp.Key);
            }
        }

        /// <summary>
        /// Returns the layer with the given full path, creating it and any missing ancestors.
        /// Layers that already exist are returned without changing their settings.
        /// </summary>
        private static Layer FindOrCreateWithDefaults(this LayerTable table, string layer_name)
        {
            var doc = table.Document;
            // -1 is the value FindByFullPath returns when no layer has this path.
            var last_layer_index = table.FindByFullPath(layer_name, -1);

            if (last_layer_index != -1)
            {
                return table[last_layer_index];
            }

            // The template cache is copied to an array once, so the loop below works on a fixed
            // snapshot.
            var template_layers = CalviViaPlugIn.Instance.TemplateCacheLayers.ToArray();

            // Builds the chain of paths from the leaf upward: A::B::C gives A::B::C, A::B, A.
            // GetParentName returns an empty value at the root, which ends the loop. The reversal
            // then puts A first, so parents exist before their children.
            var layer_path_names = new List<string>();
            // Only the requested path is trimmed; parent paths are derived from the trimmed value.
            var current_path = layer_name.Trim();
            layer_path_names.Add(current_path);
            do
            {
                current_path = Layer.GetParentName(current_path);
                if (!string.IsNullOrEmpty(current_path))
                {
                    layer_path_names.Add(current_path);
                }
            } while (!string.IsNullOrEmpty(current_path));

            layer_path_names.Reverse();

            // Redraw stays off while layers are added and is set back as the caller had it before
            // returning.
            var redraw_enabled = table.Document.Views.RedrawEnabled;
            table.Document.Views.RedrawEnabled = false;

            // parent_layer holds the layer resolved in the previous iteration, so each new layer
            // is attached under the one just found or created. It starts null for the root.
            Layer parent_layer = null;
            Layer good_layer = null;

            foreach (var path in layer_path_names)
            {
                // Reset so that a template match from an earlier level is not taken as a match at
                // this level.
                good_layer = null;
                var name = Layer.GetLeafName(path);
                var parent_path = Layer.GetParentName(path);

                // Each level is looked up on its own, so existing ancestors are reused and only
                // the missing tail of the path is created.
                var layer_index = table.FindByFullPath(path, -1);
                if (layer_index == -1)
                {
                    //try template layer
                    if (template_layers != null && template_layers.Length > 0)
                    {
                        foreach (var layer in template_layers)
                        {
                            // Matches on full path. table.Add copies the template layer into the
                            // document and returns its index, which is then used to fetch the
                            // document's copy.
                            if (layer.FullPath == path)
                            {
                                good_layer = table[table.Add(layer)];
                                // The template layer's linetype index is looked up in the cached
                                // linetypes.
                                var linetype = doc.Linetypes.FindOrCreateByCachedIndex(layer.LinetypeIndex);
                                // If no live cached linetype has that index, the layer keeps the
                                // linetype index it was added with.
                                if (linetype != null)
                                {
                                    good_layer.LinetypeIndex = linetype.Index;
                                }
                            }
                        }
                    }

                    // No template layer matched, so a plain layer is built with only the leaf
                    // name.
                    if (good_layer == null)
                    {
                        // Read here to get the colour, lock, visibility and plot weight to apply.
                        var layer_settings = ArchivableDictionary_ExtensionMethods.GetDocumentLayerLookup(CalviViaPlugIn.Instance.DocumentSettings);

                        var temp_layer = new Layer
                        {
                            Name = name
                        };

                        if (parent_layer != null)
                        {
                            temp_layer.ParentLayerId = parent_layer.Id;
                        }

                        good_layer = table[table.Add(temp_layer)];
                        // Stored settings are applied only to the requested leaf, and only when
                        // its new full path equals layer_name exactly. Intermediate parents
                        // created here keep default settings, and layers copied from the template
                        // keep the template's settings.
                        if (layer_name == good_layer.FullPath && layer_settings.ContainsKey(layer_name))
                        {
                            var ls = layer_settings[layer_name];

                            good_layer.IsLocked = ls.Locked;
                            good_layer.Color = ls.Color;
                            good_layer.PlotWeight = ls.PlotWeight;
                            good_layer.IsVisible = ls.Visible;

                            // Lock and visibility are also recorded as persistent states, which
                            // Rhino uses for this layer when its parent's lock or visibility
                            // changes.
                            good_layer.SetPersistentLocking(ls.Locked);
                            good_layer.SetPersistentVisibility(ls.Visible);
                        }
                    }
                    // Also applied to template copies, so a copied layer sits under the parent
                    // resolved in the previous step rather than wherever the template placed it.
                    if (parent_layer != null)
                    {
                        good_layer.ParentLayerId = parent_layer.Id;
                    }
                }
                else
                {
                    // A layer that already exists at this level is used as it is.
                    good_layer = table[layer_index];
                }

                parent_layer = good_layer;

            }

            // Restores the redraw state saved on entry; the early return above never changed it,
            // so it needs no restore.
            table.Document.Views.RedrawEnabled = redraw_enabled;

            // After the loop this is the leaf layer, the last path in the list.
            return good_layer;
        }

        /// <summary>
        /// Each getter below reads one layer name from the document settings and resolves it
        /// through FindOrCreateWithDefaults. Just asking for a layer therefore creates it, and its
        /// parents, when they are missing.
        /// </summary>
        public static Layer GetPaintLayer(this LayerTable table)
        {
            var paint_name = CalviViaPlugIn.Instance.DocumentSettings.GetPaintLayerName();
            
            return table.FindOrCreateWithDefaults(paint_name);
        }


        public static Layer GetSurveyTPZLayer(this LayerTable table)
        {
            var survey_name = CalviViaPlugIn.Instance.DocumentSettings.GetSurveyTPZLayer();

            return table.FindOrCreateWithDefaults(survey_name);
        }

        public static Layer GetSiteBoundaryLayer(this LayerTable table)
        {
            var boundary_name = CalviViaPlugIn.Instance.DocumentSettings.GetSiteBoundaryLayerName();

            return table.FindOrCreateWithDefaults(boundary_name);
        }

        public static Layer GetGeneratedSectionTextLayer(this LayerTable table)
        {
            var viewport_text_name = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionTextLayerName();

            return table.FindOrCreateWithDefaults(viewport_text_name);
        }

        /// <summary>
        /// Reads the same settings name as GetGeneratedSectionSurveyBoundaryLayer, so both methods
        /// return one and the same layer.
        /// </summary>
        public static Layer GetGeneratedSectionSiteBoundaryLayer(this LayerTable table)
        {
            var viewport_survey_boundary = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionSurveyBoundaryLayerName();

            return table.FindOrCreateWithDefaults(viewport_survey_boundary);
        }

        public static Layer GetGeneratedSectionSurveyTPZLayer(this LayerTable table)
        {
            var viewport_survey_tpz = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionSurveyTPZLayerName();

            return table.FindOrCreateWithDefaults(viewport_survey_tpz);
        }

        public static Layer GetGeneratedSectionSurveyBoundaryLayer(this LayerTable table)
        {
            var viewport_survey_boundary = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionSurveyBoundaryLayerName();

            return table.FindOrCreateWithDefaults(viewport_survey_boundary);
        }

        public static Layer GetGeneratedSectionMassLayer(this LayerTable table)
        {
            var viewport_mass_name = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionMassLayerName();

            return table.FindOrCreateWithDefaults(viewport_mass_name);
        }

        public static Layer GetMassLayer(this LayerTable table)
        {
            var mass = CalviViaPlugIn.Instance.DocumentSettings.GetMassLayerName();

            return table.FindOrCreateWithDefaults(mass);
        }
        
        public static Layer GetSeamLayer(this LayerTable table)
        {
            var seam_name = CalviViaPlugIn.Instance.DocumentSettings.GetSeamLayerName();

            return table.FindOrCreateWithDefaults(seam_name);
        }

        public static Layer GetTrimLayer(this LayerTable table)
        {
            var trim_name = CalviViaPlugIn.Instance.DocumentSettings.GetTrimLayerName();

            return table.FindOrCreateWithDefaults(trim_name);
        }

        public static Layer GetGeneratedSectionTickMinorLayer(this LayerTable table)
        {
            var viewport_tick_minor = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionTickMinorLayerName();

            return table.FindOrCreateWithDefaults(viewport_tick_minor);
        }

        public static Layer GetGeneratedSectionTickMajorLayer(this LayerTable table)
        {
           
            var viewport_tick_major = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionTickMajorLayerName();

            return table.FindOrCreateWithDefaults(viewport_tick_major);
        }

        public static Layer GetGeneratedSectionGroundExistingLayer(this LayerTable table)
        {
            var viewport_ground_existing = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionGroundExistingLayerName();

            return table.FindOrCreateWithDefaults(viewport_ground_existing);
        }

        public static Layer GetGeneratedSectionGroundExistingOffLayer(this LayerTable table)
        {
            var viewport_ground_existing = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionGroundExistingOffLayerName();

            return table.FindOrCreateWithDefaults(viewport_ground_existing);
        }

        public static Layer GetGeneratedSectionGroundLayer(this LayerTable table)
        {
            var viewport_ground_new = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionGroundLayerName();

            return table.FindOrCreateWithDefaults(viewport_ground_new);
        }

        public static Layer GetGeneratedSectionMarkerLayer(this LayerTable table)
        {
            var viewport_section_markers = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedSectionMarkerLayerName();

            return table.FindOrCreateWithDefaults(viewport_section_markers);
        }

        public static Layer GetExistingTINOffLayer(this LayerTable table)
        {
            var existing_tin_off = CalviViaPlugIn.Instance.DocumentSettings.GetExistingTINOffLayerName();

            return table.FindOrCreateWithDefaults(existing_tin_off);
        }

        public static Layer GetExistingTINLayer(this LayerTable table)
        {
            var existing_tin = CalviViaPlugIn.Instance.DocumentSettings.GetExistingTINLayerName();
            
            return table.FindOrCreateWithDefaults(existing_tin);
        }

        /// <summary>
        /// Only checks for the layer; unlike GetExistingTINLayer, it never adds the layer as a side
        /// effect.
        /// </summary>
        public static bool GetExistingTINLayerExists(this LayerTable table)
        {
            var existing_tin = CalviViaPlugIn.Instance.DocumentSettings.GetExistingTINLayerName();

            return table.FindByFullPath(existing_tin, -1) == -1 ? false : true;
        }

        public static Layer GetGeneratedFillVolumeLayer(this LayerTable table)
        {
            var gen_fill_volume = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedFillLayerName();

            return table.FindOrCreateWithDefaults(gen_fill_volume);
        }

        public static Layer GetGeneratedCutVolumeLayer(this LayerTable table)
        {
            var gen_cut_volume = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedCutLayerName();
            
            return table.FindOrCreateWithDefaults(gen_cut_volume);
        }

        public static Layer GetBoundaryLayer(this LayerTable table)
        {
            var boundary_name = CalviViaPlugIn.Instance.DocumentSettings.GetBoundaryLayerName();

            return table.FindOrCreateWithDefaults(boundary_name);
        }

        public static Layer GetInnerBoundaryLayer(this LayerTable table)
        {
            var inner_boundary_name = CalviViaPlugIn.Instance.DocumentSettings.GetInnerBoundaryLayerName();

            return table.FindOrCreateWithDefaults(inner_boundary_name);
        }

        public static Layer GetInnerSurfaceLayer(this LayerTable table)
        {
            var inner_surface_name = CalviViaPlugIn.Instance.DocumentSettings.GetInnerSurfaceLayerName();

            return table.FindOrCreateWithDefaults(inner_surface_name);
        }

        public static Layer GetControlLayer(this LayerTable table)
        {
            var control_name = CalviViaPlugIn.Instance.DocumentSettings.GetControlLayerName();

            return table.FindOrCreateWithDefaults(control_name);
        }

        

        public static Layer GetBatterTopLayer(this LayerTable table)
        {
            var batter_top_name = CalviViaPlugIn.Instance.DocumentSettings.GetBatterTopLayerName();

            return table.FindOrCreateWithDefaults(batter_top_name);
        }

        public static Layer GetBatterToeLayer(this LayerTable table)
        {
            var batter_toe_name = CalviViaPlugIn.Instance.DocumentSettings.GetBatterToeLayerName();

            return table.FindOrCreateWithDefaults(batter_toe_name);
        }

        public static Layer GetGeneratedBatterTop2dLayer(this LayerTable table)
        {
            var batter_top_2d_name = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedBatterTop2dLayerName();

            return table.FindOrCreateWithDefaults(batter_top_2d_name);
        }

        public static Layer GetGeneratedBatterToe2dLayer(this LayerTable table)
        {
            var batter_toe_2d_name = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedBatterToe2dLayerName();

            return table.FindOrCreateWithDefaults(batter_toe_2d_name);
        }

        public static Layer GetContourLabelGuideLayer(this LayerTable table)
        {
            var contour_label_guide_name = CalviViaPlugIn.Instance.DocumentSettings.GetContourLabelGuideLayerName();

            return table.FindOrCreateWithDefaults(contour_label_guide_name);
        }

        public static Layer GetGeneratedTINLayer(this LayerTable table)
        {
            var generated_tin = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedTINLayerName();

            return table.FindOrCreateWithDefaults(generated_tin);
        }

        /// <summary>
        /// The same lookup-only check, for the generated TIN layer name.
        /// </summary>
        public static bool GetGeneratedTINLayerExists(this LayerTable table)
        {
            var generated_tin = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedTINLayerName();

            return table.FindByFullPath(generated_tin, -1) == -1 ? false : true;
        }

        public static Layer GetGeneratedContourMinorLayer(this LayerTable table)
        {
            var generated_3d_contour_minor = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedContourMinorLayerName();

            return table.FindOrCreateWithDefaults(generated_3d_contour_minor);
        }

        public static Layer GetGeneratedContourMinor2dLayer(this LayerTable table)
        {
            var generated_2d_contour_minor = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedContourMinor2dLayerName();

            return table.FindOrCreateWithDefaults(generated_2d_contour_minor);
        }

        public static Layer GetGeneratedContourMinor2dLabelLayer(this LayerTable table)
        {
            var generated_2d_contour_label_minor = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedContourMinor2dLabelLayerName();

            return table.FindOrCreateWithDefaults(generated_2d_contour_label_minor);
        }

        public static Layer GetGeneratedContourMajorLayer(this LayerTable table)
        {
            var generated_3d_contour_major = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedContourMajorLayerName();

            return table.FindOrCreateWithDefaults(generated_3d_contour_major);
        }

        public static Layer GetGeneratedContourMajor2dLayer(this LayerTable table)
        {
            var generated_2d_contour_major = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedContourMajor2dLayerName();

            return table.FindOrCreateWithDefaults(generated_2d_contour_major);
        }

        public static Layer GetGeneratedContourMajor2dLabelLayer(this LayerTable table)
        {
            var generated_2d_contour_label_major = CalviViaPlugIn.Instance.DocumentSettings.GetGeneratedContourMajor2dLabelLayerName();

            return table.FindOrCreateWithDefaults(generated_2d_contour_label_major);
        }

        public static Layer GetGradeAnnotationLayer(this LayerTable table)
        {
            var grade_annotation = CalviViaPlugIn.Instance.DocumentSettings.GetGradeAnnotationLayerName();

            return table.FindOrCreateWithDefaults(grade_annotation);
        }

        /// <summary>
        /// Creates the core boundary, surface, batter, contour and annotation layers in one pass.
        /// Section layers and the other named layers are created only when their own getters are
        /// called.
        /// </summary>
        public static void EstablishLayers(this LayerTable table)
        {
            // Each nested FindOrCreateWithDefaults saves and restores redraw, which stays off
            // here, so views are not redrawn between additions.
            table.Document.Views.RedrawEnabled = false;

            //create boundary layer
            table.GetBoundaryLayer();
            table.GetInnerBoundaryLayer();

            //create outer surface and control layers
            table.GetInnerSurfaceLayer();
            table.GetControlLayer();
            table.GetSeamLayer();
            table.GetTrimLayer();

            //create batter layers
            table.GetBatterTopLayer();
            table.GetBatterToeLayer();
            table.GetContourLabelGuideLayer();
            
            //create generated 3d contour layers
            table.GetGeneratedTINLayer();
            table.GetGeneratedContourMinorLayer();
            table.GetGeneratedContourMinor2dLayer();
            table.GetGeneratedContourMinor2dLabelLayer();
            table.GetGeneratedContourMajorLayer();
            table.GetGeneratedContourMajor2dLayer();
            table.GetGeneratedContourMajor2dLabelLayer();
            table.GetGradeAnnotationLayer();
            

            // Redraw is turned on at the end, whatever its state was before the call.
            table.Document.Views.RedrawEnabled = true;
        }

        /// <summary>
        /// Returns the objects on source_layer, followed by those on matching reference layers. A
        /// null source_layer gives an empty array.
        /// </summary>
        public static RhinoObject[] GetGeometryIncludingReferenced(this LayerTable layer_table, Layer source_layer, ObjectEnumeratorSettings filter, bool include_reference_layers)
        {
            // Reference layer paths are compared after their first separator: a layer Ref::A::B
            // matches a source layer whose full path is A::B.
            var separator = "::";

            var objects = new List<RhinoObject>();

            if (source_layer == null)
            {
                return objects.ToArray();
            }

            var layers_to_query = new List<Layer>(){source_layer};

            if (include_reference_layers)
            {
                foreach(var layer in layer_table)
                {
                    if (layer.IsReference)
                    {
                        // IndexOf finds the first separator, so only the leading segment is
                        // stripped.
                        var separator_index = layer.FullPath.IndexOf(separator);
                        if(separator_index != -1)
                        {
                            var suffix_path = layer.FullPath.Substring(separator_index + separator.Length);
                            if (source_layer.FullPath == suffix_path)
                            {
                                layers_to_query.Add(layer);
                            }
                        }
                    }
                }
            }

            // A null filter is replaced by default enumeration settings.
            if(filter == null)
            {
                filter = new ObjectEnumeratorSettings();
            }

            foreach (var candidate_layer in layers_to_query)
            {
                // The filter object is reused, and its LayerIndexFilter is overwritten for each
                // layer. A filter passed in by the caller is left set to the index of the last
                // layer queried.
                filter.LayerIndexFilter = candidate_layer.Index;
                foreach (var obj in layer_table.Document.Objects.FindByFilter(filter))
                {
                    objects.Add(obj);
                }
            }

            return objects.ToArray();
        }



        /// <summary>
        /// Uses default enumeration settings and always includes reference layers.
        /// </summary>
        public static RhinoObject[] GetGeometryIncludingReferenced(this LayerTable layer_table, Layer source_layer)
        {
            var settings = new ObjectEnumeratorSettings();

            return GetGeometryIncludingReferenced(layer_table, source_layer, settings, true);
        }
    }
}
