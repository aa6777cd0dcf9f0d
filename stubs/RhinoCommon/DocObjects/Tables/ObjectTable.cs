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

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable
    {
        public Guid Add(GeometryBase p0) => throw new NotImplementedException();
        public Guid Add(GeometryBase p0, ObjectAttributes p1) => throw new NotImplementedException();
        public Guid AddCurve(Curve p0, ObjectAttributes p1) => throw new NotImplementedException();
        public Guid AddInstanceObject(int p0, Transform p1) => throw new NotImplementedException();
        public Guid AddLeader(Leader p0, ObjectAttributes p1) => throw new NotImplementedException();
        public Guid AddLine(Line p0) => throw new NotImplementedException();
        public Guid AddLine(Line p0, ObjectAttributes p1) => throw new NotImplementedException();
        public Guid AddLinearDimension(LinearDimension p0, ObjectAttributes p1) => throw new NotImplementedException();
        public Guid AddMesh(Mesh p0, ObjectAttributes p1) => throw new NotImplementedException();
        public Guid AddPolyline(IEnumerable<Point3d> p0) => throw new NotImplementedException();
        public Guid AddPolyline(IEnumerable<Point3d> p0, ObjectAttributes p1) => throw new NotImplementedException();
        public Guid AddTextDot(string p0, Point3d p1) => throw new NotImplementedException();
        public Guid Transform(Guid p0, Transform p1, bool p2) => throw new NotImplementedException();
        public IEnumerable<RhinoObject> GetSelectedObjects(bool p0, bool p1) => throw new NotImplementedException();
        public RhinoDoc Document { get; set; }
        public RhinoObject Find(Guid p0) => throw new NotImplementedException();
        public RhinoObject FindId(Guid p0) => throw new NotImplementedException();
        public RhinoObject[] FindByFilter(ObjectEnumeratorSettings p0) => throw new NotImplementedException();
        public RhinoObject[] FindByLayer(Layer p0) => throw new NotImplementedException();
        public RhinoObject[] FindByObjectType(ObjectType p0) => throw new NotImplementedException();
        public bool Delete(ObjRef objref, bool quiet) => throw new NotImplementedException();
        public bool Delete(RhinoObject p0) => throw new NotImplementedException();
        public bool Delete(RhinoObject p0, bool p1) => throw new NotImplementedException();
        public bool Delete(RhinoObject p0, bool p1, bool p2) => throw new NotImplementedException();
        public bool Hide(Guid p0, bool p1) => throw new NotImplementedException();
        public bool Replace(Guid p0, Leader p1) => throw new NotImplementedException();
        public bool Replace(ObjRef p0, Curve p1) => throw new NotImplementedException();
        public bool Show(Guid p0, bool p1) => throw new NotImplementedException();
    }
}
