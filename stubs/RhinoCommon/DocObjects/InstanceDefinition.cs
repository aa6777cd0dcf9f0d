// Part of the stand-in for the Rhino host: a block definition of a document; its geometry is held as definition objects.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class InstanceDefinition : InstanceDefinitionGeometry
    {
        internal InstanceDefinition() { }

        internal string Description;
        internal bool IsDeleted;

        /// <summary>The ids of the definition objects in the document's object table, in order.</summary>
        internal readonly List<Guid> ObjectIds = new List<Guid>();

        /// <summary>The definition objects' ids (declared here because the document keeps them).</summary>
        public new Guid[] GetObjectIds() => ObjectIds.ToArray();
    }
}
