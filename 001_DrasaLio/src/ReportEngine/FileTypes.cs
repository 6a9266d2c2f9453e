namespace DrasaLio.ReportEngine;

/// <summary>
/// Defines an enum for the file extensions.
/// </summary>
public enum FileTypes
{
	/// <summary>
	/// Not a valid file type.
	/// </summary>
	None,

	/// <summary>
	/// CSV – for Microsoft Excel
	/// </summary>
	CSV,

	/// <summary>
	/// HTML File – for Web pages.
	/// </summary>
	HTML,

	/// <summary>
	/// BMP – raster (bit-mapped) format.
	/// </summary>
	BMP,

	/// <summary>
	/// GIF file.
	/// </summary>
	GIF,

	/// <summary>
	/// JPG file.
	/// </summary>
	JPG,

	/// <summary>
	/// PNG file.
	/// </summary>
	PNG,

	/// <summary>
	/// TIFF file.
	/// </summary>
	TIFF,

	/// <summary>
	/// Mime HTML Report file – for Microsoft Word documents.
	/// </summary>
	MHT,

	/// <summary>
	/// Portable Document Format file – for viewing in Adobe Acrobat Reader.
	/// </summary>
	PDF,

	/// <summary>
	/// RTF file – for versions of Microsoft Word prior to 2007.
	/// </summary>
	RTF,

	/// <summary>
	/// Text file – can be used with programs like Notepad.
	/// </summary>
	Text,

	/// <summary>
	/// XLS file – for Microsoft Excel versions 97-2003.
	/// </summary>
	XLS,

	/// <summary>
	/// XLSX file – for Microsoft Excel 2007 and newer.
	/// </summary>
	XLSX,

	/// <summary>
	/// Microsoft Excel XLS file with full formatting of the report.
	/// </summary>
	XLSFullFormat,

	/// <summary>
	/// Microsoft Excel XLSX file with full formatting of the report.
	/// </summary>
	XLSXFullFormat,

	/// <summary>
	/// XML file - can be used with Visio.
	/// </summary>
	XML,

	/// <summary>
	/// DOCX file – for Microsoft Word 2007 and newer.
	/// </summary>
	DOCX,

	/// <summary>
	/// Microsoft Word DOCX file with full formatting of the report.
	/// </summary>
	DOCXFullFormat,

	/// <summary>
	/// The pages of the report in one image file, of the image format of the export options.
	/// </summary>
	ImageCollection,

	// Names used by the web for the members above (same values).
	Undefined = None,
	Pdf = PDF,
	Xlsx = XLSX,
	xlsxFull = XLSXFullFormat,
	docxFull = DOCXFullFormat,
	Excel = XLSX,
	Excel_97 = XLS,
	Excel_2000 = XLS,
	JPEG = JPG,
	Tiff = TIFF,
	HTML5 = HTML,
	CSV_SingleFile = CSV,
	xlsx = XLSX,
	docx = DOCX
}
