// Part of the stand-in for the Rhino host: the application, its command line and RunScript.
using System;
using Rhino.Host;

namespace Rhino
{
    public static class RhinoApp
    {
        public static event EventHandler Initialized;
        internal static void RaiseInitialized() => Initialized?.Invoke(null, EventArgs.Empty);

        public static Version Version => new Version(8, 0, 0, 0);
        public static int ExeVersion => 8;
        public static int ExeServiceRelease => 0;
        public static bool IsPreRelease => false;
        public static bool IsRunningAutomated => false;
        public static bool IsRunningHeadless => true;
        public static string LicenseUserName => Environment.UserName;
        public static string LicenseUserOrganization => string.Empty;
        public static string LoggedInUserName => Environment.UserName;
        public static string SerialNumber => string.Empty;

        public static void WriteLine(string message) => ScriptInput.Print(message);
        public static void WriteLine(string format, object arg0) => ScriptInput.Print(string.Format(format, arg0));

        /// <summary>Runs typed input: commands and the answers to their prompts (see <see cref="RhinoHost.Run"/>).</summary>
        public static bool RunScript(string script, bool echo) => RhinoHost.Run(script, echo);
    }
}
