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
    public class GetPoint : GetBaseClass
    {
        public Color DynamicDrawColor { get; set; }
        public Curve PointOnCurve(out double p0) => throw new NotImplementedException();
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;
        public GetPoint() { }
        public GetResult Get() => throw new NotImplementedException();
        public bool Constrain(Curve p0, bool p1) => throw new NotImplementedException();
        public bool ConstrainToConstructionPlane(bool p0) => throw new NotImplementedException();
        public void SetBasePoint(Point3d p0, bool p1) => throw new NotImplementedException();
    }
}
