// Part of the stand-in for the Rhino host.
namespace Rhino.PlugIns
{
    public enum LoadReturnCode
    {
        Success,
    }

    public enum PlugInLoadTime
    {
        WhenNeeded,
    }
}
