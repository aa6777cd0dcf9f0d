// Part of the stand-in for the Rhino host: docked panels, shown on the command line (non-modal: they read no tokens).
using System;
using System.Collections.Generic;
using Rhino.Host;
using Rhino.Host.EtoPlatform;

namespace Rhino.UI
{
    public static class Panels
    {
        /// <summary>The panels made so far, one per panel id and document, and whether each is shown.</summary>
        static readonly Dictionary<(Guid, uint), (Eto.Forms.Control Panel, bool Visible)> _panels = new Dictionary<(Guid, uint), (Eto.Forms.Control, bool)>();

        /// <summary>The panel classes the plug-ins registered, by id.</summary>
        static readonly Dictionary<Guid, Type> _registered = new Dictionary<Guid, Type>();

        /// <summary>Makes a panel class known to the host; its id is the class's Guid attribute.</summary>
        public static void RegisterPanel(PlugIns.PlugIn plugIn, Type panelType, string caption, System.Drawing.Icon icon) =>
            _registered[panelType.GUID] = panelType;

        static uint ActiveSerial => RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;

        /// <summary>The panel made for the active document, or null (for tests, which reach into a panel as a user would click).</summary>
        internal static Eto.Forms.Control Panel(Guid panelId) => _panels.TryGetValue((panelId, ActiveSerial), out var p) ? p.Panel : null;

        public static bool IsPanelVisible(Guid panelId) => _panels.TryGetValue((panelId, ActiveSerial), out var p) && p.Visible;

        /// <summary>
        /// Shows the panel for the active document: made the first time (the panel class with this id, given the
        /// document's serial number), told it is shown, then printed like a dialog as the user sees it.
        /// </summary>
        public static void OpenPanel(Guid panelId)
        {
            uint serial = ActiveSerial;
            if (!_panels.TryGetValue((panelId, serial), out var entry))
            {
                if (!_registered.TryGetValue(panelId, out var type)) throw new ArgumentException($"No panel registered with id {panelId}");
                HeadlessPlatform.EnsureInitialized();
                var withSerial = type.GetConstructor(new[] { typeof(uint) });
                var panel = (Eto.Forms.Control)(withSerial != null ? withSerial.Invoke(new object[] { serial }) : Activator.CreateInstance(type));
                entry = (panel, false);
            }
            if (entry.Visible) return;
            _panels[(panelId, serial)] = (entry.Panel, true);
            ModalDriver.Load(entry.Panel);
            (entry.Panel as IPanel)?.PanelShown(serial, ShowPanelReason.Show);
            ModalDriver.Print(entry.Panel.GetType().Name, entry.Panel, "Panel");
        }

        /// <summary>Hides the panel of the active document (it is kept, and shown again by OpenPanel).</summary>
        public static void ClosePanel(Guid panelId)
        {
            uint serial = ActiveSerial;
            if (!_panels.TryGetValue((panelId, serial), out var entry) || !entry.Visible) return;
            _panels[(panelId, serial)] = (entry.Panel, false);
            ScriptInput.Print($"Panel closed: {entry.Panel.GetType().Name}");
            (entry.Panel as IPanel)?.PanelHidden(serial, ShowPanelReason.Hide);
            (entry.Panel as IPanel)?.PanelClosing(serial, false);
        }
    }
}
