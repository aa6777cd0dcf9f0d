// Part of the stand-in for the Rhino host: conversions between System.Drawing and Eto pictures.
using System.IO;

namespace Rhino.UI
{
    public static class EtoExtensions
    {
        public static Eto.Drawing.Icon ToEto(this System.Drawing.Icon icon)
        {
            if (icon == null) return null;
            using var stream = new MemoryStream();
            icon.Save(stream);
            stream.Position = 0;
            return new Eto.Drawing.Icon(stream);
        }
    }
}
