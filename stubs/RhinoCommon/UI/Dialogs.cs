// Part of the stand-in for the Rhino host: Rhino's message box, answered on the command line.
using Rhino.Host.EtoPlatform;

namespace Rhino.UI
{
    public static class Dialogs
    {
        /// <summary>Prints title and message; the script answers OK (see ModalDriver.Ask).</summary>
        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            ModalDriver.Ask(title, message, new[] { "OK" }, "OK");
            return ShowMessageResult.OK;
        }
    }
}
