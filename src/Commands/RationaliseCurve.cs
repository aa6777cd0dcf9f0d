/*
 * Replaces selected curves with polylines built from points that ExtractRationalPointsOptimised
 * returns. It uses the document's model tolerance and the minimum and maximum lengths stored in
 * document settings. Two toggles sit beside the selection prompt: whether to delete the input, and
 * whether output goes to the input's layer or the current layer. Their choices carry over to later
 * runs through static fields, but they are saved only after every curve converts. Redrawing is
 * switched off while objects are added, and it is switched back on in finally.
 */
using System;
using TELSAZO.Grade.Language;
using TELSAZO.Grade.Extensions;

namespace TELSAZO.Grade.Commands
{
    public class RationaliseCurve : Rhino.Commands.Command
    {
        static RationaliseCurve _instance;
        public RationaliseCurve()
        {
            _instance = this;
        }

        public static RationaliseCurve Instance => _instance;

        public override string EnglishName => "DLGRRationaliseCurve";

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
            var model_tolerance = doc.ModelAbsoluteTolerance;
            // Tolerance and precision are fixed here, not read from settings; only the model
            // tolerance and the length limits vary by document.
            var tolerance = 1.5;
            var precision = 1.5;
            var min_length = CalviViaPlugIn.Instance.DocumentSettings.GetPolylineConvertMinLength();
            var max_length = CalviViaPlugIn.Instance.DocumentSettings.GetPolylineConvertMaxLength();

            // Seeding from the statics makes the previous successful run's choices the defaults.
            bool useCurrentLayer = _sticky_target_output;
            bool deleteInput = _sticky_delete_input;
            // The false label comes first and the true label second, so true shows Current and
            // means the output is placed on the current layer.
            Rhino.Input.Custom.OptionToggle outputTargetOption = new Rhino.Input.Custom.OptionToggle(useCurrentLayer, Strings.Input, Strings.Current);
            // Here true shows Yes and means each input curve is deleted once its polyline is
            // added.
            Rhino.Input.Custom.OptionToggle deleteInputOption = new Rhino.Input.Custom.OptionToggle(deleteInput, Strings.No, Strings.Yes);

            var go = new Rhino.Input.Custom.GetObject();
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go.SetCommandPrompt(Strings.SelectCurveToRationalise);
            go.EnablePreSelect(true, true);
            go.EnableUnselectObjectsOnExit(true);
            go.AcceptNothing(true);

            while (true)
            {
                // Options are cleared and added again on every pass, so the prompt always shows
                // the toggles' latest values.
                go.ClearCommandOptions();
                var optDeleteInput = go.AddOptionToggle(Strings.DeleteInputOption, ref deleteInputOption);
                var optOutputTarget = go.AddOptionToggle(Strings.OutputTarget, ref outputTargetOption);
                // A minimum and maximum of 0 let the user pick any number of curves.
                var res = go.GetMultiple(0, 0);
                if (res == Rhino.Input.GetResult.Option)
                {
                    var o = go.Option();
                    if (o != null)
                    {
                        // Clicking an option flips the toggle's CurrentValue; it is copied into
                        // the local here because the later steps read the locals.
                        if (o.Index == optOutputTarget)
                            useCurrentLayer = outputTargetOption.CurrentValue;

                        if (o.Index == optDeleteInput)
                            deleteInput = deleteInputOption.CurrentValue;
                    }

                    // An option click is not a selection, so the prompt is shown again.
                    continue;
                }

                if (res == Rhino.Input.GetResult.Cancel)
                    return Rhino.Commands.Result.Cancel;

                // Picked objects or Enter with nothing both leave the loop; the checks below
                // decide what happens next.
                break;
            }

            if (go.CommandResult() != Rhino.Commands.Result.Success)
                return go.CommandResult();

            // Enter with nothing selected ends with Failure.
            if (go.ObjectCount == 0)
                return Rhino.Commands.Result.Failure;

            // Redraw stays off while the polylines are added; finally turns it back on even if a
            // curve throws or the loop returns early.
            doc.Views.RedrawEnabled = false;
            try
            {
                foreach (var obj in go.Objects())
                {
                    // Returning here leaves any polylines already added in the document and does
                    // not save the sticky choices.
                    if (obj == null)
                        return Rhino.Commands.Result.Failure;

                    // Attributes are duplicated so that setting LayerIndex changes only the new
                    // polyline's attributes, not the input object's.
                    var attributes = obj.Object().Attributes.Duplicate();
                    var geometry = obj.Curve();

                    if (useCurrentLayer)
                    {
                        attributes.LayerIndex = doc.Layers.CurrentLayerIndex;
                    }
                    var points = geometry.ExtractRationalPointsOptimised(model_tolerance, tolerance, min_length, max_length, precision);
                    var polyline = new Rhino.Geometry.Polyline(points);
                    doc.Objects.AddPolyline(polyline, attributes);

                    if (deleteInput)
                    {
                        // The input is deleted only after its replacement is added; quiet
                        // suppresses the delete messages.
                        doc.Objects.Delete(obj, quiet: true);
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged; RunCommand's handler logs it and returns
                // Failure.
                throw;
            }
            finally
            {
                doc.Views.RedrawEnabled = true;
            }

            // This point is reached only if every curve converted, so cancelled or failed runs
            // keep the earlier defaults.
            _sticky_delete_input = deleteInput;
            _sticky_target_output = useCurrentLayer;
            return Rhino.Commands.Result.Success;
        }

        /// <summary>
        /// Static, so the choices last for the session; the defaults are output on the input's
        /// layer and deleting the input.
        /// </summary>
        static bool _sticky_target_output = false;
        static bool _sticky_delete_input = true;
    }
}
