// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>A block definition: the ids of the objects it is made of.</summary>
    public class InstanceDefinitionGeometry : ModelComponent
    {
        /// <summary>The ids of the definition's objects, in order; the document's table fills it.</summary>
        internal List<Guid> ObjectIds = new List<Guid>();

        public Guid[] GetObjectIds() => ObjectIds.ToArray();
    }
}
