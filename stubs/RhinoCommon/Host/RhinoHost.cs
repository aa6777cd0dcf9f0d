// Part of the stand-in for the Rhino host: what the host has loaded, and the host's own typed commands.
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Rhino.Host
{
    /// <summary>
    /// Marks a static method <c>Result Name(RhinoDoc doc, RunMode mode)</c> as one of the host's own commands
    /// (Layer, Point, Save, Options, ...), found by name in <see cref="RhinoHost.HostCommands"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HostCommandAttribute : Attribute
    {
        public HostCommandAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public static partial class RhinoHost
    {
        /// <summary>The loaded plug-ins, in load order.</summary>
        public static List<PlugIn> PlugIns { get; } = new List<PlugIn>();

        /// <summary>The commands the loaded plug-ins registered.</summary>
        public static List<Command> Commands { get; } = new List<Command>();
    }
}
