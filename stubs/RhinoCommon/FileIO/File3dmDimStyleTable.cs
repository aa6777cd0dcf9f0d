// Part of the stand-in for the Rhino host: the dimension styles of a file.
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino.FileIO
{
    public class File3dmDimStyleTable : File3dmCommonComponentTable<DimensionStyle>
    {
        internal File3dmDimStyleTable() { }

        internal override DimensionStyle Taken(DimensionStyle item)
        {
            var copy = DimStyleTable.Copy(item);
            copy.Index = Count;
            return copy;
        }

        /// <summary>The style at this index, or null.</summary>
        public DimensionStyle FindIndex(int index) => At(index);
    }
}
