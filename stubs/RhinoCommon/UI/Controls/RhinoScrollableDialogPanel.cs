// Part of the stand-in for the Rhino host: the scrollable panel the option pages are built on.
namespace Rhino.UI
{
    /// <summary>Rhino's layout helpers; the paddings are reachable from panels built on it.</summary>
    public class RhinoLayout : Eto.Forms.Scrollable
    {
        public enum PaddingType { None, Small, Standard, Large }
    }

    public class RhinoScrollableDialogPanel : RhinoLayout
    {
        public RhinoScrollableDialogPanel(PaddingType padding)
        {
            Padding = padding == PaddingType.None ? 0 : padding == PaddingType.Small ? 4 : padding == PaddingType.Standard ? 8 : 12;
        }
    }
}

namespace Rhino.UI.Controls
{
    /// <summary>A horizontal line between groups of controls.</summary>
    public class Divider : Eto.Forms.Drawable
    {
        public Eto.Drawing.Color Color { get; set; }
    }
}
