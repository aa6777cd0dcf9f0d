/*
 * Defines the DLGRAbout Rhino command, which opens the about dialog modally over the Rhino main
 * window and returns success once it is closed; any exception is handed to the logger together
 * with the document, and the command then reports failure.
 */
using TELSAZO.Grade.Views;
using TELSAZO.Logging;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Rhino.UI;
using System;

namespace TELSAZO.Grade.Commands
{
    public class CmdAbout : Command
    {
        public CmdAbout()
        {
            // Each construction overwrites Instance, so it refers to the most recently created
            // command object.
            Instance = this;
        }

        public static CmdAbout Instance { get; private set; }

        public override string EnglishName => "DLGRAbout";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                return CommandLogic(doc, mode);
            }
            catch (Exception error)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(error, doc);
                return Result.Failure;
            }
        }

        private Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            CommonDialog dialog = new EtoAbout(doc);
            dialog.ShowDialog(RhinoEtoApp.MainWindow);
            return Result.Success;
        }
    }
}
