/*
 * Hands a URL to the platform's default opener: shell execute on Windows, "open" on macOS,
 * "xdg-open" on Linux. Other platforms do nothing, and any launch error is written to the Rhino
 * command line instead of thrown.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Rhino;

/// <summary>
/// This class is used because on some MacOS versions,
/// they don't open automatically.
/// </summary>
namespace TELSAZO.Grade.Utilities
{
	public static class LinkUtilities
	{
		public static void OpenUrl(string url)
		{
			try
			{
				// Windows
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
				}
				// macOS
				else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
				{
					var psi = new ProcessStartInfo("open");
					// ArgumentList passes the URL as one argument, so spaces need no quoting.
					psi.ArgumentList.Add(url);
					Process.Start(psi);
				}
				// Linux
				else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
				{
					var psi = new ProcessStartInfo("xdg-open");
					psi.ArgumentList.Add(url);
					Process.Start(psi);
				}
			}
			catch (Exception ex)
			{
				RhinoApp.WriteLine($"Could not open link: {url}");
				RhinoApp.WriteLine($"Error: {ex.Message}");
			}
		}
	}
}
