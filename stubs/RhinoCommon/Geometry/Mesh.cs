// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;

namespace Rhino.Geometry
{
    public class Mesh : GeometryBase
    {
        public static Curve[] CreateContourCurves(Mesh p0, Plane p1) => throw new NotImplementedException();
        public static Curve[] CreateContourCurves(Mesh p0, Point3d p1, Point3d p2, double p3, double p4) => throw new NotImplementedException();
        public static Curve[] CreateContourCurves(Mesh p0, Point3d p1, Point3d p2, double p3) => throw new NotImplementedException();
        public static Mesh CreateFromPlane(Plane p0, Interval p1, Interval p2, int p3, int p4) => throw new NotImplementedException();
        public static Mesh CreatePatch(Polyline p0, double p1, Surface p2, IEnumerable<Curve> p3, IEnumerable<Curve> p4, IEnumerable<Point3d> p5, bool p6, int p7) => throw new NotImplementedException();
        public Mesh DuplicateMesh() => throw new NotImplementedException();
        public Mesh Offset(double p0, bool p1) => throw new NotImplementedException();
        public Mesh() { }
        public MeshFaceList Faces { get; set; }
        public MeshFaceNormalList FaceNormals { get; set; }
        public MeshVertexColorList VertexColors { get; set; }
        public MeshVertexList Vertices { get; set; }
        public MeshVertexNormalList Normals { get; set; }
        public static Mesh[] CreateFromBrep(Brep p0, MeshingParameters p1) => throw new NotImplementedException();
        public Polyline[] GetNakedEdges() => throw new NotImplementedException();
        public bool Compact() => throw new NotImplementedException();
        public bool IsClosed { get; set; }
        public double Volume() => throw new NotImplementedException();
        public void Append(IEnumerable<Mesh> p0) => throw new NotImplementedException();
        public void Append(Mesh p0) => throw new NotImplementedException();
        public void Flip(bool p0, bool p1, bool p2) => throw new NotImplementedException();
        public void RebuildNormals() => throw new NotImplementedException();
        public void Unweld(double p0, bool p1) => throw new NotImplementedException();
    }
}
