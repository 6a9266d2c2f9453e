using DevExpress.Drawing;
using System.Drawing;

namespace DrasaLio.Library {
    public struct TextSize {
        public string Text;
        public SizeF Size;
        public SizeF PixelSize;
        public int Length;
        public DXFont Font;
    }
}
