// Part of the stand-in for the Rhino host: the document's render materials.
using System;
using System.Collections.Generic;
using Rhino.Render;

namespace Rhino.DocObjects.Tables
{
    public class RenderMaterialTable : IEnumerable<RenderMaterial>
    {
        readonly List<RenderMaterial> _items = new List<RenderMaterial>();
        readonly RhinoDoc _doc;

        internal RenderMaterialTable(RhinoDoc doc) { _doc = doc; }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public IEnumerator<RenderMaterial> GetEnumerator() => _items.GetEnumerator();
        internal int Count => _items.Count;

        internal RenderMaterial FindId(Guid id) => id == Guid.Empty ? null : _items.Find(m => m.Id == id);

        /// <summary>Adds the material (and a document material for it); false when one with its id is there already.</summary>
        public bool Add(RenderMaterial material)
        {
            if (material == null || FindId(material.Id) != null) return false;
            _items.Add(material);
            material.Owner = this;
            _doc.Materials.IndexFor(material);
            return true;
        }

        /// <summary>The document's material with this one's id: this one when it was not there, a copy when it belongs to another model.</summary>
        internal RenderMaterial Include(RenderMaterial material)
        {
            var mine = FindId(material.Id);
            if (mine != null) return mine;
            var owned = material.Owner == null ? material : (RenderMaterial)material.CopyWithId();
            Add(owned);
            return owned;
        }
    }
}
