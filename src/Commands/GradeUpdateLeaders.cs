/*
 * Recomputes the content of dynamic annotations in the document through
 * UpdateDynamicCalviViaContent, then redraws the active view. It asks the user for nothing and is
 * wrapped in the usual EULA check and error logging.
 */
using System;
using TELSAZO.Grade.Language;
using TELSAZO.Grade.Extensions;

namespace TELSAZO.Grade.Commands
{
    public class GradeUpdateLeaders : Rhino.Commands.Command
    {
        static GradeUpdateLeaders _instance;
        public GradeUpdateLeaders()
        {
            _instance = this;
        }

        public static GradeUpdateLeaders Instance => _instance;

        /// <summary>
        /// The command-line name shares no wording with the class name, so search for this string
        /// when locating the command.
        /// </summary>
        public override string EnglishName => "DLGRRecalculateGradeAnnotations";

        protected override string CommandContextHelpUrl => Strings.CommandContextHelpUrl_UpdateLeaders;

        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (TELSAZO.Licensing.LicenceManagement.EnsureUserHasAcceptedEULA(this.PlugIn) == false)
            {
                return Rhino.Commands.Result.Failure;
            }

            try
            {
                return CommandLogic(doc, mode);
            }
            catch (Exception e)
            {
                TELSAZO.Logging.Logger.ManageErrorWithUserFeedbackOpportunity(e, doc);
                return Rhino.Commands.Result.Failure;
            }
        }

        Rhino.Commands.Result CommandLogic(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            doc.UpdateDynamicCalviViaContent();
            // The redraw follows the update so that the recomputed content shows in the active
            // view right away.
            doc.Views.ActiveView.Redraw();

            return Rhino.Commands.Result.Success;
        }
    }
}
