// Stand-in for the DevExpress report export (XtraReport.ExportToPdf / Xlsx / Csv / Text / Html / Mht /
// Rtf / Docx / Image): writes what ReportRenderer (Render.cs) produced. PDF through PdfSharpCore,
// XLSX through EPPlus, CSV / text / HTML / MHT / RTF as text; images are a blank page-sized PNG.
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Text;
using DevExpress.Drawing;
using DevExpress.XtraPrinting;
using OfficeOpenXml;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using PdfSharpCore.Pdf;

namespace DevExpress.XtraReports.UI
{
	public partial class XtraReport
	{
		internal RenderedDocument RenderDocument() => ReportRenderer.Paginate(this);

		public void ExportToPdf(Stream stream) => ExportToPdf(stream, ExportOptions.Pdf);
		public void ExportToPdf(Stream stream, PdfExportOptions options) => ReportWriters.WritePdf(RenderDocument(), stream, options ?? ExportOptions.Pdf);
		public void ExportToPdf(string path) { using (var fs = File.Create(path)) ExportToPdf(fs); }
		public void ExportToPdf(string path, PdfExportOptions options) { using (var fs = File.Create(path)) ExportToPdf(fs, options); }

		public void ExportToXlsx(Stream stream) => ExportToXlsx(stream, ExportOptions.Xlsx);
		public void ExportToXlsx(Stream stream, XlsxExportOptions options) => ReportWriters.WriteXlsx(RenderDocument(), stream, options ?? ExportOptions.Xlsx);
		public void ExportToXlsx(string path) { using (var fs = File.Create(path)) ExportToXlsx(fs); }
		public void ExportToXlsx(string path, XlsxExportOptions options) { using (var fs = File.Create(path)) ExportToXlsx(fs, options); }

		/// <summary>No XLS writer is served: the Excel 2007 format is written instead.</summary>
		public void ExportToXls(Stream stream) => ExportToXlsx(stream);
		public void ExportToXls(Stream stream, XlsExportOptions options) => ReportWriters.WriteXlsx(RenderDocument(), stream, new XlsxExportOptions { SheetName = options?.SheetName ?? "Sheet", TextExportMode = options?.TextExportMode ?? TextExportMode.Value });
		public void ExportToXls(string path) { using (var fs = File.Create(path)) ExportToXls(fs); }

		public void ExportToCsv(Stream stream) => ExportToCsv(stream, ExportOptions.Csv);
		public void ExportToCsv(Stream stream, CsvExportOptions options) => ReportWriters.WriteText(RenderDocument(), stream, options ?? ExportOptions.Csv, true);
		public void ExportToCsv(string path) { using (var fs = File.Create(path)) ExportToCsv(fs); }
		public void ExportToCsv(string path, CsvExportOptions options) { using (var fs = File.Create(path)) ExportToCsv(fs, options); }

		public void ExportToText(Stream stream) => ExportToText(stream, ExportOptions.Text);
		public void ExportToText(Stream stream, TextExportOptions options) => ReportWriters.WriteText(RenderDocument(), stream, options ?? ExportOptions.Text, false);
		public void ExportToText(string path) { using (var fs = File.Create(path)) ExportToText(fs); }
		public void ExportToText(string path, TextExportOptions options) { using (var fs = File.Create(path)) ExportToText(fs, options); }

		public void ExportToHtml(Stream stream) => ExportToHtml(stream, ExportOptions.Html);
		public void ExportToHtml(Stream stream, HtmlExportOptions options) => ReportWriters.WriteHtml(RenderDocument(), stream, options ?? ExportOptions.Html);
		public void ExportToHtml(string path) { using (var fs = File.Create(path)) ExportToHtml(fs); }
		public void ExportToHtml(string path, HtmlExportOptions options) { using (var fs = File.Create(path)) ExportToHtml(fs, options); }

		public void ExportToMht(Stream stream) => ExportToMht(stream, ExportOptions.Mht);
		public void ExportToMht(Stream stream, MhtExportOptions options) => ReportWriters.WriteMht(RenderDocument(), stream, options ?? ExportOptions.Mht);
		public void ExportToMht(string path) { using (var fs = File.Create(path)) ExportToMht(fs); }
		public void ExportToMht(string path, MhtExportOptions options) { using (var fs = File.Create(path)) ExportToMht(fs, options); }

