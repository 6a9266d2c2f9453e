using System;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a report on a dashboard.
/// </summary>
public interface IDashboardReport
{
	/// <summary>
	/// The internal ID (i.e. passed to the IReportEngine.LoadReport method) for the report.
	/// </summary>
	Guid Report { get; set; }

	/// <summary>
	/// The report's name.
	/// </summary>
	string ReportName { get; set; }

	/// <summary>
	/// The row for to display this report.
	/// </summary>
	int Row { get; set; }

	/// <summary>
	/// The column for to display this report.
	/// </summary>
	int Column { get; set; }

	/// <summary>
	/// The height of the report on the dashboard.
	/// </summary>
	int Height { get; set; }

	/// <summary>
	/// The width of the report on the dashboard.
	/// </summary>
	int Width { get; set; }

	/// <summary>
	/// The refresh interval for this report in seconds.
	/// </summary>
	int RefreshInterval { get; set; }
}
