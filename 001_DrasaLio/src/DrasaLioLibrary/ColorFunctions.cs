using System.Drawing;
using System.Globalization;

namespace DrasaLio.Library
{
    public static class ColorFunctions
    {
        /// <summary>
        /// Converts a color to its html hexadecimal notation (#RRGGBB); an empty color gives an empty string
        /// </summary>
        public static string ToHtmlHexadecimal(this Color color)
        {
            if (color.IsEmpty)
            {
                return string.Empty;
            }
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>
        /// Converts an html color (#RRGGBB, #RGB or a color name) to a color; an empty string gives an empty color
        /// </summary>
        public static Color FromHtmlHexadecimal(this string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return Color.Empty;
            }
            return ColorTranslator.FromHtml(html.Trim());
        }
    }
}
