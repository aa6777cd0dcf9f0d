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

namespace Rhino.Input.Custom
{
    public class GetObject : GetBaseClass
    {
        public GetObject() { }
        public GetResult Get() => throw new NotImplementedException();
        public GetResult GetMultiple(int p0, int p1) => throw new NotImplementedException();
        public ObjRef Object(int p0) => throw new NotImplementedException();
        public ObjRef[] Objects() => throw new NotImplementedException();
        public ObjectType GeometryFilter { get; set; }
        public bool SubObjectSelect { get; set; }
        public int ObjectCount { get; set; }
        public void DisablePreSelect() => throw new NotImplementedException();
        public void EnableClearObjectsOnEntry(bool p0) => throw new NotImplementedException();
        public void EnablePreSelect(bool p0, bool p1) => throw new NotImplementedException();
        public void EnableUnselectObjectsOnExit(bool p0) => throw new NotImplementedException();
    }
}
