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
        CancelModelessDialog,
        ExitRhino
    }

    public enum RunMode
    {
        Interactive,
        Scripted
    }

    [System.Flags]
    public enum Style
    {
        None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4, DoNotRepeat = 8, NotUndoable = 16
    }
}
