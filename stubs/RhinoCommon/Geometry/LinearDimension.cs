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
    public class LinearDimension : Dimension
    {
        public DimensionStyle.ArrowFit ArrowFit { get; set; }
        public static LinearDimension Create(AnnotationType p0, DimensionStyle p1, Plane p2, Vector3d p3, Point3d p4, Point3d p5, Point3d p6, double p7) => throw new NotImplementedException();
        public bool Get3dPoints(out Point3d p0, out Point3d p1, out Point3d p2, out Point3d p3, out Point3d p4, out Point3d p5) => throw new NotImplementedException();
    }
}
