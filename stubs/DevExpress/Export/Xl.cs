// Stand-in for DevExpress.Export.Xl (IXlExporter and the streaming spreadsheet API that
// CrossTabReport.CreateDataOnlyExportStream writes), backed by EPPlus; plus the namespace
// DevExpress.XtraExport.Native, which a web file imports without using its types.
using System.Drawing;
using System.Globalization;
using OfficeOpenXml;

namespace DevExpress.Export.Xl
{
	public enum XlDocumentFormat { Xlsx, Xls, Csv }

	public class XlFont
	{
		public string Name { get; set; } = "Calibri";
		public double Size { get; set; } = 11;
		public bool Bold { get; set; }
		public bool Italic { get; set; }
		public Color Color { get; set; } = Color.Empty;
		public static XlFont CustomFont(string name, double size) => new XlFont { Name = name, Size = size };
		public static XlFont CustomFont(string name) => new XlFont { Name = name };
		public static XlFont BodyFont() => new XlFont();
	}

	public class XlNumberFormat
	{
		public XlNumberFormat(string code) { FormatCode = code; }
		public string FormatCode { get; }
	}

	public class XlCellFormatting
	{
		public XlFont Font { get; set; }
		public XlNumberFormat NumberFormat { get; set; }
		public string NetFormatString { get; set; }
		public bool IsDateTimeFormatString { get; set; }

		/// <summary>Turns a .NET format ("{0:#,##0.00}" or "N2") into a spreadsheet number format.</summary>
		public static XlCellFormatting FromNetFormat(string netFormat, bool isDateTimeFormat)
		{
			var f = new XlCellFormatting { NetFormatString = netFormat, IsDateTimeFormatString = isDateTimeFormat };
			if (string.IsNullOrWhiteSpace(netFormat)) return f;
			var code = netFormat.Trim();
			if (code.StartsWith("{0:") && code.EndsWith("}")) code = code.Substring(3, code.Length - 4);
			if (code.Contains('{') || code.Contains('}')) return f;
			switch (code.ToUpperInvariant())
			{
				case "C": case "C2": code = "#,##0.00"; break;
				case "N": case "N2": code = "#,##0.00"; break;
				case "N0": code = "#,##0"; break;
				case "P": case "P2": code = "0.00%"; break;
				case "P0": code = "0%"; break;
				case "D": code = "yyyy-mm-dd"; break;
				case "G": code = "General"; break;
			}
			f.NumberFormat = new XlNumberFormat(code);
			return f;
		}
	}

	public struct XlVariantValue
	{
		public object Value { get; private set; }
		public static XlVariantValue Empty => new XlVariantValue();
		public bool IsEmpty => Value == null;
		public static XlVariantValue FromObject(object value) => new XlVariantValue { Value = value is DBNull ? null : value };
		public static implicit operator XlVariantValue(string value) => FromObject(value);
		public static implicit operator XlVariantValue(double value) => FromObject(value);
		public static implicit operator XlVariantValue(int value) => FromObject(value);
		public static implicit operator XlVariantValue(bool value) => FromObject(value);
		public static implicit operator XlVariantValue(DateTime value) => FromObject(value);
		public override string ToString() => Convert.ToString(Value, CultureInfo.CurrentCulture);
	}

	public interface IXlCell : IDisposable
	{
		XlVariantValue Value { get; set; }
		void ApplyFormatting(XlCellFormatting formatting);
	}
	public interface IXlRow : IDisposable { IXlCell CreateCell(); int RowIndex { get; } }
	public interface IXlColumn : IDisposable { int WidthInPixels { get; set; } double WidthInCharacters { get; set; } }
	public interface IXlSheet : IDisposable
	{
		string Name { get; set; }
		IXlRow CreateRow();
		IXlColumn CreateColumn();
	}
	public class XlDocumentOptions { public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture; public XlDocumentFormat DocumentFormat { get; set; } }
	public class XlDocumentProperties
	{
		public string Title { get; set; } = "";
		public string Author { get; set; } = "";
		public string Subject { get; set; } = "";
		public string Keywords { get; set; } = "";
	}
	public interface IXlDocument : IDisposable
	{
		XlDocumentOptions Options { get; }
		XlDocumentProperties Properties { get; }
		IXlSheet CreateSheet();
	}
	public interface IXlExporter
	{
		IXlDocument CreateDocument(Stream stream);
	}

