// Part of the stand-in for the Rhino host: the dimension styles of a file.
using Rhino.DocObjects;

namespace Rhino.FileIO
{
    public class File3dmDimStyleTable : File3dmCommonComponentTable<DimensionStyle>
    {
        internal File3dmDimStyleTable() { }

        internal override DimensionStyle Taken(DimensionStyle item)
        {
            var copy = item.Duplicate();
            copy.Index = Count;
            copy.IsDeleted = item.IsDeleted;
            copy.IsReference = item.IsReference;
            return copy;
        }

        /// <summary>The style at this index, or null.</summary>
        public DimensionStyle FindIndex(int index) => At(index);
    }
}
