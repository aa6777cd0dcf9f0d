// Part of the stand-in for the Rhino host.
using System;

namespace Rhino.Geometry
{
    /// <summary>A block instance: which definition, and the transform that places it.</summary>
    public class InstanceReferenceGeometry : GeometryBase
    {
        internal InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform)
        {
            ParentIdefId = instanceDefinitionId;
            Xform = transform;
        }

        public Guid ParentIdefId { get; }
        public Transform Xform { get; private set; }

        private protected override void ApplyTransform(Transform xform) => Xform = xform * Xform;
    }
}
