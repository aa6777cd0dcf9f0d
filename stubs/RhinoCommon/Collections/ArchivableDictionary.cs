// Part of the stand-in for the Rhino host: a dictionary of plain values that documents and objects carry.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
    public class ArchivableDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public ArchivableDictionary() { }
        public ArchivableDictionary(int version, string name) { Version = version; Name = name; }

        public int Version { get; set; }
        public string Name { get; set; }
        public int Count => _items.Count;
        public IEnumerable<string> Keys => _items.Keys;

        public bool ContainsKey(string key) => _items.ContainsKey(key);
        public bool Remove(string key) => _items.Remove(key);
        public void Clear() => _items.Clear();

        internal ArchivableDictionary Clone()
        {
            var d = new ArchivableDictionary(Version, Name);
            foreach (var kv in _items) d._items[kv.Key] = kv.Value is ArchivableDictionary a ? a.Clone() : kv.Value;
            return d;
        }

        /// <summary>Stores a value of a kind the archive can write.</summary>
        internal bool SetObject(string key, object value)
        {
            if (key == null || value == null) return false;
            _items[key] = value;
            return true;
        }

        /// <summary>
        /// Set has only these overloads here; Rhino's ArchivableDictionary also takes other kinds,
        /// such as vectors, colours and arrays.
        /// </summary>
        public bool Set(string key, string value) => SetObject(key, value);
        public bool Set(string key, bool value) => SetObject(key, value);
        public bool Set(string key, int value) => SetObject(key, value);
        public bool Set(string key, double value) => SetObject(key, value);
        public bool Set(string key, Guid value) => SetObject(key, value);
        public bool Set(string key, Point3d value) => SetObject(key, value);
        public bool SetEnumValue<T>(string key, T value) where T : struct, Enum => SetObject(key, value.ToString());

        bool TryGet<T>(string key, out T value)
        {
            if (_items.TryGetValue(key, out var o) && o is T t) { value = t; return true; }
            value = default;
            return false;
        }

        T Get<T>(string key) => TryGet<T>(key, out var v) ? v : throw new KeyNotFoundException(key);

        public bool TryGetString(string key, out string value) => TryGet(key, out value);
        public bool TryGetBool(string key, out bool value) => TryGet(key, out value);
        public bool TryGetInteger(string key, out int value) => TryGet(key, out value);
        public bool TryGetDouble(string key, out double value) => TryGet(key, out value);
        public bool TryGetGuid(string key, out Guid value) => TryGet(key, out value);
        public bool TryGetPoint3d(string key, out Point3d value) => TryGet(key, out value);
        public bool TryGetEnumValue<T>(string key, out T value) where T : struct, Enum
        {
            value = default;
            return TryGet(key, out string text) && Enum.TryParse(text, out value);
        }

        public string GetString(string key) => Get<string>(key);
        public bool GetBool(string key, bool defaultValue) => TryGetBool(key, out var v) ? v : defaultValue;
        public int GetInteger(string key) => Get<int>(key);
        public int GetInteger(string key, int defaultValue) => TryGetInteger(key, out var v) ? v : defaultValue;
        public double GetDouble(string key) => Get<double>(key);
        public double GetDouble(string key, double defaultValue) => TryGetDouble(key, out var v) ? v : defaultValue;
        public Point3d GetPoint3d(string key) => Get<Point3d>(key);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
