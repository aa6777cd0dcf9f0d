// Part of the stand-in for the Rhino host: facts about the machine the host runs on.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime
{
    public static class HostUtils
    {
        public static bool RunningInMono => Type.GetType("Mono.Runtime") != null;
        public static bool RunningOnOSX => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
        public static string OperatingSystemProductName => RuntimeInformation.OSDescription;
        public static string OperatingSystemVersion => Environment.OSVersion.Version.ToString();
        public static string OperatingSystemBuildNumber => Environment.OSVersion.Version.Build.ToString();
        public static string OperatingSystemInstallationType => RuntimeInformation.OSArchitecture.ToString();
    }
}
