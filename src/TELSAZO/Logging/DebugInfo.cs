/*
 * Builds a fresh dictionary of environment, plug-in version and Rhino session details on every
 * read of EnvironmentInfo, and Logger attaches it to each report. Because each read returns a new
 * instance, a caller may add keys to it without changing later reads.
 */
using Rhino;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using BELVOVEX.GradingTools;
namespace TELSAZO.Logging
{
    static class DebugInfo
    {
        internal static IDictionary<string, object> EnvironmentInfo
        {
            get
            {
                // The nullable Rhino licence strings fall back to empty strings, and the Rhino
                // flags and version are formatted as text, while UserInteractive stays a boxed
                // bool.
                return new Dictionary<string, object>()
                {
                    { "UserName", System.Environment.UserName },
                    { "PlugInVersion", Assembly.GetExecutingAssembly().GetName().Version.ToString() },
                    { "PlugInInformationalVersion", FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion},
                    { "MachineName", System.Environment.MachineName },
                    { "CurrentDirectory", System.Environment.CurrentDirectory },
                    { "UserInteractive", System.Environment.UserInteractive },
                    { "IsPreRelease", string.Format("{0}", RhinoApp.IsPreRelease) },
                    { "IsRunningAutomated", string.Format("{0}", RhinoApp.IsRunningAutomated)},
                    { "IsRunningHeadless", string.Format("{0}", RhinoApp.IsRunningHeadless)},
                    { "LicenseUserName", RhinoApp.LicenseUserName ?? "" },
                    { "LicenseUserOrganization", RhinoApp.LicenseUserOrganization ?? "" },
                    { "LoggedInUserName", RhinoApp.LoggedInUserName ?? "" },
                    { "SerialNumber", RhinoApp.SerialNumber ?? "" },
                    { "Version", string.Format("{0}", RhinoApp.Version) }
                };
            }
        }
    }
}
