// Small working replacement for the maker's UI library (outside code): the product's theme font.
using System.Drawing;

namespace Alvovio.UI.Themes
{
    public static class Enterprise
    {
        public static Font GetEnterpriseFont(float size, FontStyle style)
        {
            return new Font(SystemFonts.DefaultFont.FontFamily, size, style);
        }
    }
}
