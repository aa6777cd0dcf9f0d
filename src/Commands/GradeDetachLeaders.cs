using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

using TELSAZO.Grade;
using TELSAZO.Grade.Extensions;
using TELSAZO.Grade.Language;
using TELSAZO.Logging;

namespace TELSAZO.Grade.Commands
{
    /// <summary>
    /// Hidden from command-line autocomplete, but it can still be run by its name.
    /// </summary>
    [
    CommandStyle(Style.Hidden)
    ]
    public class GradeDetachLeaders : Rhino.Commands.Command
    {
        // This is here to automatically satisfy the singleton pattern requirement for a command.
        private static GradeDetachLeaders _instance;
        public GradeDetachLeaders()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static GradeDetachLeaders Instance => _instance;

        /// <summary>The command name as it appears on the Rhino command line.</summary>
        public override string EnglishName => "DLGRDetachGradeAnnotations";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Licensing.LicenceManagement.EnsureUserHasAcceptedEULA(this.PlugIn)) { return Result.Failure; } // EULA License Check

            try
            {
                return CommandLogic(doc, mode);
            }
            catch (System.Exception Ex)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(Ex, doc);
                return Result.Failure;
            }
        }

        private Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            // Any answer other than OK ends the command without changing the document.
            if (MessageBox.Show(Strings.DetachAnnotationWarning, MessageBoxButtons.OKCancel, MessageBoxType.Warning, MessageBoxDefaultButton.Cancel) != DialogResult.Ok) { return Result.Nothing; }

            // So basically what we're going to do here is to loop over the annotations in the scene and "cleanup" any remaining "phantom" leader lines.
            // while not changing any of the mark up attributes.

            // 1. Find any grade annotations in the scene
            List<RhinoObject> grade_objects = doc.Objects.GetSelectedObjects(false, false).ToList();
            // With nothing selected, the whole document is processed; with a selection, only the
            // annotation objects in it are processed.
            if (grade_objects.Count == 0)
            {
                // Nothing is selected.
                doc.DetachAllCalviViaContent();
            }
            else
            {
                // Only the selection provided
                foreach (var item in grade_objects)
                {
                    // The type check keeps the cast from producing null for objects that are not
                    // annotations.
                    if (item.ObjectType == ObjectType.Annotation)
                        (item as AnnotationObjectBase).DetachDynamicCalviViaContent();
                }
            }

            doc.Views.ActiveView.Redraw();

            return Result.Success;
        }
    }
}
