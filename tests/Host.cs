using Rhino;
using Rhino.Host;
using Xunit;

/// <summary>
/// The one loaded plug-in that every test shares, with its settings in a temporary folder. The EULA is
/// accepted once, through its dialog, the first time a test asks for a document.
/// </summary>
public static class Host
{
    static bool _started;
    static StringWriter _out;

    public static string SettingsDir { get; } = Path.Combine(Path.GetTempPath(), "grade-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>A new active document behind the accepted EULA.</summary>
    public static RhinoDoc NewDoc()
    {
        if (!_started)
        {
            _started = true;
            Environment.SetEnvironmentVariable("RHINO_SETTINGS_DIR", SettingsDir);
            RhinoHost.LoadPlugIn(PlugInPath);
            var output = Run("DLGRElevationDot \"I have read\" Agree Cancel");
            Assert.Contains("I have read", output);
        }
        return RhinoHost.NewDocument();
    }

    public static string PlugInPath => typeof(TELSAZO.Grade.CalviViaPlugIn).Assembly.Location;

    /// <summary>Shuts the host down and loads the plug-in again, as a new session of Rhino would.</summary>
    public static void Restart()
    {
        NewDoc();
        RhinoHost.Shutdown();
        RhinoHost.LoadPlugIn(PlugInPath);
    }

    /// <summary>The plug-in's settings file.</summary>
    public static string SettingsFile => Path.Combine(SettingsDir, "TELSAZO.Grade.settings.json");

    /// <summary>Runs typed input and returns what it printed.</summary>
    public static string Run(string script)
    {
        _out = new StringWriter();
        ScriptInput.Out = _out;
        ScriptInput.Clear();
        RhinoApp.RunScript(script, true);
        return _out.ToString();
    }
}

[CollectionDefinition("host", DisableParallelization = true)]
public class HostCollection { }
