// Part of the stand-in for the Rhino host: loading a plug-in from its file, the first document, and shutting down.
using System;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino.Host
{
    public static partial class RhinoHost
    {
        /// <summary>
        /// Loads the plug-in assembly from its file: creates its PlugIn subclass, calls OnLoad, and creates one
        /// instance of every public non-abstract Command in it; then opens a new document.
        /// </summary>
        public static PlugIn LoadPlugIn(string assemblyPath)
        {
            var assembly = Assembly.LoadFrom(assemblyPath);
            var type = assembly.GetExportedTypes().Single(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            var plugIn = (PlugIn)Activator.CreateInstance(type);
            string message = null;
            var rc = plugIn.Load(ref message);
            if (rc != LoadReturnCode.Success)
                throw new InvalidOperationException($"{type.Name} did not load: {rc} {message}");
            PlugIns.Add(plugIn);
            foreach (var commandType in assembly.GetExportedTypes().Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var command = (Command)Activator.CreateInstance(commandType);
                command.PlugIn = plugIn;
                Commands.Add(command);
            }
            RhinoApp.RaiseInitialized();
            NewDocument();
            return plugIn;
        }

        /// <summary>Closes the active document and makes a new one active (millimetres, tolerance 0.01).</summary>
        public static RhinoDoc NewDocument()
        {
            RhinoDoc.ActiveDoc?.Close();
            return RhinoDoc.CreateNew();
        }

        /// <summary>Closes the document and shuts the plug-ins down; their settings are saved.</summary>
        public static void Shutdown()
        {
            RhinoDoc.ActiveDoc?.Close();
            foreach (var plugIn in PlugIns) plugIn.Shutdown();
            PlugIns.Clear();
            Commands.Clear();
        }
    }
}
