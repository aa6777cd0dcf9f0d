// Part of the stand-in for the Rhino host.
namespace Rhino.PlugIns
{
    public enum LoadReturnCode
    {
        Success,
        ErrorShowDialog,
        ErrorNoDialog
    }

    public enum PlugInLoadTime
    {
        Disabled,
        AtStartup,
        WhenNeeded,
        WhenNeededIgnoreDockingBars,
        WhenNeededOrOptionsDialog,
        WhenNeededOrTabbedDockBar
    }
}
