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
    public class LayerTable : CommonComponentTable<Layer>
    {
        public IEnumerator<Layer> GetEnumerator() => throw new NotImplementedException();
        public Layer this[int index] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public RhinoDoc Document { get; set; }
        public int Add(Layer p0) => throw new NotImplementedException();
        public int Count { get; set; }
        public int CurrentLayerIndex { get; set; }
        public int FindByFullPath(string p0, int p1) => throw new NotImplementedException();
    }
}
