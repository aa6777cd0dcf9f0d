// Part of the stand-in for the Rhino host: intersections of curves with curves, lines and planes.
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
        public static CurveIntersections CurveCurve(Curve p0, Curve p1, double p2, double p3) => throw new NotImplementedException();
        public static CurveIntersections CurveLine(Curve p0, Line p1, double p2, double p3) => throw new NotImplementedException();
        public static CurveIntersections CurvePlane(Curve p0, Plane p1, double p2) => throw new NotImplementedException();
        public static CurveIntersections CurveSelf(Curve p0, double p1) => throw new NotImplementedException();
    }
}
