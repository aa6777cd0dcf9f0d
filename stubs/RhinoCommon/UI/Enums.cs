// Part of the stand-in for the Rhino host.
namespace Rhino.UI
{
    public enum ShowMessageButton
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }

    public enum ShowMessageIcon
    {
        None,
        Error,
        Question,
        Exclamation,
        Information,
        Warning
    }

    public enum ShowMessageResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }

    public enum ShowPanelReason
    {
        Show,
        ShowOnDeactivate,
        Hide,
        HideOnDeactivate
    }
}
