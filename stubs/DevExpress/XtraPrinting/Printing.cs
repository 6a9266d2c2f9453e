// Stand-in for DevExpress.XtraPrinting (+.BarCode, .Native, .Native.LayoutAdjustment): the value types and
// export option classes that report layouts and the export code use. No printing system.
using System.Drawing;
using DevExpress.Drawing;

namespace DevExpress.XtraPrinting
{
	[Flags]
	public enum VerticalContentSplitting { Exact, Smart }
	public enum BorderSide { None = 0, Left = 1, Top = 2, Right = 4, Bottom = 8, All = 15 }

	public enum BorderDashStyle { Solid = 0, Dash = 1, Dot = 2, DashDot = 3, DashDotDot = 4, Double = 5 }

	public enum TextAlignment
	{
		TopLeft = 1, TopCenter = 2, TopRight = 4, MiddleLeft = 16, MiddleCenter = 32, MiddleRight = 64,
		BottomLeft = 256, BottomCenter = 512, BottomRight = 1024, TopJustify = 2048, MiddleJustify = 4096, BottomJustify = 8192,
		Left = TopLeft, Center = TopCenter, Right = TopRight, Justified = TopJustify,
	}

	public enum PageInfo { None, Number, NumberOfTotal, RomNumber, RomLowNumber, DateTime, UserName, Total, RomHiNumber }

	public enum ImageSizeMode { Normal, StretchImage, AutoSize, ZoomImage, Squeeze, Cover, Tile }

	public enum TextExportMode { Value, Text }

	public enum PdfACompatibility { None, PdfA1b, PdfA2b, PdfA3b }

	public enum ExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
	public enum HtmlExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
	public enum ImageExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
	public enum XlsxExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }
	public enum XlsExportMode { SingleFile, DifferentFiles }
	public enum RtfExportMode { SingleFile, SingleFilePageByPage }
	public enum DocxExportMode { SingleFile, SingleFilePageByPage }

	public struct PaddingInfo
	{
		public PaddingInfo(int left, int right, int top, int bottom) : this(left, right, top, bottom, 100f) { }
		public PaddingInfo(int left, int right, int top, int bottom, float dpi) { Left = left; Right = right; Top = top; Bottom = bottom; Dpi = dpi; }
		public PaddingInfo(int all) : this(all, all, all, all) { }
		public int Left { get; set; }
		public int Right { get; set; }
		public int Top { get; set; }
		public int Bottom { get; set; }
		public int All { get => Left == Right && Right == Top && Top == Bottom ? Left : -1; set { Left = Right = Top = Bottom = value; } }
		public float Dpi { get; set; }
		public static PaddingInfo Empty => new PaddingInfo(0, 0, 0, 0);
		public bool IsEmpty => Left == 0 && Right == 0 && Top == 0 && Bottom == 0;
		public override string ToString() => $"{Left},{Right},{Top},{Bottom},{Dpi.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
		public static PaddingInfo Parse(string text)
		{
			var p = text.Split(',');
			var r = new PaddingInfo(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]), int.Parse(p[3]));
			if (p.Length > 4) r.Dpi = float.Parse(p[4], System.Globalization.CultureInfo.InvariantCulture);
			return r;
		}
		public static bool operator ==(PaddingInfo a, PaddingInfo b) => a.Left == b.Left && a.Right == b.Right && a.Top == b.Top && a.Bottom == b.Bottom;
		public static bool operator !=(PaddingInfo a, PaddingInfo b) => !(a == b);
		public override bool Equals(object obj) => obj is PaddingInfo p && p == this;
		public override int GetHashCode() => HashCode.Combine(Left, Right, Top, Bottom);
	}

	public class ExportOptionsBase { }

	public class PdfDocumentOptions
	{
		public string Author { get; set; } = "";
		public string Application { get; set; } = "";
		public string Title { get; set; } = "";
		public string Subject { get; set; } = "";
		public string Keywords { get; set; } = "";
		public string Producer { get; set; } = "";
	}
	public class PdfPermissionsOptions { }
	public class PdfPasswordSecurityOptions
	{
		public string OpenPassword { get; set; } = "";
		public string PermissionsPassword { get; set; } = "";
		public PdfPermissionsOptions PermissionsOptions { get; } = new PdfPermissionsOptions();
	}
	public class PdfExportOptions : ExportOptionsBase
	{
		public PdfDocumentOptions DocumentOptions { get; } = new PdfDocumentOptions();
		public PdfPasswordSecurityOptions PasswordSecurityOptions { get; set; } = new PdfPasswordSecurityOptions();
		public bool ConvertImagesToJpeg { get; set; }
		public bool ShowPrintDialogOnOpen { get; set; }
		public string PageRange { get; set; } = "";
		public PdfACompatibility PdfACompatibility { get; set; }
		public bool ExportEditingFieldsToAcroForms { get; set; }
	}
	public class XlsxExportOptions : ExportOptionsBase
	{
		public XlsxExportOptions() { }
		public XlsxExportOptions(TextExportMode mode) { TextExportMode = mode; }
		public TextExportMode TextExportMode { get; set; } = TextExportMode.Value;
		public XlsxExportMode ExportMode { get; set; }
		public string SheetName { get; set; } = "Sheet";
		public bool ShowGridLines { get; set; }
		public bool ExportHyperlinks { get; set; } = true;
		public bool RawDataMode { get; set; }
		public string PageRange { get; set; } = "";
		public bool IgnoreErrors { get; set; }
		public bool FitToPrintedPageWidth { get; set; }
		public string Password { get; set; }
	}
	public class XlsExportOptions : ExportOptionsBase
	{
		public TextExportMode TextExportMode { get; set; } = TextExportMode.Value;
		public XlsExportMode ExportMode { get; set; }
		public string SheetName { get; set; } = "Sheet";
		public bool ShowGridLines { get; set; }
		public bool RawDataMode { get; set; }
	}
	public class TextExportOptionsBase : ExportOptionsBase
	{
		public string Separator { get; set; } = "\t";
		public TextExportMode TextExportMode { get; set; } = TextExportMode.Text;
		public System.Text.Encoding Encoding { get; set; } = System.Text.Encoding.UTF8;
		public bool QuoteStringsWithSeparators { get; set; } = true;
	}
	public class CsvExportOptions : TextExportOptionsBase
	{
		public CsvExportOptions() { Separator = ","; }
		public CsvExportOptions(string separator, System.Text.Encoding encoding) { Separator = separator; Encoding = encoding; }
		public bool SkipEmptyRows { get; set; } = true;
		public bool SkipEmptyColumns { get; set; } = true;
	}
	public class TextExportOptions : TextExportOptionsBase
	{
		public TextExportOptions() { }
		public TextExportOptions(string separator, System.Text.Encoding encoding) { Separator = separator; Encoding = encoding; }
	}
	public class HtmlExportOptionsBase : ExportOptionsBase
	{
		public string Title { get; set; } = "";
		public string CharacterSet { get; set; } = "utf-8";
		public bool RemoveSecondarySymbols { get; set; }
		public bool EmbedImagesInHTML { get; set; } = true;
		public bool ExportWatermarks { get; set; }
		public string PageRange { get; set; } = "";
		public bool TableLayout { get; set; } = true;
		public bool UseHRefHyperlinks { get; set; }
		public bool AllowURLsWithJSContent { get; set; }
		public HtmlExportMode ExportMode { get; set; }
	}
	public class HtmlExportOptions : HtmlExportOptionsBase { }
	public class MhtExportOptions : HtmlExportOptionsBase { }
	public class RtfExportOptions : ExportOptionsBase { public RtfExportMode ExportMode { get; set; } public bool ExportWatermarks { get; set; } }
	public class DocxExportOptions : ExportOptionsBase { public DocxExportMode ExportMode { get; set; } public bool TableLayout { get; set; } }
	public class ImageExportOptions : ExportOptionsBase
	{
		public ImageExportOptions() { }
		public ImageExportOptions(DXImageFormat format) { Format = format; }
		public DXImageFormat Format { get; set; } = DXImageFormat.Png;
		public int Resolution { get; set; } = 96;
		public ImageExportMode ExportMode { get; set; }
		public string PageRange { get; set; } = "";
		public Color PageBorderColor { get; set; } = Color.Black;
		public int PageBorderWidth { get; set; } = 1;
	}
	public class NativeFormatOptions : ExportOptionsBase { public bool Compressed { get; set; } = true; public bool ShowOptionsBeforeSave { get; set; } }

	public class ExportOptions
	{
		public PdfExportOptions Pdf { get; } = new PdfExportOptions();
		public XlsxExportOptions Xlsx { get; } = new XlsxExportOptions();
		public XlsExportOptions Xls { get; } = new XlsExportOptions();
		public CsvExportOptions Csv { get; } = new CsvExportOptions();
		public TextExportOptions Text { get; } = new TextExportOptions();
		public HtmlExportOptions Html { get; } = new HtmlExportOptions();
		public MhtExportOptions Mht { get; } = new MhtExportOptions();
		public RtfExportOptions Rtf { get; } = new RtfExportOptions();
		public DocxExportOptions Docx { get; } = new DocxExportOptions();
		public ImageExportOptions Image { get; } = new ImageExportOptions();
		public NativeFormatOptions NativeFormat { get; } = new NativeFormatOptions();
	}
}

