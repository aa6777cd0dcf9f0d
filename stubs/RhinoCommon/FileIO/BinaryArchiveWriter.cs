// Part of the stand-in for the Rhino host: writes the stand-in's own archive format (not openNURBS): plain little-endian values.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Rhino.Collections;
using Rhino.Geometry;

namespace Rhino.FileIO
{
    public class BinaryArchiveWriter
    {
        readonly BinaryWriter _w;

        internal BinaryArchiveWriter(Stream stream) { _w = new BinaryWriter(stream, Encoding.UTF8, true); }

        /// <summary>
        /// Rhino writes a chunk version as one byte; this stub writes major and minor as two ints.
        /// </summary>
        public void Write3dmChunkVersion(int major, int minor) { WriteInt(major); WriteInt(minor); }

        /// <summary>Writes the dictionary's version, name and entries (nested dictionaries the same way).</summary>
        public void WriteDictionary(ArchivableDictionary dictionary)
        {
            WriteInt(dictionary.Version);
            WriteString(dictionary.Name);
            WriteInt(dictionary.Count);
            foreach (var kv in dictionary)
            {
                WriteString(kv.Key);
                switch (kv.Value)
                {
                    case string s: WriteByte(ValueKind.String); WriteString(s); break;
                    case bool b: WriteByte(ValueKind.Bool); WriteBool(b); break;
                    case int i: WriteByte(ValueKind.Int); WriteInt(i); break;
                    case double d: WriteByte(ValueKind.Double); WriteDouble(d); break;
                    case Guid g: WriteByte(ValueKind.Guid); WriteGuid(g); break;
                    case Point3d p: WriteByte(ValueKind.Point3d); WritePoint3d(p); break;
                    case ArchivableDictionary a: WriteByte(ValueKind.Dictionary); WriteDictionary(a); break;
                    // Rhino can archive many more value kinds; this stub throws for anything but
                    // these seven.
                    default: throw new NotSupportedException("A dictionary value of type " + kv.Value.GetType().Name + " cannot be archived");
                }
            }
        }

        internal void WriteByte(byte value) => _w.Write(value);
        internal void WriteBool(bool value) => _w.Write(value);
        internal void WriteInt(int value) => _w.Write(value);
        internal void WriteDouble(double value) => _w.Write(value);
        internal void WriteGuid(Guid value) => _w.Write(value.ToByteArray());
        internal void WriteColor(Color value) => _w.Write(value.ToArgb());
        internal void WritePoint3d(Point3d p) { WriteDouble(p.X); WriteDouble(p.Y); WriteDouble(p.Z); }
        internal void WriteVector3d(Vector3d v) { WriteDouble(v.X); WriteDouble(v.Y); WriteDouble(v.Z); }
        internal void WritePlane(Plane p) { WritePoint3d(p.Origin); WriteVector3d(p.XAxis); WriteVector3d(p.YAxis); WriteVector3d(p.ZAxis); }

        internal void WriteTransform(Transform t)
        {
            foreach (var v in new[] { t.M00, t.M01, t.M02, t.M03, t.M10, t.M11, t.M12, t.M13, t.M20, t.M21, t.M22, t.M23, t.M30, t.M31, t.M32, t.M33 })
                WriteDouble(v);
        }

        /// <summary>A string, or null.</summary>
        internal void WriteString(string value)
        {
            WriteBool(value != null);
            if (value != null) _w.Write(value);
        }

        internal void WriteBytes(byte[] bytes) { WriteInt(bytes.Length); _w.Write(bytes); }

        internal void Flush() => _w.Flush();
    }

    /// <summary>The kinds of value a dictionary holds in the archive.</summary>
    internal static class ValueKind
    {
        internal const byte String = 1, Bool = 2, Int = 3, Double = 4, Guid = 5, Point3d = 6, Dictionary = 7;
    }
}
