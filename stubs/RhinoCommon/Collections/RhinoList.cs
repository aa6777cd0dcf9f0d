// Part of the stand-in for the Rhino host.
using System.Collections.Generic;

namespace Rhino.Collections
{
    public class RhinoList<T> : List<T>
    {
        public RhinoList() { }
        public RhinoList(IEnumerable<T> items) : base(items) { }

        /// <summary>Removes the null entries; a list of values holds none.</summary>
        public int RemoveNulls() => RemoveAll(x => x == null);
    }
}
