// Part of the stand-in for the Rhino host.
namespace Rhino.Commands
{
    public enum Result
    {
        Success,
        Cancel,
        Nothing,
        Failure,
        UnknownCommand,
    }

    public enum RunMode
    {
        Interactive,
        Scripted
    }

    [System.Flags]
    public enum Style
    {
        Hidden = 1, ScriptRunner = 2
    }
}
