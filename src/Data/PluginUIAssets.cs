/*
 * Provides bitmaps for the plug-in's Eto user interface. Each embedded image is loaded once, on
 * first access, and cached in a private static field. Later reads return that same Bitmap
 * instance, so callers share it and must not dispose it.
 */
using static Rhino.PlugIns.PlugIn;
using Eto.Drawing;
using Eto.Forms;
using TELSAZO.Grade.Data;

namespace TELSAZO.Grade.Data
{
    internal static class PluginUIAssets
    {
		private static Bitmap? _VisibilityOn;
        internal static Bitmap VisibilityOn
        {
            get
            {
                // Loads only while the cache field is still null; after the first load, the
                // resource is not read again.
                if (_VisibilityOn == null)
                    _VisibilityOn = Bitmap.FromResource("TELSAZO.Grade.Resources.LightBulbOn16.png");
                return _VisibilityOn;
            }
        }

        private static Bitmap? _VisibilityOff;
        internal static Bitmap VisibilityOff
        {
            get
            {
                if (_VisibilityOff == null)
                    _VisibilityOff = Bitmap.FromResource("TELSAZO.Grade.Resources.LightBulbOff16.png");
                return _VisibilityOff;
            }
        }

        private static Bitmap? _CalviViaLogo;
        internal static Bitmap CalviViaLogo
        {
            get
            {
                if (_CalviViaLogo == null)
                    _CalviViaLogo = Bitmap.FromResource("TELSAZO.Grade.plugin-logo-64x64.png");
                return _CalviViaLogo;
            }
        }

    }
}
