/*
 * Sends log entries at four levels to Rollbar, each carrying DebugInfo's environment dictionary,
 * and lets a failed command open a support dialog. The Rollbar instance is built on first use from
 * a stored token with its dashes removed.
 */
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rollbar;

namespace TELSAZO.Logging
{
    static class Logger
    {
        static IRollbar log;
        static IRollbar Log
        {
            get
            {
                // Configuration happens only on the first access; later calls reuse the same
                // instance.
                if (log == null)
                {
                    string token = TELSAZO.Grade.Properties.Settings.Default.RollbarToken.ToString().Replace("-", string.Empty);
                    log = RollbarLocator.RollbarInstance
                        .Configure(new RollbarLoggerConfig(token));
                }
                return log;
            }
        }
        public static void LogError(object obj)
        {
            Log.Error(obj, DebugInfo.EnvironmentInfo);
        }

        public static void LogWarning(object obj)
        {
            Log.Warning(obj, DebugInfo.EnvironmentInfo);
        }

        public static void LogInfo(object obj)
        {
            Log.Info(obj, DebugInfo.EnvironmentInfo);
        }

        public static void Debug(object obj)
        {
            Log.Debug(obj, DebugInfo.EnvironmentInfo);
        }
        public static void LogError(object obj, string comment)
        {
            var info = DebugInfo.EnvironmentInfo;
            // Adding the key cannot clash, because EnvironmentInfo returns a new dictionary on
            // every read.
            info.Add("UserComment", comment);
            Log.Error(obj, info);
        }

        public static void ManageErrorWithUserFeedbackOpportunity(this System.Exception ex, Rhino.RhinoDoc doc)
        {
            Grade.Views.EtoSupport supportDialog = new Grade.Views.EtoSupport(doc, ex);
            // ShowModal blocks until the support dialog closes, so the calling command returns
            // Failure only afterwards.
            supportDialog.ShowModal(RhinoEtoApp.MainWindow);
        }
    }
}
