// Part of the stand-in for the Rhino host: Rhino's message box, answered on the command line.
using System;
using Rhino.Host.EtoPlatform;

namespace Rhino.UI
{
    public static class Dialogs
    {
        /// <summary>Prints title and message; one that asks takes an answer token (see ModalDriver.Ask).</summary>
        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            string[] answers;
            switch (buttons)
            {
                case ShowMessageButton.OKCancel: answers = new[] { "OK", "Cancel" }; break;
                case ShowMessageButton.YesNo: answers = new[] { "Yes", "No" }; break;
                case ShowMessageButton.YesNoCancel: answers = new[] { "Yes", "No", "Cancel" }; break;
                case ShowMessageButton.RetryCancel: answers = new[] { "Retry", "Cancel" }; break;
                case ShowMessageButton.AbortRetryIgnore: answers = new[] { "Abort", "Retry", "Ignore" }; break;
                default: answers = new[] { "OK" }; break;
            }
            var answer = ModalDriver.Ask(title, message, answers, answers[0]);
            return Enum.Parse<ShowMessageResult>(answer);
        }
    }
}
