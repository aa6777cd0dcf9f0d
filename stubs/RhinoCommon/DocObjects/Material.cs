// Part of the stand-in for the Rhino host: a document material; each render material has one.
using System;

namespace Rhino.DocObjects
{
    public class Material : ModelComponent
    {
        internal Material() { }

        public Guid RenderMaterialInstanceId { get; set; }
    }
}
