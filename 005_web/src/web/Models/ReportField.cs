/*
 * Converts a report field into a flat, editable model and back again. The constructor copies the
 * field's colours into HTML hex strings, its font into family, size and style, and its format into
 * a bare pattern, using empty or default values where the field has none. SetModelProperties does
 * the reverse: it rebuilds the colours, the font and the wrapped format string, then hands over to
 * the base wrapper.
 */
using DrasaLio.ReportEngine;
using DrasaLio.Library;
using DevExpress.Drawing;
using System;

namespace DrasaLio.Web
{
    public class ReportFieldModel : WrapperBase<ReportField>
    {
        public ReportFieldModel(ReportField underlyingmodel) : base(underlyingmodel)
        {
            Field = underlyingmodel.Field.ID;
            Sortable = underlyingmodel.Field.Sortable;
            // Colours start as empty strings rather than null, and SetModelProperties treats an
            // empty string as "no colour" and writes null back.
            ForegroundColor = string.Empty;
            BackgroundColor = string.Empty;

            if (underlyingmodel.BackgroundColor != null)
            {
                BackgroundColor = underlyingmodel.BackgroundColor.Value.ToHtmlHexadecimal();
            }

            if (underlyingmodel.ForegroundColor != null)
            {
                ForegroundColor = underlyingmodel.ForegroundColor.Value.ToHtmlHexadecimal();
            }

            // A null Font means the field inherits the report font: UseDefaultFont is set and
            // Arial 10 is shown as a placeholder, leaving FontStyle at its enum default.
            if (underlyingmodel.Font != null)
            {
                UseDefaultFont = false;
                FontFamily = underlyingmodel.Font.Name;
                FontSize = underlyingmodel.Font.SizeInPoints;
                // The style is converted by name, so each name produced by ToString must exist in
                // ReportFontStyles or Enum.Parse throws.
                FontStyle = (ReportFontStyles) Enum.Parse(typeof (ReportFontStyles), underlyingmodel.Font.Style.ToString());
            }
            else
            {
                UseDefaultFont = true;
                FontFamily = "Arial";
                FontSize = 10;
            }

            if (underlyingmodel.UseDefaultFormat)
            {
                // Every "{0:" and every "}" is removed, so a field format of "{0:N2}" is shown as
                // "N2" and a null format becomes an empty string.
                Format = (underlyingmodel.Field.Format ?? string.Empty).Replace("{0:", "").Replace("}", "");
            }
            else
            {
                Format = underlyingmodel.Format.Replace("{0:", "").Replace("}", "");
            }

            Name = underlyingmodel.Field.Name;
            Caption = underlyingmodel.Field.DisplayCaption;
            FieldOutputDataType = underlyingmodel.Field.DataType.Name;
            // FieldFormat always holds the field's own default pattern, whichever format this
            // column uses.
            FieldFormat = (underlyingmodel.Field.Format ?? string.Empty).Replace("{0:", "").Replace("}", "");
            TableDisplayCaption = underlyingmodel.Field.Table.DisplayCaption;
            TableID = underlyingmodel.Field.Table.ID;
        }

        public ReportFieldModel()
        {

        }

        public override void SetModelProperties(ReportField underlyingmodel)
        {
            if (!string.IsNullOrEmpty(ForegroundColor))
            {
                underlyingmodel.ForegroundColor = ColorFunctions.FromHtmlHexadecimal(ForegroundColor);
            }
            else
            {
                underlyingmodel.ForegroundColor = null;
            }

            if (!string.IsNullOrEmpty(BackgroundColor))
            {
                underlyingmodel.BackgroundColor = ColorFunctions.FromHtmlHexadecimal(BackgroundColor);
            }
            else
            {
                underlyingmodel.BackgroundColor = null;
            }

            // The font is rebuilt only when the default is not used, mapping FontStyle back to
            // DXFontStyle by name, so the two enums need matching names.
            if (UseDefaultFont == false)
            {
                underlyingmodel.Font = new DXFont(FontFamily, FontSize, (DXFontStyle) Enum.Parse(typeof (DXFontStyle), FontStyle.ToString()));
            }
            else
            {
                underlyingmodel.Font = null;
            }

            // Format is rewritten on this model before the base call: it is emptied when the
            // default applies, or wrapped again so that "N2" becomes "{0:N2}".
            if (UseDefaultFormat == true)
            {
                Format = string.Empty;
            }
            else
            {
                Format = "{0:" + Format + "}";
            }

            base.SetModelProperties(underlyingmodel);
        }

        public string BackgroundColor { get; set; }

        public string Caption { get; set; }

        public bool Display { get; set; }

        public string DisplayHeading { get; set; }

        public Guid Field { get; set; }

        public string FieldFormat { get; set; }

        public string FieldOutputDataType { get; set; }

        public string FontFamily { get; set; }

        public float FontSize { get; set; }

        public ReportFontStyles FontStyle { get; set; }

        public string ForegroundColor { get; set; }

        public string Format { get; set; }

        public int Group { get; set; }

        public string Heading { get; set; }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public SortDirection SortDirection { get; set; }

        public bool Sortable { get; set; }

        public int SortOrder { get; set; }

        public SummaryTypes SummaryType { get; set; }

        public string TableDisplayCaption { get; set; }

        public Guid TableID { get; set; }

        public bool UseDefaultFormat { get; set; }

        public bool UseDefaultFont { get; set; }

    }
}
