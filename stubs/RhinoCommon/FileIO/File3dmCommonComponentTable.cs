// Part of the stand-in for the Rhino host: a table of components read from a file, by index.
using System.Collections.Generic;

namespace Rhino.FileIO
{
    public class File3dmCommonComponentTable<T> : IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();

        internal File3dmCommonComponentTable() { }

        public int Count => Items.Count;
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Appends a copy of the component at the end.</summary>
        public void Add(T item) => Items.Add(Taken(item));

        /// <summary>The copy the table keeps of a component handed to it (with its index set).</summary>
        internal virtual T Taken(T item) => item;

        internal T At(int index) => index >= 0 && index < Items.Count ? Items[index] : default;
    }
}
