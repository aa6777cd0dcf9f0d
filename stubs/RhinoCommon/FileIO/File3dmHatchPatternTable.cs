// Part of the stand-in for the Rhino host: the hatch patterns of a file.
using Rhino.DocObjects;

namespace Rhino.FileIO
{
    public class File3dmHatchPatternTable : File3dmCommonComponentTable<HatchPattern>
    {
        internal File3dmHatchPatternTable() { }

        internal override HatchPattern Taken(HatchPattern item)
        {
            var copy = item.Copy();
            copy.Index = Count;
            copy.IsDeleted = item.IsDeleted;
            return copy;
        }
    }
}
