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
    public class Layer : ModelComponent
    {
        public Color Color { get; set; }
        public Color PlotColor { get; set; }
        public Guid Id { get; set; }
        public Guid ParentLayerId { get; set; }
        public Layer() { }
        public RenderMaterial RenderMaterial { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsLocked { get; set; }
        public bool IsReference { get; set; }
        public bool IsVisible { get; set; }
        public double PlotWeight { get; set; }
        public int LinetypeIndex { get; set; }
        public string FullPath { get; set; }
        public static string GetLeafName(string p0) => throw new NotImplementedException();
        public static string GetParentName(string p0) => throw new NotImplementedException();
        public string Name { get; set; }
        public void SetPersistentLocking(bool p0) => throw new NotImplementedException();
        public void SetPersistentVisibility(bool p0) => throw new NotImplementedException();
    }
}
