// Part of the stand-in for the Rhino host: Rhino's main window as an Eto window (headless: never shown).
using Rhino.Host.EtoPlatform;

namespace Rhino.UI
{
    public static class RhinoEtoApp
    {
        static Eto.Forms.Form _mainWindow;

        /// <summary>The window dialogs are owned by; made once, and the Eto application's main form.</summary>
        public static Eto.Forms.Window MainWindow
        {
            get
            {
                if (_mainWindow == null)
                {
                    HeadlessPlatform.EnsureInitialized();
                    _mainWindow = new Eto.Forms.Form { Title = "Rhino" };
                    Eto.Forms.Application.Instance.MainForm = _mainWindow;
                }
                return _mainWindow;
            }
        }
    }
}