namespace DevExpress.XtraPrinting.BarCode
{
	public enum BarCodeSymbology { Code128, Code39, QRCode, EAN13, EAN8, UPCA, Codabar, DataMatrix, PDF417, Code93, Interleaved2of5, PostNet }

	public enum QRCodeErrorCorrectionLevel { L, M, Q, H }
	public enum QRCodeCompactionMode { AlphaNumeric, Byte, Numeric }
	public enum QRCodeVersion { AutoVersion = 0 }

	public abstract class BarCodeGeneratorBase
	{
		public abstract BarCodeSymbology SymbologyCode { get; }
		public bool CalcCheckSum { get; set; } = true;
	}
	public class Code128Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code128; }
	public class Code39Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code39; public bool WideNarrowRatio { get; set; } }
	public class EAN13Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.EAN13; }
	public class UPCAGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.UPCA; }
	public class QRCodeGenerator : BarCodeGeneratorBase
	{
		public override BarCodeSymbology SymbologyCode => BarCodeSymbology.QRCode;
		public QRCodeErrorCorrectionLevel ErrorCorrectionLevel { get; set; } = QRCodeErrorCorrectionLevel.M;
		public QRCodeCompactionMode CompactionMode { get; set; } = QRCodeCompactionMode.AlphaNumeric;
		public QRCodeVersion Version { get; set; }
	}
}

namespace DevExpress.XtraPrinting.Native
{
	public static class PageSizeInfo
	{
		public static System.Drawing.Size GetPageSize(DevExpress.Drawing.Printing.DXPaperKind kind) => DevExpress.Drawing.Printing.DXPaperSizes.GetSize(kind);
	}
}

namespace DevExpress.XtraPrinting.Native.LayoutAdjustment
{
	public enum LayoutAdjustmentMode { None, Default }
}
