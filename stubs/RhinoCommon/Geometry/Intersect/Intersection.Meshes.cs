// Part of the stand-in for the Rhino host: intersections and projections with meshes, surfaces and breps.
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

namespace Rhino.Geometry.Intersect
{
    public static partial class Intersection
    {
        public static CurveIntersections CurveSurface(Curve p0, Surface p1, double p2, double p3) => throw new NotImplementedException();
        public static Point3d[] MeshLine(Mesh p0, Line p1, out int[] p2) => throw new NotImplementedException();
        public static Point3d[] ProjectPointsToBreps(IEnumerable<Brep> p0, IEnumerable<Point3d> p1, Vector3d p2, double p3) => throw new NotImplementedException();
        public static Point3d[] ProjectPointsToMeshes(IEnumerable<Mesh> p0, IEnumerable<Point3d> p1, Vector3d p2, double p3) => throw new NotImplementedException();
        public static bool CurveBrep(Curve p0, Brep p1, double p2, double p3, out double[] p4) => throw new NotImplementedException();
        public static double MeshRay(Mesh p0, Ray3d p1) => throw new NotImplementedException();
    }
}
