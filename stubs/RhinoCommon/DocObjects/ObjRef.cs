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

namespace Rhino.DocObjects
{
    public class ObjRef
    {
        public Brep Brep() => throw new NotImplementedException();
        public Curve Curve() => throw new NotImplementedException();
        public Curve CurveParameter(out double p0) => throw new NotImplementedException();
        public GeometryBase Geometry() => throw new NotImplementedException();
        public Guid ObjectId { get; set; }
        public Mesh Mesh() => throw new NotImplementedException();
        public Point3d SelectionPoint() => throw new NotImplementedException();
        public RhinoObject Object() => throw new NotImplementedException();
        public Surface Surface() => throw new NotImplementedException();
    }
}
