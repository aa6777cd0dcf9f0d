// Part of the stand-in for the Rhino host: a layer; its full path joins the names of its parents with "::".
using System;
using System.Drawing;
using Rhino.Render;

namespace Rhino.DocObjects
{
    public class Layer : ModelComponent
    {
        RenderMaterial _renderMaterial;
        Guid _renderMaterialId;

        public Layer()
        {
            Color = Color.Black;
            PlotColor = Color.Black;
            IsVisible = true;
            LinetypeIndex = -1;
        }

        public Color Color { get; set; }
        public Color PlotColor { get; set; }
        public Guid ParentLayerId { get; set; }
        public bool IsDeleted { get; internal set; }
        public bool IsLocked { get; set; }
        public bool IsReference { get; internal set; }
        public bool IsVisible { get; set; }
        public double PlotWeight { get; set; }
        public int LinetypeIndex { get; set; }

        internal bool PersistentLocking;
        internal bool PersistentVisibility = true;

        /// <summary>The document that holds the layer, or null for a free layer or one read from a file.</summary>
        internal RhinoDoc Document;

        /// <summary>Finds a layer of the same table by id, for the parent chain; null for a free layer.</summary>
        internal Func<Guid, Layer> FindParent;

        internal Guid RenderMaterialId => _renderMaterialId;

        /// <summary>
        /// In a document the material is one of the document's render materials (setting one that is not there adds
        /// it); a free layer keeps the material it is given.
        /// </summary>
        public RenderMaterial RenderMaterial
        {
            get => Document != null ? Document.RenderMaterials.FindId(_renderMaterialId) : _renderMaterial;
            set
            {
                _renderMaterial = value;
                _renderMaterialId = value?.Id ?? Guid.Empty;
                if (value != null && Document != null) Document.RenderMaterials.Include(value);
            }
        }

        internal Layer Parent => ParentLayerId == Guid.Empty ? null : FindParent?.Invoke(ParentLayerId);

        public string FullPath
        {
            get
            {
                string path = Name;
                var seen = new System.Collections.Generic.HashSet<Layer> { this };
                for (var p = Parent; p != null && seen.Add(p); p = p.Parent) path = p.Name + NamePathSeparator + path;
                return path;
            }
        }

        /// <summary>The layer and all its parents are on.</summary>
        internal bool IsVisibleWithParents
        {
            get
            {
                var seen = new System.Collections.Generic.HashSet<Layer>();
                for (var l = this; l != null && seen.Add(l); l = l.Parent) if (!l.IsVisible) return false;
                return true;
            }
        }

        /// <summary>The layer or one of its parents is locked.</summary>
        internal bool IsLockedWithParents
        {
            get
            {
                var seen = new System.Collections.Generic.HashSet<Layer>();
                for (var l = this; l != null && seen.Add(l); l = l.Parent) if (l.IsLocked) return true;
                return false;
            }
        }

        /// <summary>The last name of a "::" path.</summary>
        public static string GetLeafName(string fullPath)
        {
            if (fullPath == null) return null;
            int i = fullPath.LastIndexOf(NamePathSeparator, StringComparison.Ordinal);
            return i < 0 ? fullPath : fullPath.Substring(i + NamePathSeparator.Length);
        }

        /// <summary>A "::" path without its last name; empty for a top-level name.</summary>
        public static string GetParentName(string fullPath)
        {
            if (fullPath == null) return null;
            int i = fullPath.LastIndexOf(NamePathSeparator, StringComparison.Ordinal);
            return i < 0 ? string.Empty : fullPath.Substring(0, i);
        }

        public void SetPersistentLocking(bool persistentLocking) => PersistentLocking = persistentLocking;
        public void SetPersistentVisibility(bool persistentVisibility) => PersistentVisibility = persistentVisibility;

        /// <summary>A free copy with the same settings and id; its render material is resolved now.</summary>
        internal Layer Copy()
        {
            var copy = new Layer
            {
                Id = Id, Name = Name, ParentLayerId = ParentLayerId, Color = Color, PlotColor = PlotColor,
                IsLocked = IsLocked, IsVisible = IsVisible, IsReference = IsReference, PlotWeight = PlotWeight,
                LinetypeIndex = LinetypeIndex, PersistentLocking = PersistentLocking, PersistentVisibility = PersistentVisibility,
            };
            copy._renderMaterial = RenderMaterial;
            copy._renderMaterialId = copy._renderMaterial?.Id ?? Guid.Empty;
            copy.CopyUserDataFrom(this);
            return copy;
        }
    }
}
