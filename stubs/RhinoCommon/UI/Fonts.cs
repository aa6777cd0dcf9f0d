// Part of the stand-in for the Rhino host: the fonts Rhino's own user interface uses.
using System.Drawing;

namespace Rhino.UI
{
    public static class Fonts
    {
        static Font _normal, _small;

        /// <summary>The font of Rhino's dialogs (sans serif, 9 pt).</summary>
        public static Font NormalFont => _normal ??= new Font(FontFamily.GenericSansSerif, 9f);

        /// <summary>The small font of Rhino's dialogs and view labels (sans serif, 7.5 pt).</summary>
        public static Font SmallFont => _small ??= new Font(FontFamily.GenericSansSerif, 7.5f);
    }
}
