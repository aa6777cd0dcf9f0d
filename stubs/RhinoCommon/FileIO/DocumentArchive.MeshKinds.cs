// Part of the stand-in for the Rhino host: the document file's meshes, points, point clouds, breps, surfaces and texture mappings.
using Rhino.Geometry;
using Rhino.Render;

namespace Rhino.FileIO
{
    internal static partial class DocumentArchive
    {
        static void WriteMesh(BinaryArchiveWriter w, Mesh m)
        {
            WritePoints(w, m.Vertices.Points);
            w.WriteInt(m.Faces.Count);
            foreach (var f in m.Faces) { w.WriteInt(f.A); w.WriteInt(f.B); w.WriteInt(f.C); w.WriteInt(f.D); }
            w.WriteInt(m.VertexColors.Count);
            for (int i = 0; i < m.VertexColors.Count; i++) w.WriteColor(m.VertexColors[i]);
        }

        static Mesh ReadMesh(BinaryArchiveReader r)
        {
            var m = new Mesh();
            foreach (var p in ReadPoints(r)) m.Vertices.Add(p);
            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                int a = r.ReadInt(), b = r.ReadInt(), c = r.ReadInt(), d = r.ReadInt();
                m.Faces.AddFace(a, b, c, d);
            }
            var colours = new System.Drawing.Color[r.ReadInt()];
            for (int i = 0; i < colours.Length; i++) colours[i] = r.ReadColor();
            if (colours.Length > 0) m.VertexColors.SetColors(colours);
            return m;
        }

        /// <summary>Writes the kinds held as meshes or points; false for a kind the file cannot hold.</summary>
        static bool WriteMeshKind(BinaryArchiveWriter w, GeometryBase g)
        {
            switch (g)
            {
                case Mesh m:
                    w.WriteString("Mesh");
                    WriteMesh(w, m);
                    return true;
                case Point p:
                    w.WriteString("Point");
                    w.WritePoint3d(p.Location);
                    return true;
                case PointCloud pc:
                    w.WriteString("PointCloud");
                    WritePoints(w, pc.Points);
                    return true;
                // A brep is kept as its shape mesh with a centre and radius; Rhino's files keep a
                // brep's exact surfaces, trims and edges.
                case Brep b:
                    w.WriteString("Brep");
                    w.WriteBool(b.Shape != null);
                    if (b.Shape != null) WriteMesh(w, b.Shape);
                    w.WritePoint3d(b.Center);
                    w.WriteDouble(b.Radius);
                    return true;
                // Surfaces and extrusions are likewise kept only as a mesh, where Rhino's files
                // keep their exact definition.
                case Surface s:
                    w.WriteString(s is Extrusion ? "Extrusion" : "Surface");
                    WriteMesh(w, s.Shape);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Reads a kind written by WriteMeshKind; null for another kind.</summary>
        static GeometryBase ReadMeshKind(BinaryArchiveReader r, string kind)
        {
            switch (kind)
            {
                case "Mesh": return ReadMesh(r);
                case "Point": return new Point(r.ReadPoint3d());
                case "PointCloud": return new PointCloud(ReadPoints(r));
                case "Brep":
                    var shape = r.ReadBool() ? ReadMesh(r) : null;
                    return new Brep(shape) { Center = r.ReadPoint3d(), Radius = r.ReadDouble() };
                case "Surface":
                case "Extrusion":
                    var s = kind == "Surface" ? new Surface() : new Extrusion();
                    s.Shape = ReadMesh(r);
                    return s;
                default:
                    return null;
            }
        }

        static void WriteTextureMapping(BinaryArchiveWriter w, TextureMapping tm)
        {
            w.WritePlane(tm.Plane);
            foreach (var i in new[] { tm.U, tm.V, tm.W }) { w.WriteDouble(i.T0); w.WriteDouble(i.T1); }
        }

        static TextureMapping ReadTextureMapping(BinaryArchiveReader r)
        {
            var plane = r.ReadPlane();
            var extents = new Interval[3];
            for (int k = 0; k < 3; k++) extents[k] = new Interval(r.ReadDouble(), r.ReadDouble());
            // Every mapping comes back as a planar one; Rhino's files also keep box, cylindrical,
            // spherical and other mapping types.
            return TextureMapping.CreatePlaneMapping(plane, extents[0], extents[1], extents[2]);
        }
    }
}
