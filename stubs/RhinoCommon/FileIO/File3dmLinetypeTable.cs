// Part of the stand-in for the Rhino host: the linetypes of a file.
using Rhino.DocObjects;

namespace Rhino.FileIO
{
    public class File3dmLinetypeTable : File3dmCommonComponentTable<Linetype>
    {
        internal File3dmLinetypeTable() { }

        internal override Linetype Taken(Linetype item)
        {
            var copy = item.Copy();
            copy.Index = Count;
            copy.IsDeleted = item.IsDeleted;
            return copy;
        }
    }
}
