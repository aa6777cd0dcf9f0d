// Part of the stand-in for the Rhino host: the document's linetypes.
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
    public class LinetypeTable : CommonComponentTable<Linetype>
    {
        internal LinetypeTable(RhinoDoc doc) : base(doc) { }

        internal override bool IsDeletedItem(Linetype item) => item.IsDeleted;

        public Linetype this[int index] => At(index);

        /// <summary>The live linetype with this name (ignoring case), or null.</summary>
        public Linetype FindName(string name) => FindLiveName(name);

        /// <summary>Adds a copy; -1 when it has no name or the name is taken.</summary>
        public int Add(Linetype linetype)
        {
            if (linetype == null || string.IsNullOrEmpty(linetype.Name) || FindName(linetype.Name) != null) return -1;
            return Append(linetype.Copy());
        }

        /// <summary>Adds a linetype of these dash and gap lengths; -1 when the name is taken.</summary>
        public int Add(string name, IEnumerable<double> segmentLengths)
        {
            if (string.IsNullOrEmpty(name) || FindName(name) != null) return -1;
            return Append(new Linetype { Name = name, Segments = new List<double>(segmentLengths ?? new double[0]) });
        }
    }
}
