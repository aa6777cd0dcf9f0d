// Part of the stand-in for the Rhino host: the layers of a file; their full paths follow the file's parents.
using Rhino.DocObjects;

namespace Rhino.FileIO
{
    public class File3dmLayerTable : File3dmCommonComponentTable<Layer>
    {
        internal File3dmLayerTable() { }

        internal override Layer Taken(Layer item)
        {
            var copy = item.Copy();
            copy.Index = Count;
            copy.IsDeleted = item.IsDeleted;
            copy.FindParent = id => Items.Find(l => l.Id == id && !l.IsDeleted);
            return copy;
        }

        /// <summary>The layer at this index, or null.</summary>
        public Layer FindIndex(int index) => At(index);
    }
}
