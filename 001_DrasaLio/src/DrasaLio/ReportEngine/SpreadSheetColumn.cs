/*
 * Holds width, heading, source column name, format and font for one exported spreadsheet column.
 */
namespace DrasaLio.ReportEngine
{
    class SpreadSheetColumn
    {
        public int PixelWidth;
        public string HeadingText;
        public string ColumnName;
        public string Format;
        public DevExpress.Export.Xl.XlFont Font;
    }
}
