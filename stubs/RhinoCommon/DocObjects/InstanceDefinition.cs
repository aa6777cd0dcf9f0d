// Part of the stand-in for the Rhino host: a block definition of a document; its geometry is held as definition objects.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class InstanceDefinition : InstanceDefinitionGeometry
    {
        internal InstanceDefinition() { }

        internal string Description;
        internal bool IsDeleted;
    }
}
