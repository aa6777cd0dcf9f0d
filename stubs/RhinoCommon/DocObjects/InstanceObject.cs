// Part of the stand-in for the Rhino host: a block instance: a transform of an instance definition's geometry.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class InstanceObject : RhinoObject
    {
        internal InstanceObject() { }
        public override ObjectType ObjectType => ObjectType.InstanceReference;
        public InstanceDefinition InstanceDefinition => Document?.InstanceDefinitions.FindId(((InstanceReferenceGeometry)Geometry).ParentIdefId);
    }
}