		public void ExportToRtf(Stream stream) => ExportToRtf(stream, ExportOptions.Rtf);
		public void ExportToRtf(Stream stream, RtfExportOptions options) => ReportWriters.WriteRtf(RenderDocument(), stream);
		public void ExportToRtf(string path) { using (var fs = File.Create(path)) ExportToRtf(fs); }

		/// <summary>No DOCX writer is served: the RTF text of the report is written (Word opens it).</summary>
		public void ExportToDocx(Stream stream) => ExportToDocx(stream, ExportOptions.Docx);
		public void ExportToDocx(Stream stream, DocxExportOptions options) => ReportWriters.WriteRtf(RenderDocument(), stream);
		public void ExportToDocx(string path) { using (var fs = File.Create(path)) ExportToDocx(fs); }

		public void ExportToImage(Stream stream) => ExportToImage(stream, ExportOptions.Image);
		public void ExportToImage(Stream stream, DXImageFormat format) => ExportToImage(stream, new ImageExportOptions(format));
		public void ExportToImage(Stream stream, ImageExportOptions options) => ReportWriters.WriteImage(RenderDocument(), stream, options ?? ExportOptions.Image);
		public void ExportToImage(string path) { using (var fs = File.Create(path)) ExportToImage(fs); }
		public void ExportToImage(string path, ImageExportOptions options) { using (var fs = File.Create(path)) ExportToImage(fs, options); }
	}

	/// <summary>Resolves every family to a TrueType font found on the machine.</summary>
	internal sealed class SystemFontResolver : IFontResolver
	{
		private static readonly Dictionary<string, string> Files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private static readonly List<string> All = new List<string>();

		static SystemFontResolver()
		{
			foreach (var dir in new[] { "/usr/share/fonts", "/usr/local/share/fonts", "/Library/Fonts", "/System/Library/Fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) })
			{
				if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) continue;
				try
				{
					foreach (var f in Directory.EnumerateFiles(dir, "*.ttf", SearchOption.AllDirectories))
					{
						All.Add(f);
						Files[Path.GetFileNameWithoutExtension(f)] = f;
					}
				}
				catch (Exception) { }
			}
		}

		public static bool HasFonts => All.Count > 0;

		public string DefaultFontName => "Arial";

		public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
		{
			var name = (familyName ?? "").Replace(" ", "");
			var suffix = isBold && isItalic ? "-BoldItalic" : isBold ? "-Bold" : isItalic ? "-Italic" : "";
			foreach (var candidate in new[] { name + suffix, name, "LiberationSans" + suffix, "DejaVuSans" + (isBold && isItalic ? "-BoldOblique" : isBold ? "-Bold" : isItalic ? "-Oblique" : ""), "LiberationSans-Regular", "DejaVuSans", "arial" })
				if (Files.ContainsKey(candidate))
					return new FontResolverInfo(candidate);
			return new FontResolverInfo(Path.GetFileNameWithoutExtension(All.First()));
		}

		public byte[] GetFont(string faceName) => File.ReadAllBytes(Files.TryGetValue(faceName, out var f) ? f : All.First());
	}

	internal static class ReportWriters
	{
		private static readonly object FontLock = new object();

		private static string PlainText(RenderedItem i) => i.IsPicture ? "" : i.Text ?? "";

		/// <summary>Rows and columns of the report for the tabular formats: columns are the distinct left edges.</summary>
		private static (List<float> columns, List<List<RenderedItem>> rows) Grid(RenderedDocument doc, bool skipPageBands)
		{
			var rows = new List<List<RenderedItem>>();
			var bandItems = (doc.PageHeader != null ? new[] { doc.PageHeader } : new RenderedBand[0]).Concat(doc.Bands).Select(b => b.Items.Where(i => !i.IsPicture || i.Control is XRCheckBox).ToList()).ToList();
			var columns = bandItems.SelectMany(x => x).Select(i => (float)Math.Round(i.Bounds.Left)).Distinct().OrderBy(x => x).ToList();
			foreach (var items in bandItems)
				foreach (var line in items.GroupBy(i => (float)Math.Round(i.Bounds.Top)).OrderBy(g => g.Key))
					rows.Add(line.OrderBy(i => i.Bounds.Left).ToList());
			return (columns, rows);
		}

