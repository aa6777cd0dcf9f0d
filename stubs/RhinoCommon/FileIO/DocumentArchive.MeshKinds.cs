// Part of the stand-in for the Rhino host: the document file's meshes, points, point clouds, breps, surfaces and texture mappings.
using System;
using Rhino.Geometry;
using Rhino.Render;

namespace Rhino.FileIO
{
    // TODO(meshes): the real codec waits for the meshes helper's Mesh (Vertices.Add, Faces.AddFace, vertex colours),
    // Point(location), PointCloud points, Brep/Surface shapes and TextureMapping data to be on main.
    internal static partial class DocumentArchive
    {
        static bool WriteMeshKind(BinaryArchiveWriter w, GeometryBase g) =>
            g is Mesh || g is Point || g is PointCloud || g is Brep || g is Surface ? throw new NotImplementedException("TODO(meshes): " + g.GetType().Name) : false;

        static GeometryBase ReadMeshKind(BinaryArchiveReader r, string kind) => throw new NotImplementedException("TODO(meshes): " + kind);

        static void WriteTextureMapping(BinaryArchiveWriter w, TextureMapping tm) => throw new NotImplementedException("TODO(meshes)");

        static TextureMapping ReadTextureMapping(BinaryArchiveReader r) => throw new NotImplementedException("TODO(meshes)");
    }
}
