// Part of the stand-in for the Rhino host: contours of a mesh.
using System;

namespace Rhino.Geometry
{
    public partial class Mesh
    {
        public static Curve[] CreateContourCurves(Mesh meshToContour, Plane sectionPlane) => throw new NotImplementedException();
        public static Curve[] CreateContourCurves(Mesh meshToContour, Point3d contourStart, Point3d contourEnd, double interval, double tolerance) => throw new NotImplementedException();
        public static Curve[] CreateContourCurves(Mesh meshToContour, Point3d contourStart, Point3d contourEnd, double interval) => throw new NotImplementedException();
    }
}
