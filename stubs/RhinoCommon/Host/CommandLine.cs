// Part of the stand-in for the Rhino host: the command line that runs typed commands.
using System;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.Input.Custom;

namespace Rhino.Host
{
    public static partial class RhinoHost
    {
        /// <summary>
        /// Runs the script's commands until its own tokens are used up; tokens a command leaves are read as
        /// the next command. A nested call (a command that runs a script) inserts its tokens ahead of the rest.
        /// </summary>
        public static bool Run(string script, bool echo)
        {
            var tokens = ScriptInput.Split(script);
            int rest = ScriptInput.Count;
            ScriptInput.PushFront(tokens);
            bool ok = true;
            while (ScriptInput.Count > rest)
            {
                var token = ScriptInput.Next();
                ok &= RunCommand(token) == Result.Success;
            }
            return ok;
        }

        /// <summary>Runs one command by name: a leading '_' is ignored, a leading '-' runs it scripted.</summary>
        public static Result RunCommand(string name)
        {
            name = name.TrimStart('_');
            var mode = RunMode.Interactive;
            if (name.StartsWith("-")) { mode = RunMode.Scripted; name = name.Substring(1).TrimStart('_'); }
            // Enter or Cancel with no command running does nothing
            if (name.Length == 0 || name.Equals("Enter", StringComparison.OrdinalIgnoreCase) || name.Equals("Cancel", StringComparison.OrdinalIgnoreCase)) return Result.Nothing;
            var doc = RhinoDoc.ActiveDoc;
            ScriptInput.Print("Command: " + (mode == RunMode.Scripted ? "-" : "") + name);
            Result result;
            try
            {
                var command = Commands.FirstOrDefault(c => c.EnglishName.Equals(name, StringComparison.OrdinalIgnoreCase));
                var host = HostCommand(name);
                if (command != null) result = command.Run(doc, mode);
                else if (host != null) result = (Result)host.Invoke(null, new object[] { doc, mode });
                else
                {
                    ScriptInput.Print("Unknown command: " + name);
                    return Result.UnknownCommand;
                }
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException t && t.InnerException != null ? t.InnerException : ex;
                ScriptInput.Print("Command " + name + " threw " + inner.GetType().Name + ": " + inner.Message);
                result = Result.Failure;
            }
            foreach (var obj in GetObject.PickedThisCommand) obj.Select(false);
            GetObject.PickedThisCommand.Clear();
            foreach (var plugIn in PlugIns) plugIn.Settings.Save();
            ScriptInput.Print(name + ": " + result);
            return result;
        }

        static MethodInfo HostCommand(string name) =>
            typeof(RhinoHost).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.GetCustomAttribute<HostCommandAttribute>()?.Name.Equals(name, StringComparison.OrdinalIgnoreCase) == true);
    }
}