		public static void WriteText(RenderedDocument doc, Stream stream, TextExportOptionsBase options, bool csv)
		{
			var (columns, rows) = Grid(doc, true);
			var sep = string.IsNullOrEmpty(options.Separator) ? (csv ? CultureInfo.CurrentCulture.TextInfo.ListSeparator : "\t") : options.Separator;
			var sb = new StringBuilder();
			foreach (var row in rows)
			{
				var cells = new string[columns.Count];
				foreach (var i in row)
				{
					var idx = columns.IndexOf((float)Math.Round(i.Bounds.Left));
					var text = PlainText(i);
					if (options.QuoteStringsWithSeparators && (text.Contains(sep) || text.Contains('"') || text.Contains('\n')))
						text = "\"" + text.Replace("\"", "\"\"") + "\"";
					cells[idx] = cells[idx] == null ? text : cells[idx] + " " + text;
				}
				if (csv && cells.All(string.IsNullOrEmpty)) continue;
				var used = csv && options is CsvExportOptions co && co.SkipEmptyColumns ? cells : cells;
				sb.Append(string.Join(sep, used.Select(c => c ?? ""))).Append("\r\n");
			}
			var enc = options.Encoding ?? Encoding.UTF8;
			var bytes = enc.GetBytes(sb.ToString());
			var pre = enc.GetPreamble();
			if (pre.Length > 0) stream.Write(pre, 0, pre.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		public static void WriteXlsx(RenderedDocument doc, Stream stream, XlsxExportOptions options)
		{
			var (columns, rows) = Grid(doc, true);
			using (var package = new ExcelPackage())
			{
				var sheet = package.Workbook.Worksheets.Add(string.IsNullOrEmpty(options.SheetName) ? "Sheet" : options.SheetName);
				sheet.View.ShowGridLines = options.ShowGridLines;
				int r = 1;
				foreach (var row in rows)
				{
					foreach (var i in row)
					{
						var col = columns.IndexOf((float)Math.Round(i.Bounds.Left)) + 1;
						var cell = sheet.Cells[r, col];
						var v = i.Value;
						if (options.TextExportMode == TextExportMode.Value && v != null && !(v is string) && !(v is DBNull) && (v is DateTime || v is bool || IsNumeric(v)))
						{
							cell.Value = v;
							// the control's format, as a spreadsheet number format
							var fmt = !string.IsNullOrEmpty(i.Control?.XlsxFormatString) ? i.Control.XlsxFormatString : i.Control?.TextFormatString;
							var code = string.IsNullOrEmpty(fmt) ? null : DevExpress.Export.Xl.XlCellFormatting.FromNetFormat(fmt, v is DateTime).NumberFormat?.FormatCode;
							if (code != null) cell.Style.Numberformat.Format = code;
							else if (v is DateTime) cell.Style.Numberformat.Format = "yyyy-mm-dd hh:mm";
						}
						else
							cell.Value = PlainText(i);
						if (i.Font != null)
						{
							cell.Style.Font.Name = i.Font.Name;
							cell.Style.Font.Size = i.Font.SizeInPoints;
							cell.Style.Font.Bold = i.Font.Bold;
							cell.Style.Font.Italic = i.Font.Italic;
						}
						if (i.ForeColor.A > 0 && i.ForeColor.ToArgb() != Color.Black.ToArgb()) cell.Style.Font.Color.SetColor(i.ForeColor);
						if (i.BackColor.A > 0)
						{
							cell.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
							cell.Style.Fill.BackgroundColor.SetColor(i.BackColor);
						}
						if (!string.IsNullOrEmpty(i.NavigateUrl) && options.ExportHyperlinks && Uri.TryCreate(i.NavigateUrl, UriKind.Absolute, out var uri))
							cell.Hyperlink = uri;
					}
					r++;
				}
				for (int c = 0; c < columns.Count; c++)
				{
					var next = c + 1 < columns.Count ? columns[c + 1] : columns[c] + 100;
					sheet.Column(c + 1).Width = Math.Max(4, (next - columns[c]) / 100.0 * 12);
				}
				if (!string.IsNullOrEmpty(options.Password))
					package.SaveAs(stream, options.Password);
				else
					package.SaveAs(stream);
			}
		}

		private static bool IsNumeric(object v) => v is int || v is long || v is double || v is decimal || v is float || v is short || v is byte || v is uint || v is ulong || v is ushort || v is sbyte;

		private static string Css(Color c) => c.A == 0 ? "transparent" : "#" + (c.ToArgb() & 0xFFFFFF).ToString("X6");

		private static string HtmlBody(RenderedDocument doc)
		{
			var sb = new StringBuilder();
			int n = 0;
			foreach (var page in doc.Pages)
			{
				sb.Append("<div class=\"page\" style=\"position:relative;width:").Append(Px(doc.PageWidth)).Append("px;height:").Append(Px(doc.PageHeight)).Append("px;\">\n");
				foreach (var i in page.Items)
				{
					sb.Append("<div style=\"position:absolute;left:").Append(Px(i.Bounds.Left)).Append("px;top:").Append(Px(i.Bounds.Top))
						.Append("px;width:").Append(Px(i.Bounds.Width)).Append("px;height:").Append(Px(i.Bounds.Height)).Append("px;");
					if (i.Font != null)
						sb.Append("font-family:'").Append(i.Font.Name).Append("';font-size:").Append(i.Font.SizeInPoints.ToString(CultureInfo.InvariantCulture)).Append("pt;")
							.Append(i.Font.Bold ? "font-weight:bold;" : "").Append(i.Font.Italic ? "font-style:italic;" : "");
					sb.Append("color:").Append(Css(i.ForeColor)).Append(";background-color:").Append(Css(i.BackColor)).Append(";");
					sb.Append("text-align:").Append(HAlign(i.Alignment)).Append(";");
					if (!i.WordWrap) sb.Append("white-space:nowrap;");
					foreach (var side in new[] { (BorderSide.Left, "left"), (BorderSide.Top, "top"), (BorderSide.Right, "right"), (BorderSide.Bottom, "bottom") })
						if ((i.Borders & side.Item1) != 0) sb.Append("border-").Append(side.Item2).Append(":").Append(Math.Max(1, (int)i.BorderWidth)).Append("px solid ").Append(Css(i.BorderColor)).Append(";");
					sb.Append("\">");
					var text = i.Image != null
						? "<img style=\"max-width:100%;max-height:100%\" src=\"data:image;base64," + Convert.ToBase64String(i.Image) + "\"/>"
						: WebUtility.HtmlEncode(PlainText(i)).Replace("\n", "<br/>");
					if (!string.IsNullOrEmpty(i.NavigateUrl)) text = "<a href=\"" + WebUtility.HtmlEncode(i.NavigateUrl) + "\">" + text + "</a>";
					sb.Append(text).Append("</div>\n");
				}
				sb.Append("</div>\n");
				n++;
			}
			return sb.ToString();
		}

		private static string Px(float hundredths) => ((int)Math.Round(hundredths * 0.96f)).ToString(CultureInfo.InvariantCulture);
		private static string HAlign(TextAlignment a)
		{
			var v = (int)a;
			if ((v & (2 | 32 | 512)) != 0) return "center";
			if ((v & (4 | 64 | 1024)) != 0) return "right";
			if ((v & (2048 | 4096 | 8192)) != 0) return "justify";
			return "left";
		}

		private static string HtmlDocument(RenderedDocument doc, HtmlExportOptionsBase options)
		{
			var title = string.IsNullOrEmpty(options.Title) ? doc.Report.DisplayName ?? doc.Report.Name : options.Title;
			return "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"" + (options.CharacterSet ?? "utf-8") + "\"/>\n<title>" + WebUtility.HtmlEncode(title) + "</title>\n"
				+ "<style>.page{margin:0 auto 10px auto;border-bottom:1px solid #ccc;overflow:hidden;} .page div{overflow:hidden;box-sizing:border-box;}</style>\n</head>\n<body>\n"
				+ HtmlBody(doc) + "</body>\n</html>\n";
		}

		public static void WriteHtml(RenderedDocument doc, Stream stream, HtmlExportOptionsBase options)
		{
			var bytes = Encoding.UTF8.GetBytes(HtmlDocument(doc, options));
			stream.Write(bytes, 0, bytes.Length);
		}

		public static void WriteMht(RenderedDocument doc, Stream stream, MhtExportOptions options)
		{
			var html = HtmlDocument(doc, options);
			var boundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
			var sb = new StringBuilder();
			sb.Append("MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"").Append(boundary).Append("\"; type=\"text/html\"\r\n\r\n");
			sb.Append("--").Append(boundary).Append("\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: base64\r\nContent-Location: report.htm\r\n\r\n");
			sb.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(html), Base64FormattingOptions.InsertLineBreaks)).Append("\r\n\r\n--").Append(boundary).Append("--\r\n");
			var bytes = Encoding.ASCII.GetBytes(sb.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}

		public static void WriteRtf(RenderedDocument doc, Stream stream)
		{
			var (columns, rows) = Grid(doc, true);
			var sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\\fs20\n");
			foreach (var row in rows)
			{
				sb.Append("\\trowd");
				foreach (var c in columns.Skip(1).Concat(new[] { columns.LastOrDefault() + 100 }))
					sb.Append("\\cellx").Append((int)((c - columns[0]) * 14.4f));
				var cells = new string[columns.Count];
				foreach (var i in row) { var k = columns.IndexOf((float)Math.Round(i.Bounds.Left)); cells[k] = (cells[k] == null ? "" : cells[k] + " ") + PlainText(i); }
				foreach (var c in cells)
					sb.Append("\\pard\\intbl ").Append(RtfEscape(c ?? "")).Append("\\cell");
				sb.Append("\\row\n");
			}
			sb.Append("}");
			var bytes = Encoding.ASCII.GetBytes(sb.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}

		private static string RtfEscape(string s)
		{
			var sb = new StringBuilder();
			foreach (var ch in s)
			{
				if (ch == '\\' || ch == '{' || ch == '}') sb.Append('\\').Append(ch);
				else if (ch == '\n') sb.Append("\\line ");
				else if (ch > 127) sb.Append("\\u").Append((int)(short)ch).Append('?');
				else sb.Append(ch);
			}
			return sb.ToString();
		}

		public static void WriteImage(RenderedDocument doc, Stream stream, ImageExportOptions options)
		{
			var dpi = options.Resolution <= 0 ? 96 : options.Resolution;
			var w = (int)Math.Max(1, doc.PageWidth / 100f * dpi);
			var h = (int)Math.Max(1, doc.PageHeight / 100f * dpi);
			using (var bmp = new DXBitmap(w, h))
			{
				using (var g = DXGraphics.FromImage(bmp))
					g.Clear(Color.White);
				bmp.Save(stream, options.Format);
			}
		}

		public static void WritePdf(RenderedDocument doc, Stream stream, PdfExportOptions options)
		{
			lock (FontLock)
			{
				if (GlobalFontSettings.FontResolver == null || !(GlobalFontSettings.FontResolver is SystemFontResolver))
				{
					try { GlobalFontSettings.FontResolver = new SystemFontResolver(); } catch (InvalidOperationException) { }
				}
			}
			using (var pdf = new PdfDocument())
			{
				pdf.Info.Title = options.DocumentOptions.Title ?? "";
				pdf.Info.Author = options.DocumentOptions.Author ?? "";
				pdf.Info.Subject = options.DocumentOptions.Subject ?? "";
				pdf.Info.Keywords = options.DocumentOptions.Keywords ?? "";
				pdf.Info.Creator = options.DocumentOptions.Application ?? "";
				if (!string.IsNullOrEmpty(options.PasswordSecurityOptions?.OpenPassword))
					pdf.SecuritySettings.UserPassword = options.PasswordSecurityOptions.OpenPassword;
				if (!string.IsNullOrEmpty(options.PasswordSecurityOptions?.PermissionsPassword))
					pdf.SecuritySettings.OwnerPassword = options.PasswordSecurityOptions.PermissionsPassword;
				// hundredths of an inch to points
				const double k = 0.72;
				var fonts = new Dictionary<string, XFont>();
				foreach (var rp in doc.Pages)
				{
					var page = pdf.AddPage();
					page.Width = XUnit.FromPoint(doc.PageWidth * k);
					page.Height = XUnit.FromPoint(doc.PageHeight * k);
					using (var gfx = XGraphics.FromPdfPage(page))
					{
						foreach (var i in rp.Items)
						{
							var rect = new XRect(i.Bounds.Left * k, i.Bounds.Top * k, Math.Max(0.1, i.Bounds.Width * k), Math.Max(0.1, i.Bounds.Height * k));
							if (i.BackColor.A > 0)
								gfx.DrawRectangle(new XSolidBrush(XColor.FromArgb(i.BackColor.ToArgb())), rect);
							if (i.Borders != BorderSide.None)
							{
								var pen = new XPen(XColor.FromArgb(i.BorderColor.ToArgb()), Math.Max(0.5, i.BorderWidth * 0.75));
								if ((i.Borders & BorderSide.Left) != 0) gfx.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
								if ((i.Borders & BorderSide.Top) != 0) gfx.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
								if ((i.Borders & BorderSide.Right) != 0) gfx.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
								if ((i.Borders & BorderSide.Bottom) != 0) gfx.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
							}
							if (i.Image != null)
							{
								DrawPicture(gfx, i, rect);
								continue;
							}
							var text = PlainText(i);
							if (string.IsNullOrEmpty(text) || !SystemFontResolver.HasFonts) continue;
							var f = i.Font ?? new DXFont("Arial", 9.75f);
							var key = f.ToInvariantString();
							if (!fonts.TryGetValue(key, out var xf))
							{
								var style = (f.Bold ? XFontStyle.Bold : 0) | (f.Italic ? XFontStyle.Italic : 0) | (f.Underline ? XFontStyle.Underline : 0);
								xf = new XFont(f.Name, Math.Max(1, f.SizeInPoints), style);
								fonts[key] = xf;
							}
							var brush = new XSolidBrush(XColor.FromArgb(i.ForeColor.A == 0 ? Color.Black.ToArgb() : i.ForeColor.ToArgb()));
							DrawText(gfx, text, xf, brush, rect, i, f);
						}
					}
				}
				if (pdf.PageCount == 0) pdf.AddPage();
				pdf.Save(stream, false);
			}
		}

		private static void DrawPicture(XGraphics gfx, RenderedItem i, XRect rect)
		{
			try
			{
				lock (FontLock)
				{
					if (MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
						MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl = new PdfSharpCore.Utils.ImageSharpImageSource<SixLabors.ImageSharp.PixelFormats.Rgba32>();
				}
				var data = i.Image;
				using (var img = XImage.FromStream(() => new MemoryStream(data)))
				{
					var w = img.PointWidth; var h = img.PointHeight;
					var target = rect;
					if (i.Sizing == ImageSizeMode.ZoomImage || i.Sizing == ImageSizeMode.Squeeze || (i.Sizing == ImageSizeMode.Normal && (w > rect.Width || h > rect.Height)))
					{
						var scale = Math.Min(rect.Width / w, rect.Height / h);
						if (i.Sizing == ImageSizeMode.Squeeze || i.Sizing == ImageSizeMode.Normal) scale = Math.Min(1, scale);
						target = new XRect(rect.X, rect.Y, w * scale, h * scale);
					}
					else if (i.Sizing == ImageSizeMode.Normal || i.Sizing == ImageSizeMode.AutoSize)
						target = new XRect(rect.X, rect.Y, w, h);
					gfx.DrawImage(img, target);
				}
			}
			catch (Exception) { }
		}

		private static void DrawText(XGraphics gfx, string text, XFont font, XBrush brush, XRect rect, RenderedItem i, DXFont f)
		{
			var pad = i.Control?.GetEffectivePadding() ?? PaddingInfo.Empty;
			var inner = new XRect(rect.X + pad.Left * 0.72, rect.Y + pad.Top * 0.72, Math.Max(1, rect.Width - (pad.Left + pad.Right) * 0.72), Math.Max(1, rect.Height - (pad.Top + pad.Bottom) * 0.72));
			var lineHeight = font.GetHeight();
			var lines = new List<string>();
			foreach (var para in text.Replace("\r\n", "\n").Split('\n'))
			{
				if (!i.WordWrap) { lines.Add(para); continue; }
				var current = "";
				foreach (var word in para.Split(' '))
				{
					var test = current.Length == 0 ? word : current + " " + word;
					if (current.Length > 0 && gfx.MeasureString(test, font).Width > inner.Width)
					{
						lines.Add(current);
						current = word;
					}
					else current = test;
				}
				lines.Add(current);
			}
			var v = (int)i.Alignment;
			double totalHeight = lines.Count * lineHeight;
			double y = inner.Y;
			if ((v & (16 | 32 | 64 | 4096)) != 0) y = inner.Y + (inner.Height - totalHeight) / 2;
			else if ((v & (256 | 512 | 1024 | 8192)) != 0) y = inner.Bottom - totalHeight;
			var align = HAlign(i.Alignment);
			foreach (var line in lines)
			{
				var w = gfx.MeasureString(line, font).Width;
				var x = align == "center" ? inner.X + (inner.Width - w) / 2 : align == "right" ? inner.Right - w : inner.X;
				gfx.DrawString(line, font, brush, new XPoint(x, y + font.GetHeight() * 0.8), XStringFormats.Default);
				y += lineHeight;
			}
		}
	}
}
