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

namespace Rhino.Runtime
{
    public static class HostUtils
    {
        public static bool RunningInMono { get; set; }
        public static bool RunningOnOSX { get; set; }
        public static string OperatingSystemBuildNumber { get; set; }
        public static string OperatingSystemInstallationType { get; set; }
        public static string OperatingSystemProductName { get; set; }
        public static string OperatingSystemVersion { get; set; }
    }
}
