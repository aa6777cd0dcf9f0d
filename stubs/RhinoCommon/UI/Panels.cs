// Part of the stand-in for the Rhino host: docked panels, shown on the command line (non-modal: they read no tokens).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Host;
using Rhino.Host.EtoPlatform;

namespace Rhino.UI
{
    public static class Panels
    {
        /// <summary>The panels made so far, one per panel id and document, and whether each is shown.</summary>
        static readonly Dictionary<(Guid, uint), (Eto.Forms.Control Panel, bool Visible)> _panels = new Dictionary<(Guid, uint), (Eto.Forms.Control, bool)>();

        static uint ActiveSerial => RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0;

        public static bool IsPanelVisible(Guid panelId) => _panels.TryGetValue((panelId, ActiveSerial), out var p) && p.Visible;

        /// <summary>
        /// Shows the panel for the active document: made the first time (the panel class with this id, given the
        /// document's serial number), printed like a dialog, then told it is shown.
        /// </summary>
        public static void OpenPanel(Guid panelId)
        {
            uint serial = ActiveSerial;
            if (!_panels.TryGetValue((panelId, serial), out var entry))
            {
                var type = PanelType(panelId) ?? throw new ArgumentException($"No panel with id {panelId}");
                HeadlessPlatform.EnsureInitialized();
                var withSerial = type.GetConstructor(new[] { typeof(uint) });
                var panel = (Eto.Forms.Control)(withSerial != null ? withSerial.Invoke(new object[] { serial }) : Activator.CreateInstance(type));
                entry = (panel, false);
            }
            if (entry.Visible) return;
            _panels[(panelId, serial)] = (entry.Panel, true);
            ModalDriver.Load(entry.Panel);
            ModalDriver.Print(entry.Panel.GetType().Name, entry.Panel, "Panel");
            (entry.Panel as IPanel)?.PanelShown(serial, ShowPanelReason.Show);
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

        /// <summary>The Eto control class of a loaded plug-in whose id (its Guid attribute) is <paramref name="panelId"/>.</summary>
        static Type PanelType(Guid panelId) =>
            RhinoHost.PlugIns.Select(p => p.Assembly).Distinct().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => !t.IsAbstract && typeof(Eto.Forms.Control).IsAssignableFrom(t)
                    && t.IsDefined(typeof(System.Runtime.InteropServices.GuidAttribute), false) && t.GUID == panelId);
    }
}
