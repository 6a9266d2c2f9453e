/*
 * Measures text in one font on a 1×1 bitmap's graphics context, whose page unit sets the unit of
 * every returned size.
 */
using System.Drawing;
using DevExpress.Drawing;

namespace DrasaLio.Library;

public class TextMeasurer
{
    private readonly DXGraphics _graphics;
    private readonly DXFont _font;

    public TextMeasurer( DXFont font, DXGraphicsUnit units)
    {
        var bitmap = new DXBitmap(1, 1);
        _graphics = DXGraphics.FromImage(bitmap);
        _graphics.PageUnit = units;

        _font = font;
    }

    public SizeF MeasureString(string text)
    {
        return MeasureString(text, float.MaxValue);
    }

    public SizeF MeasureString(string text, float width)
    {
        var size = new SizeF();

        // Null text gives an empty size; a float.MaxValue width means no wrapping.
        if (text != null)
        {
            // The typographic format omits default padding, and trailing spaces are counted.
            var typo = DXStringFormat.CreateGenericTypographic();
            typo.FormatFlags = DXStringFormatFlags.MeasureTrailingSpaces;

            size = _graphics.MeasureString(text, _font, width, typo);

        }
        return size;

    }
}
