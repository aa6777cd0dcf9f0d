// Part of the stand-in for the Rhino host: the document's block definitions; one lasting InstanceDefinition each.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public class InstanceDefinitionTable : CommonComponentTable<InstanceDefinition>
    {
        internal InstanceDefinitionTable(RhinoDoc doc) : base(doc) { }

        internal override bool IsDeletedItem(InstanceDefinition item) => item.IsDeleted;

        public InstanceDefinition this[int index] => At(index);

        /// <summary>The live definition with this name (ignoring case), or null.</summary>
        public InstanceDefinition Find(string instanceDefinitionName) => FindLiveName(instanceDefinitionName);

        /// <summary>
        /// Adds a definition of copies of the geometry, moved so that the base point is the definition's origin.
        /// Returns its index, or -1 when the name is empty or taken or there is no geometry.
        /// </summary>
        public int Add(string name, string description, Point3d basePoint, GeometryBase geometry, ObjectAttributes attributes)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null || geometry == null) return -1;
            var idef = new InstanceDefinition { Name = name, Description = description };
            int index = Append(idef);
            var moved = geometry.Duplicate();
            moved.Translate(Point3d.Origin - basePoint);
            AddDefinitionObject(idef, moved, attributes, Guid.Empty);
            return index;
        }

        /// <summary>Replaces the definition's geometry (owned copies, in definition coordinates) and attributes.</summary>
        public bool ModifyGeometry(int index, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            var idef = this[index];
            if (idef == null || idef.IsDeleted) return false;
            foreach (var id in idef.ObjectIds)
            {
                var old = Doc.Objects.FindId(id);
                if (old != null) old.IsDeleted = true;
            }
            idef.ObjectIds.Clear();
            var attrs = new List<ObjectAttributes>(attributes ?? new ObjectAttributes[0]);
            int i = 0;
            foreach (var g in geometry)
            {
                AddDefinitionObject(idef, g.Duplicate(), i < attrs.Count ? attrs[i] : null, Guid.Empty);
                i++;
            }
            return true;
        }

        /// <summary>Adds one definition object (geometry owned by the document) with this id, or a new one.</summary>
        internal void AddDefinitionObject(InstanceDefinition idef, GeometryBase owned, ObjectAttributes attributes, Guid id)
        {
            var obj = Doc.Objects.AddOwned(owned, attributes, id, true);
            if (obj != null) idef.ObjectIds.Add(obj.Id);
        }

        /// <summary>Appends a definition read from a file (it keeps its id and user data).</summary>
        internal InstanceDefinition AddRead(Guid id, string name, string description)
        {
            var idef = new InstanceDefinition { Id = id, Name = name, Description = description };
            Append(idef);
            return idef;
        }
    }
}
