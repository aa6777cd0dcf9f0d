// Part of the stand-in for the Rhino host: an object of a document: its geometry (the document's own copy) and attributes.
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Render;

namespace Rhino.DocObjects
{
    public class RhinoObject : ModelComponent
    {
        readonly Dictionary<MeshType, Mesh[]> _meshes = new Dictionary<MeshType, Mesh[]>();
        readonly Dictionary<int, TextureMapping> _textureMappings = new Dictionary<int, TextureMapping>();

        internal RhinoObject() { }

        /// <summary>The document's geometry: read it; change it only with CommitChanges or the table's Replace.</summary>
        public GeometryBase Geometry { get; internal set; }
        /// <summary>The document's attributes: changes made to them belong to the object.</summary>
        public ObjectAttributes Attributes { get; internal set; }
        public RhinoDoc Document { get; internal set; }
        public virtual ObjectType ObjectType => ObjectType.None;
        public bool IsHidden { get; internal set; }
        public bool IsReference { get; internal set; }

        internal bool IsDeleted;
        internal bool IsSelected;
        /// <summary>Part of an instance definition's geometry rather than of the model.</summary>
        internal bool IsInstanceDefinitionObject;
        /// <summary>1, 2, 3... in the order objects were added to the document; 0 for definition geometry.</summary>
        internal uint RuntimeSerialNumber;

        internal Layer Layer => Document?.Layers[Attributes.LayerIndex];
        internal bool IsLocked => Layer?.IsLockedWithParents ?? false;
        internal bool IsVisible => !IsHidden && (Layer?.IsVisibleWithParents ?? true);

        /// <summary>Selects or unselects; hidden, locked and deleted objects cannot be selected. 1 when selected.</summary>
        public int Select(bool on)
        {
            IsSelected = on && !IsDeleted && !IsInstanceDefinitionObject && IsVisible && !IsLocked;
            return IsSelected ? 1 : 0;
        }

        /// <summary>Takes in the changes made to the attributes and geometry (layer checked, material settled, meshes dropped).</summary>
        public bool CommitChanges()
        {
            if (Document == null || IsDeleted) return false;
            Document.Objects.Settle(Attributes);
            _meshes.Clear();
            return true;
        }

        internal void DropMeshes() => _meshes.Clear();

        public bool IsMeshable(MeshType meshType) => Geometry is Mesh || Geometry is Brep || Geometry is Surface;

        /// <summary>A mesh object's own mesh (a copy); for others the meshes CreateMeshes made.</summary>
        public Mesh[] GetMeshes(MeshType meshType)
        {
            if (Geometry is Mesh mesh) return new[] { (Mesh)mesh.Duplicate() };
            return _meshes.TryGetValue(meshType, out var meshes) ? (Mesh[])meshes.Clone() : new Mesh[0];
        }

        public int MeshCount(MeshType meshType, MeshingParameters parameters)
        {
            if (Geometry is Mesh) return 1;
            return _meshes.TryGetValue(meshType, out var meshes) ? meshes.Length : 0;
        }

        /// <summary>Meshes a brep, surface or extrusion; returns the number of meshes.</summary>
        public int CreateMeshes(MeshType meshType, MeshingParameters parameters, bool ignoreCustomParameters)
        {
            if (Geometry is Mesh) return 1;
            Brep brep = Geometry as Brep ?? (Geometry as Surface)?.ToBrep();
            if (brep == null) return 0;
            var meshes = Mesh.CreateFromBrep(brep, parameters ?? Document?.GetMeshingParameters(MeshingParameterStyle.Fast)) ?? new Mesh[0];
            _meshes[meshType] = meshes;
            return meshes.Length;
        }

        public int SetTextureMapping(int channel, TextureMapping tm)
        {
            if (tm == null) _textureMappings.Remove(channel); else _textureMappings[channel] = tm;
            return 1;
        }

        internal TextureMapping GetTextureMapping(int channel) => _textureMappings.TryGetValue(channel, out var tm) ? tm : null;
        internal IReadOnlyDictionary<int, TextureMapping> TextureMappings => _textureMappings;
    }
}
