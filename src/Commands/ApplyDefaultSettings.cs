/*
 * Hidden command that resets the plug-in settings by calling the shared settings object's default
 * method with true, then confirms on the command line; exceptions go to the logger and the command
 * returns Failure.
 */
using System;
using TELSAZO.Grade.Extensions;
using TELSAZO.Logging;
using Rhino;
using Rhino.Commands;

namespace TELSAZO.Grade.Commands
{
    [CommandStyle(Style.Hidden)]
    public class ApplyDefaultSettings : Command
    {
        public ApplyDefaultSettings()
        {
            // The constructed instance is kept so other code can reach this command through
            // Instance.
            _instance = this;
        }

        private static ApplyDefaultSettings _instance;

        public static ApplyDefaultSettings Instance => _instance;
        public override string EnglishName => "DLGRApplyDefaultSettings";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                return CommandLogic(doc, mode);
            }
            catch (Exception ex)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
                return Result.Failure;
            }
        }

        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            CalviViaPlugIn.Instance.Settings.ApplyDefaultSettings(true);
            RhinoApp.WriteLine("Default Settings Applied!");
            return Result.Success;
        }
    }
}
