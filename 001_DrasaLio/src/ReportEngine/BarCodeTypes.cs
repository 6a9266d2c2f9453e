using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Contains values to distinguish between different types of bar codes.
/// </summary>
public enum BarCodeTypes
{
	/// <summary>
	/// A codbar generator.
	/// </summary>
	[Description("Codabar")]
	CodabarGenerator,

	/// <summary>
	/// A Code 11 (USD-8) generator.
	/// </summary>
	[Description("Code 11 (USD-8)")]
	Code11Generator,

	/// <summary>
	/// A Code 128 generator
	/// </summary>
	[Description("Code 128")]
	Code128Generator,

	/// <summary>
	/// A Code 39 Extended generator.
	/// </summary>
	[Description("Code 39 Extended")]
	Code39ExtendedGenerator,

	/// <summary>
	/// A Code 39 (USD-3) generator.
	/// </summary>
	[Description("Code 39 (USD-3)")]
	Code39Generator,

	/// <summary>
	/// A Code 93 Extended generator.
	/// </summary>
	[Description("Code 93 Extended")]
	Code93ExtendedGenerator,

	/// <summary>
	/// A Code 93 generator.
	/// </summary>
	[Description("Code 93")]
	Code93Generator,

	/// <summary>
	/// A MSI/Plessey generator.
	/// </summary>
	[Description("MSI/Plessey")]
	CodeMSIGenerator,

	/// <summary>
	/// An ECC200 - Data Matrix generator.
	/// </summary>
	[Description("ECC200 - Data Matrix")]
	DataMatrixGenerator,

	/// <summary>
	/// A GS1 - Data Matrix generator.
	/// </summary>
	[Description("GS1 - Data Matrix")]
	DataMatrixGS1Generator,

	/// <summary>
	/// A GS1-128 - EAN-128 (UCC) generator.
	/// </summary>
	[Description("GS1-128 - EAN-128 (UCC)")]
	EAN128Generator,

	/// <summary>
	/// An EAN 13 generator.
	/// </summary>
	[Description("EAN 13")]
	EAN13Generator,

	/// <summary>
	/// An EAN 8 generator.
	/// </summary>
	[Description("EAN 8")]
	EAN8Generator,

	/// <summary>
	/// An Industrial 2 of 5 generator.
	/// </summary>
	[Description("Industrial 2 of 5")]
	Industrial2of5Generator,

	/// <summary>
	/// An Intelligent Mail generator.
	/// </summary>
	[Description("Intelligent Mail")]
	IntelligentMailGenerator,

	/// <summary>
	/// An Interleaved 2 of 5 generator.
	/// </summary>
	[Description("Interleaved 2 of 5")]
	Interleaved2of5Generator,

	/// <summary>
	/// A Matrix 2 of 5 generator.
	/// </summary>
	[Description("Matrix 2 of 5")]
	Matrix2of5Generator,

	/// <summary>
	/// A PDF417 generator.
	/// </summary>
	[Description("PDF417")]
	PDF417Generator,

	/// <summary>
	/// A PostNet generator.
	/// </summary>
	[Description("PostNet")]
	PostNetGenerator,

	/// <summary>
	/// A QR Code generator.
	/// </summary>
	[Description("QR Code")]
	QRCodeGenerator,

	/// <summary>
	/// A UPC-A generator.
	/// </summary>
	[Description("UPC-A")]
	UPCAGenerator,

	/// <summary>
	/// A UPC-E0 generator.
	/// </summary>
	[Description("UPC-E0")]
	UPCE0Generator,

	/// <summary>
	/// A UPC-E1 generator.
	/// </summary>
	[Description("UPC-E1")]
	UPCE1Generator,

	/// <summary>
	/// A UPC Supplemental 2 generator.
	/// </summary>
	[Description("UPC Supplemental 2")]
	UPCSupplemental2Generator,

	/// <summary>
	/// A UPC Supplemental 5 generator.
	/// </summary>
	[Description("UPC Supplemental 5")]
	UPCSupplemental5Generator
}
