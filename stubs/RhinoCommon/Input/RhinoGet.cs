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

namespace Rhino.Input
{
    public static class RhinoGet
    {
        public static Result GetInteger(string p0, bool p1, ref int p2, int p3, int p4) => throw new NotImplementedException();
        public static Result GetMultipleObjects(string p0, bool p1, ObjectType p2, out ObjRef[] p3) => throw new NotImplementedException();
        public static Result GetOneObject(string p0, bool p1, ObjectType p2, out ObjRef p3) => throw new NotImplementedException();
        public static Result GetRectangle(string p0, out Point3d[] p1) => throw new NotImplementedException();
        public static Result GetString(string p0, bool p1, ref string p2) => throw new NotImplementedException();
    }
}
