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

namespace Rhino
{
    public static class RhinoApp
    {
        public static event EventHandler Initialized;
        public static Version Version { get; set; }
        public static bool IsPreRelease { get; set; }
        public static bool IsRunningAutomated { get; set; }
        public static bool IsRunningHeadless { get; set; }
        public static bool RunScript(string p0, bool p1) => throw new NotImplementedException();
        public static int ExeServiceRelease { get; set; }
        public static int ExeVersion { get; set; }
        public static string LicenseUserName { get; set; }
        public static string LicenseUserOrganization { get; set; }
        public static string LoggedInUserName { get; set; }
        public static string SerialNumber { get; set; }
        public static void WriteLine(string p0) => throw new NotImplementedException();
        public static void WriteLine(string p0, object p1) => throw new NotImplementedException();
    }
}
