// Part of the stand-in for the Rhino host: reads the stand-in's own archive format (see BinaryArchiveWriter).
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Rhino.Collections;
using Rhino.Geometry;

namespace Rhino.FileIO
{
    public class BinaryArchiveReader
    {
        readonly BinaryReader _r;

        internal BinaryArchiveReader(Stream stream) { _r = new BinaryReader(stream, Encoding.UTF8, true); }

        /// <summary>
        /// Rhino packs a chunk version into a single byte; this stub reads two ints, so it fits
        /// only what its own writer wrote.
        /// </summary>
        public void Read3dmChunkVersion(out int major, out int minor) { major = ReadInt(); minor = ReadInt(); }

        public ArchivableDictionary ReadDictionary()
        {
            int version = ReadInt();
            var dictionary = new ArchivableDictionary(version, ReadString());
            int count = ReadInt();
            for (int i = 0; i < count; i++)
            {
                string key = ReadString();
                byte kind = ReadByte();
                switch (kind)
                {
                    case ValueKind.String: dictionary.SetObject(key, ReadString()); break;
                    case ValueKind.Bool: dictionary.SetObject(key, ReadBool()); break;
                    case ValueKind.Int: dictionary.SetObject(key, ReadInt()); break;
                    case ValueKind.Double: dictionary.SetObject(key, ReadDouble()); break;
                    case ValueKind.Guid: dictionary.SetObject(key, ReadGuid()); break;
                    case ValueKind.Point3d: dictionary.SetObject(key, ReadPoint3d()); break;
                    case ValueKind.Dictionary: dictionary.SetObject(key, ReadDictionary()); break;
                    // Rhino's dictionaries also hold other kinds, such as vectors, colours and
                    // arrays; this stub knows only these seven and throws on any other.
                    default: throw new InvalidDataException("Unknown dictionary value kind " + kind);
                }
            }
            return dictionary;
        }

        internal byte ReadByte() => _r.ReadByte();
        internal bool ReadBool() => _r.ReadBoolean();
        internal int ReadInt() => _r.ReadInt32();
        internal double ReadDouble() => _r.ReadDouble();
        internal Guid ReadGuid() => new Guid(_r.ReadBytes(16) is var b && b.Length == 16 ? b : throw new EndOfStreamException());
        internal Color ReadColor() => Color.FromArgb(ReadInt());
        internal Point3d ReadPoint3d() => new Point3d(ReadDouble(), ReadDouble(), ReadDouble());
        internal Vector3d ReadVector3d() => new Vector3d(ReadDouble(), ReadDouble(), ReadDouble());
        internal Plane ReadPlane() => new Plane { Origin = ReadPoint3d(), XAxis = ReadVector3d(), YAxis = ReadVector3d(), ZAxis = ReadVector3d() };

        internal Transform ReadTransform() => new Transform
        {
            M00 = ReadDouble(), M01 = ReadDouble(), M02 = ReadDouble(), M03 = ReadDouble(),
            M10 = ReadDouble(), M11 = ReadDouble(), M12 = ReadDouble(), M13 = ReadDouble(),
            M20 = ReadDouble(), M21 = ReadDouble(), M22 = ReadDouble(), M23 = ReadDouble(),
            M30 = ReadDouble(), M31 = ReadDouble(), M32 = ReadDouble(), M33 = ReadDouble(),
        };

        internal string ReadString() => ReadBool() ? _r.ReadString() : null;

        internal byte[] ReadBytes()
        {
            int n = ReadInt();
            var bytes = _r.ReadBytes(n);
            if (bytes.Length != n) throw new EndOfStreamException();
            return bytes;
        }
    }
}
