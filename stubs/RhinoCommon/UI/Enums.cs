// Part of the stand-in for the Rhino host.
namespace Rhino.UI
{
    public enum ShowMessageButton
    {
        OK
    }

    public enum ShowMessageIcon
    {
        Warning
    }

    public enum ShowMessageResult
    {
        OK
    }

    public enum ShowPanelReason
    {
        Show,
        ShowOnDeactivate,
        Hide,
        HideOnDeactivate
    }
}
