// Part of the stand-in for the Rhino host: the document's layers, found by "::" full path.
using System;

namespace Rhino.DocObjects.Tables
{
    public class LayerTable : CommonComponentTable<Layer>
    {
        internal LayerTable(RhinoDoc doc) : base(doc) { }

        internal override bool IsDeletedItem(Layer item) => item.IsDeleted;

        public RhinoDoc Document => Doc;
        public Layer this[int index] => At(index);
        public int CurrentLayerIndex { get; internal set; }

        /// <summary>
        /// Adds a copy of the layer; returns its index, or -1 when it has no name or a live layer of the same parent
        /// has its name. A parent id that is not in the table makes it a top-level layer.
        /// </summary>
        public int Add(Layer layer)
        {
            if (layer == null || string.IsNullOrEmpty(layer.Name)) return -1;
            var copy = layer.Copy();
            if (copy.ParentLayerId != Guid.Empty && FindId(copy.ParentLayerId) == null) copy.ParentLayerId = Guid.Empty;
            if (Items.Exists(l => !l.IsDeleted && l.ParentLayerId == copy.ParentLayerId
                                  && string.Equals(l.Name, copy.Name, StringComparison.OrdinalIgnoreCase))) return -1;
            var material = copy.RenderMaterial;
            copy.Document = Doc;
            copy.FindParent = FindId;
            copy.RenderMaterial = material == null ? null : Doc.RenderMaterials.Include(material);
            return Append(copy);
        }

        /// <summary>The index of the live layer with this full path (names compared ignoring case).</summary>
        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            if (string.IsNullOrEmpty(layerPath)) return notFoundReturnValue;
            int i = Items.FindIndex(x => !x.IsDeleted && string.Equals(x.FullPath, layerPath, StringComparison.OrdinalIgnoreCase));
            return i >= 0 ? i : notFoundReturnValue;
        }

        /// <summary>The layer with this full path, created with its missing parents.</summary>
        internal Layer FindOrAddPath(string fullPath)
        {
            int index = FindByFullPath(fullPath, -1);
            if (index >= 0) return this[index];
            var parentPath = Layer.GetParentName(fullPath);
            var parent = string.IsNullOrEmpty(parentPath) ? null : FindOrAddPath(parentPath);
            index = Add(new Layer { Name = Layer.GetLeafName(fullPath), ParentLayerId = parent?.Id ?? Guid.Empty });
            return this[index];
        }

        internal bool SetCurrent(int index)
        {
            var l = this[index];
            if (l == null || l.IsDeleted) return false;
            CurrentLayerIndex = index;
            return true;
        }
    }
}
