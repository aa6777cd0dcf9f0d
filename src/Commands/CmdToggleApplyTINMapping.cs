/*
 * Flips the document setting that controls TIN texture mapping and brings the generated TIN meshes
 * into line with it. The new value is saved and printed first. Turning it on applies the stored
 * mapping definition to each mesh on the generated TIN layer, and turning it off removes each
 * mesh's display mode override and commits the change. The views are redrawn at the end so the
 * change shows at once.
 */
using System;
using System.Linq;
using TELSAZO.Grade.Data;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace TELSAZO.Grade.Commands
{
    public class CmdToggleApplyTINMapping : Command
    {
        static CmdToggleApplyTINMapping _instance;
        public CmdToggleApplyTINMapping()
        {
            _instance = this;
        }

        public static CmdToggleApplyTINMapping Instance => _instance;

        public override string EnglishName => "DLGRToggleApplyTINMapping";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
                return Result.Failure;
            try
            {
                return CommandLogic(doc, mode);
            }
            catch (Exception error)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(error, doc);
                return Result.Failure;
            }
        }

        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            // Toggle the setting on and off
            var settings = CalviViaPlugIn.Instance.DocumentSettings;
            // The setting is flipped and saved before the layer check, so the toggle still takes
            // effect when no TIN layer or mapping definition exists.
            var boolValue = !settings.GetApplyTINTextureMapping();
            settings.SetApplyTINTextureMapping(boolValue);
            var onOff = boolValue ? "on" : "off";
            RhinoApp.WriteLine("Apply TIN Texture Mapping is set to " + onOff + ".");

            var generatedTinLayer = doc.Layers.GetGeneratedTINLayer();
            if (generatedTinLayer == null)
            {
                RhinoApp.WriteLine("No generated TIN layer found. No changes made.");
                return Result.Success;
            }

            // Only mesh objects on the generated TIN layer are gathered; other layers and object
            // types are not touched.
            var objects = doc.Objects.FindByFilter(new ObjectEnumeratorSettings
            {
                LayerIndexFilter = generatedTinLayer.Index,
                ObjectTypeFilter = ObjectType.Mesh,
            });
            var meshObjects = Array.ConvertAll(objects, item => item as MeshObject);
            var mappingDefinition = CalviViaPlugIn.Instance.DocumentSettings.GetTINMappingDefinition();

            if (boolValue)
            {
                // With no stored definition the setting stays on, but the meshes are left as they
                // are and a message explains why.
                if (mappingDefinition != null)
                {
                    foreach (var meshObject in meshObjects)
                    {
                        // Apply the mapping to the mesh
                        meshObject.ApplyCustomMappingPreset(mappingDefinition);
                    }
                }
                else
                {
                    RhinoApp.WriteLine("No TIN mapping definition found. Mapping cannot be applied.");
                }
            }
            else
            {
                foreach (var meshObject in meshObjects)
                {
                    meshObject.Attributes.RemoveDisplayModeOverride();
                    // CommitChanges writes the changed attributes back to the document; without it
                    // the removed override would not take effect.
                    meshObject.CommitChanges();
                }
            }

            // The redraw runs on both branches, including when no definition was found.
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
