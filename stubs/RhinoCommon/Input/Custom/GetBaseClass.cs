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
    public abstract class GetBaseClass
    {
        public T GetSelectedEnumValue<T>() where T : struct, Enum => throw new NotImplementedException();
        public CommandLineOption Option() => throw new NotImplementedException();
        public GetResult Result() => throw new NotImplementedException();
        public Point3d Point() => throw new NotImplementedException();
        public Result CommandResult() => throw new NotImplementedException();
        public double Number() => throw new NotImplementedException();
        public int AddOption(string p0) => throw new NotImplementedException();
        public int AddOption(string p0, string p1) => throw new NotImplementedException();
        public int AddOptionDouble(string p0, ref OptionDouble p1) => throw new NotImplementedException();
        public int AddOptionEnumList<T>(string p0, T p1) where T : struct, Enum => throw new NotImplementedException();
        public int AddOptionEnumList<T>(string p0, T p1, T[] p2) where T : struct, Enum => throw new NotImplementedException();
        public int AddOptionToggle(string p0, ref OptionToggle p1) => throw new NotImplementedException();
        public string StringResult() => throw new NotImplementedException();
        public void AcceptNothing(bool p0) => throw new NotImplementedException();
        public void AcceptNumber(bool p0, bool p1) => throw new NotImplementedException();
        public void AcceptPoint(bool p0) => throw new NotImplementedException();
        public void ClearCommandOptions() => throw new NotImplementedException();
        public void SetCommandPrompt(string p0) => throw new NotImplementedException();
        public void SetDefaultNumber(double p0) => throw new NotImplementedException();
        public void SetDefaultPoint(Point3d p0) => throw new NotImplementedException();
        public void SetDefaultString(string p0) => throw new NotImplementedException();
    }
}
