// Part of the stand-in for the Rhino host: an object's layer, material and user data.
using Rhino.Display;
using Rhino.Render;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
    public class ObjectAttributes : CommonObject
    {
        RenderMaterial _pendingRenderMaterial;

        public ObjectAttributes() { }

        public int LayerIndex { get; set; }
        public int MaterialIndex { get; set; } = -1;
        public ObjectMaterialSource MaterialSource { get; set; } = ObjectMaterialSource.MaterialFromLayer;

        /// <summary>The document whose object holds these attributes, which resolves MaterialIndex; null for free attributes.</summary>
        internal RhinoDoc Document;

        /// <summary>The display mode the object is drawn in whatever the viewport's mode, or null.</summary>
        internal DisplayModeDescription DisplayModeOverride { get; private set; }

        /// <summary>
        /// A material given here is taken into the document (with a document material) when the attributes are
        /// added or committed, and MaterialIndex then points at it.
        /// </summary>
        public RenderMaterial RenderMaterial
        {
            get => _pendingRenderMaterial ?? Document?.RenderMaterialOfMaterial(MaterialIndex);
            set
            {
                _pendingRenderMaterial = value;
                if (value == null) MaterialIndex = -1;
            }
        }

        /// <summary>Called by the document as it takes the attributes: a given render material becomes its material index.</summary>
        internal void Settle(RhinoDoc doc)
        {
            Document = doc;
            if (_pendingRenderMaterial == null) return;
            MaterialIndex = doc.Materials.IndexFor(doc.RenderMaterials.Include(_pendingRenderMaterial));
            _pendingRenderMaterial = null;
        }

        public bool SetDisplayModeOverride(DisplayModeDescription mode)
        {
            if (mode == null) return false;
            DisplayModeOverride = mode;
            return true;
        }

        public void RemoveDisplayModeOverride() => DisplayModeOverride = null;

        /// <summary>A free deep copy; its render material is resolved now, so it can go into another document.</summary>
        public ObjectAttributes Duplicate()
        {
            var copy = new ObjectAttributes
            {
                LayerIndex = LayerIndex, MaterialIndex = MaterialIndex, MaterialSource = MaterialSource,
                _pendingRenderMaterial = RenderMaterial, DisplayModeOverride = DisplayModeOverride,
            };
            copy.CopyUserDataFrom(this);
            return copy;
        }
    }
}
