// Part of the stand-in for the Rhino host: a document table of named components, by index (deleted ones keep their place).
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
    public abstract class CommonComponentTable<T> : IEnumerable<T> where T : ModelComponent
    {
        internal readonly List<T> Items = new List<T>();

        internal CommonComponentTable(RhinoDoc doc) { Doc = doc; }
        internal RhinoDoc Doc { get; }

        internal virtual bool IsDeletedItem(T item) => false;

        public int Count => Items.Count;
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>The live component with this id, or null.</summary>
        public T FindId(Guid id) => id == Guid.Empty ? null : Items.Find(x => x.Id == id && !IsDeletedItem(x));

        internal T At(int index) => index >= 0 && index < Items.Count ? Items[index] : null;

        /// <summary>A live component with this name, ignoring case, or null.</summary>
        internal T FindLiveName(string name) =>
            Items.Find(x => !IsDeletedItem(x) && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Appends a component the table owns; it keeps its id unless that is empty or taken.</summary>
        internal int Append(T item)
        {
            if (item.Id == Guid.Empty || FindId(item.Id) != null) item.Id = Guid.NewGuid();
            item.Index = Items.Count;
            Items.Add(item);
            return item.Index;
        }
    }
}
