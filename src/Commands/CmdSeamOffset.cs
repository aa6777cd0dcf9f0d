/*
 * Lets the user pick one or more curves and type a single vertical offset, then passes that number
 * to the SetOffsetZ extension on each picked object. RunCommand refuses to run until the EULA
 * check passes, and turns any exception from CommandLogic into a logged Failure. CommandLogic asks
 * for the selection first and the number second, and changes no object unless both prompts
 * succeed.
 */
using System;
using TELSAZO.Grade.Language;
using TELSAZO.Grade.Extensions;

namespace TELSAZO.Grade.Commands
{
    public class CmdSeamOffset : Rhino.Commands.Command
    {
        /// <summary>
        /// Each constructor call overwrites this, so Instance returns the most recently built
        /// command object, or null before one exists.
        /// </summary>
        static CmdSeamOffset _instance;
        public CmdSeamOffset()
        {
            _instance = this;
        }

        public static CmdSeamOffset Instance => _instance;

        /// <summary>
        /// The command-line name, which differs from the class name.
        /// </summary>
        public override string EnglishName => "DLGRSeamOffset";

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
            var go = new Rhino.Input.Custom.GetObject();
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go.SetCommandPrompt(Strings.SelectSeamsToOffset);
            go.EnablePreSelect(true, true);
            go.EnableUnselectObjectsOnExit(true);
            go.AcceptNothing(true);
            // At least one curve is required, with no upper limit; because AcceptNothing is on,
            // pressing Enter finishes with zero objects, which the next check turns into Failure.
            go.GetMultiple(1, -1);

            if (go.ObjectCount == 0)
            {
                return Rhino.Commands.Result.Failure;
            }

            var value = new Rhino.Input.Custom.GetNumber();
            value.SetDefaultNumber(0.0);
            value.SetCommandPrompt(Strings.VerticalOffset);

            // A default of 0.0 is offered; cancelling or any non-number answer returns Failure
            // before any object is touched.
            if (value.Get() != Rhino.Input.GetResult.Number)
            {
                return Rhino.Commands.Result.Failure;
            }

            double offset_value = value.Number();

            foreach (var item in go.Objects())
            {
                // Every selected object gets the same value; there is no per-object prompt.
                item.Object().SetOffsetZ(offset_value);
            }

            return Rhino.Commands.Result.Success;
        }
    }
}
