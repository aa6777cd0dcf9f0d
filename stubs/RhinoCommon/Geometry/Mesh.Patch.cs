// Part of the stand-in for the Rhino host: Mesh.CreatePatch, a constrained Delaunay triangulation in plan.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public partial class Mesh
    {
        public static Mesh CreatePatch(Polyline outerBoundary, double angleToleranceRadians, Surface pullbackSurface, IEnumerable<Curve> innerBoundaryCurves, IEnumerable<Curve> innerBothSideCurves, IEnumerable<Point3d> innerPoints, bool trimback, int divisions) => throw new NotImplementedException();
    }
}
