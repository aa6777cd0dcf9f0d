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
    public struct Sphere
    {
        public Brep ToBrep() => throw new NotImplementedException();
        public Sphere(Point3d p0, double p1) { }
    }
}
