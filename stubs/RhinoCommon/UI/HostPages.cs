// Part of the stand-in for the Rhino host: Rhino's Options and Document Properties dialogs, with the plug-ins' pages.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Commands;
using Rhino.Host;
using Rhino.Host.EtoPlatform;

namespace Rhino.UI
{
    /// <summary>The host commands that reach the plug-ins' option pages.</summary>
    internal static class HostPages
    {
        /// <summary>The Options command: every page the loaded plug-ins give through OptionsDialogPages.</summary>
        [HostCommand("Options")]
        public static Result Options(RhinoDoc doc, RunMode mode) =>
            Show("Options", RhinoHost.PlugIns.SelectMany(p => p.GetOptionsPages()).ToList());

        /// <summary>The DocumentProperties command: every page the loaded plug-ins give for the document.</summary>
        [HostCommand("DocumentProperties")]
        public static Result DocumentProperties(RhinoDoc doc, RunMode mode) =>
            Show("Document Properties", RhinoHost.PlugIns.SelectMany(p => p.GetDocumentPropertiesPages(doc)).ToList());

        /// <summary>
        /// Each page's control is made and shown, then the page activated (OnActivate(true)); the dialog is driven
        /// by tokens: OK/Enter applies every page (OnApply) and closes, Cancel calls OnCancel.
        /// </summary>
        static Result Show(string title, List<OptionsDialogPage> pages)
        {
            HeadlessPlatform.EnsureInitialized();
            var shown = new List<(string, Eto.Forms.Control, Func<bool>, Action)>();
            foreach (var page in pages)
            {
                var control = page.PageControl as Eto.Forms.Control ?? new Eto.Forms.Panel();
                ModalDriver.Load(control);
                page.OnActivate(true);
                shown.Add((page.EnglishPageTitle, control, page.OnApply, page.OnCancel));
            }
            return ModalDriver.ShowPages(title, shown) ? Result.Success : Result.Cancel;
        }
    }
}
