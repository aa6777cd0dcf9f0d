// Part of the stand-in for the Rhino host: render content (here only materials), known by id and name.
using System;

namespace Rhino.Render
{
    public abstract class RenderContent
    {
        public Guid Id { get; internal set; } = Guid.NewGuid();
        public string Name { get; set; }

        /// <summary>True for content that came in with a reference (worksession) model.</summary>
        internal bool Reference;

        /// <summary>The table that holds the content, or null.</summary>
        internal object Owner;

        public bool IsReference() => Reference;

        /// <summary>A new, independent content with a new id and this one's settings.</summary>
        public RenderContent MakeCopy()
        {
            var copy = CopyWithId();
            copy.Id = Guid.NewGuid();
            copy.Reference = false;
            return copy;
        }

        /// <summary>A copy that keeps the id, for moving content from one model into another.</summary>
        internal abstract RenderContent CopyWithId();

        /// <summary>Changes apply as they are made, so ending a change has nothing left to do.</summary>
        public void EndChange() { }
    }
}