	public static class XlExport
	{
		public static IXlExporter CreateExporter(XlDocumentFormat format) => new EpplusExporter(format);
		public static IXlExporter CreateExporter(XlDocumentFormat format, object formulaParser) => new EpplusExporter(format);
	}

	/// <summary>Writes the streamed rows into an EPPlus workbook, saved to the stream when the document is disposed.</summary>
	internal sealed class EpplusExporter : IXlExporter
	{
		private readonly XlDocumentFormat _format;
		public EpplusExporter(XlDocumentFormat format) { _format = format; }
		public IXlDocument CreateDocument(Stream stream) => new Document(stream, _format);

		private sealed class Document : IXlDocument
		{
			private readonly Stream _stream;
			private readonly ExcelPackage _package = new ExcelPackage();
			public Document(Stream stream, XlDocumentFormat format) { _stream = stream; Options.DocumentFormat = format; }
			public XlDocumentOptions Options { get; } = new XlDocumentOptions();
			public XlDocumentProperties Properties { get; } = new XlDocumentProperties();
			public IXlSheet CreateSheet() => new Sheet(_package, "Sheet" + (_package.Workbook.Worksheets.Count + 1));
			public void Dispose()
			{
				_package.Workbook.Properties.Title = Properties.Title;
				_package.Workbook.Properties.Author = Properties.Author;
				_package.Workbook.Properties.Subject = Properties.Subject;
				_package.Workbook.Properties.Keywords = Properties.Keywords;
				if (_package.Workbook.Worksheets.Count == 0) _package.Workbook.Worksheets.Add("Sheet1");
				_package.SaveAs(_stream);
				_package.Dispose();
			}
		}

		private sealed class Sheet : IXlSheet
		{
			private readonly ExcelWorksheet _ws;
			private int _row, _col;
			public Sheet(ExcelPackage p, string name) { _ws = p.Workbook.Worksheets.Add(name); }
			public string Name { get => _ws.Name; set => _ws.Name = value; }
			public IXlRow CreateRow() => new Row(_ws, ++_row);
			public IXlColumn CreateColumn() => new Column(_ws.Column(++_col));
			public void Dispose() { }
		}

		private sealed class Column : IXlColumn
		{
			private readonly ExcelColumn _c;
			public Column(ExcelColumn c) { _c = c; }
			public int WidthInPixels { get => (int)(_c.Width * 7 + 5); set => _c.Width = Math.Max(1, (value - 5) / 7.0); }
			public double WidthInCharacters { get => _c.Width; set => _c.Width = value; }
			public void Dispose() { }
		}

		private sealed class Row : IXlRow
		{
			private readonly ExcelWorksheet _ws;
			private int _col;
			public Row(ExcelWorksheet ws, int index) { _ws = ws; RowIndex = index; }
			public int RowIndex { get; }
			public IXlCell CreateCell() => new Cell(_ws.Cells[RowIndex, ++_col]);
			public void Dispose() { }
		}

		private sealed class Cell : IXlCell
		{
			private readonly ExcelRange _cell;
			private XlVariantValue _value;
			public Cell(ExcelRange cell) { _cell = cell; }
			public XlVariantValue Value { get => _value; set { _value = value; _cell.Value = value.Value; } }
			public void ApplyFormatting(XlCellFormatting formatting)
			{
				if (formatting == null) return;
				if (formatting.Font != null)
				{
					_cell.Style.Font.Name = formatting.Font.Name;
					_cell.Style.Font.Size = (float)formatting.Font.Size;
					_cell.Style.Font.Bold = formatting.Font.Bold;
					_cell.Style.Font.Italic = formatting.Font.Italic;
				}
				if (formatting.NumberFormat != null && !(_value.Value is string))
					_cell.Style.Numberformat.Format = formatting.NumberFormat.FormatCode;
			}
			public void Dispose() { }
		}
	}
}

namespace DevExpress.XtraExport.Native
{
	internal static class NamespaceMarker
	{
	}
}
