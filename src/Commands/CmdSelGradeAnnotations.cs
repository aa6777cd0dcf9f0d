/*
 * Selects every object that FindCalviViaAnnotationObjects returns for the document. Before that it
 * runs the EULA gate, and it logs exceptions as the other commands do. The command takes no input,
 * so it can run from scripts without prompting.
 */
using System;
using TELSAZO.Grade.Language;
using TELSAZO.Grade.Extensions;

namespace TELSAZO.Grade.Commands
{
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.ScriptRunner)]
    public class CmdSelGradeAnnotations : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by each constructor call; Instance returns the last one built.
        /// </summary>
        static CmdSelGradeAnnotations _instance;
        public CmdSelGradeAnnotations()
        {
            _instance = this;
        }

        public static CmdSelGradeAnnotations Instance => _instance;

        public override string EnglishName => "SelAnnotations";

        /// <summary>
        /// The help link comes from the localized string table, so each language can point to its
        /// own page.
        /// </summary>
        protected override string CommandContextHelpUrl => Strings.CommandContextHelpUrl_SelGradeAnnotations;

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

        protected Rhino.Commands.Result CommandLogic(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            foreach (var annotation in doc.Objects.FindCalviViaAnnotationObjects())
            {
                // Select(true) adds to the current selection rather than replacing it, so objects
                // that were already selected stay selected.
                annotation.Select(true);
            }
            // Success is returned even when no annotation objects were found.
            return Rhino.Commands.Result.Success;
        }
    }
}
