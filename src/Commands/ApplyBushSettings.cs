/*
 * Hidden command that applies the plug-in's bush settings through the shared plug-in settings
 * object and confirms on the command line; any exception goes to the logger and the command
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
    public class ApplyBushSettings : Command
    {
        public ApplyBushSettings()
        {
            // Rhino constructs the command once, so the constructor keeps that instance for the
            // static accessor.
            _instance = this;
        }

        private static ApplyBushSettings _instance;

        public static ApplyBushSettings Instance => _instance;
        public override string EnglishName => "DLGRApplyBushSettings";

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
            CalviViaPlugIn.Instance.Settings.ApplyBushSettings();
            RhinoApp.WriteLine("Bush Settings Applied!");
            return Result.Success;
        }
    }
}
