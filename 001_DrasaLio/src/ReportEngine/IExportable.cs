using System.Threading;
using System.Threading.Tasks;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Indicates that an object, such as a report or batch, is exportable.
/// </summary>
public interface IExportable
{
	/// <summary>
	/// The report export options.
	/// </summary>
	IReportExportOptions ExportOptions { get; set; }

	/// <summary>
	/// Emails the report.
	/// </summary>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	ReportResult Email(CancellationToken ct = default);

	/// <summary>
	/// Exports the report to the specified format.
	/// </summary>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	Task<ReportResult> Export(CancellationToken ct = default);

	/// <summary>
	/// Exports the report to the stream (finds the export type from the export properties).
	/// </summary>
	/// <param name="stream">The stream to export to.</param>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	Task<ReportResult> Export(System.IO.Stream stream, CancellationToken ct = default);

	/// <summary>
	/// Uploads the report to an FTP site.
	/// </summary>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	ReportResult UploadExport(CancellationToken ct = default);
}
