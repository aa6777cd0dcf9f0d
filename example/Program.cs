// The host's part: loads the plug-in into the Rhino stand-in and runs a script of typed commands,
// from the file named on the command line or from standard input.
using System;
using System.IO;
using Rhino;
using Rhino.Host;

var script = args.Length > 0 ? File.ReadAllText(args[0]) : Console.In.ReadToEnd();
RhinoHost.LoadPlugIn(Path.Combine(AppContext.BaseDirectory, "TELSAZO.Grade.dll"));
RhinoApp.RunScript(script, true);
RhinoHost.Shutdown();
