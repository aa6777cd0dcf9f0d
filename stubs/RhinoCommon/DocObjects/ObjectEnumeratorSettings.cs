// Part of the stand-in for the Rhino host: which objects a search of the object table returns.
namespace Rhino.DocObjects
{
    public class ObjectEnumeratorSettings
    {
        public ObjectEnumeratorSettings() { }

        /// <summary>Objects of these kinds; None or AnyObject takes every kind.</summary>
        public ObjectType ObjectTypeFilter { get; set; } = ObjectType.AnyObject;
        /// <summary>Objects of the model itself (not from a reference model).</summary>
        public bool ActiveObjects { get; set; } = true;
        public bool ReferenceObjects { get; set; } = true;
        public bool LockedObjects { get; set; } = true;
        public bool HiddenObjects { get; set; }
        public bool DeletedObjects { get; set; }
        /// <summary>Objects that belong to instance definitions.</summary>
        public bool IdefObjects { get; set; }
        /// <summary>When true, only objects that can be seen: not hidden, on a layer that is on with its parents.</summary>
        public bool VisibleFilter { get; set; }
        /// <summary>Objects on the layer with this index; -1 for every layer.</summary>
        public int LayerIndexFilter { get; set; } = -1;
    }
}
