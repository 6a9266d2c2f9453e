using System.Data;
using System.Threading;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Contains methods for creating a report layout.
/// </summary>
public interface IReportCreator
{
	/// <summary>
	/// The layout for the report.
	/// </summary>
	/// <param name="report">The report to create a layout for.</param>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	object CreateLayout(IReport report, CancellationToken ct);

	/// <summary>
	/// The layout for the data-only report.
	/// </summary>
	/// <param name="report">The report to create a layout for.</param>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	object CreateDataOnlyLayout(IReport report, CancellationToken ct);

	/// <summary>
	/// True if the report being created is a subreport.
	/// </summary>
	bool Subreport { get; set; }

	/// <summary>
	/// The report layout type for this report creator.
	/// </summary>
	System.Type ReportLayoutType { get; set; }

	/// <summary>
	/// Binds the data to the layout.
	/// </summary>
	/// <param name="report">The report to create a layout for.</param>
	/// <param name="table">The data to bind.</param>
	/// <param name="reportLayout">The layout to bind the data to.</param>
	void SetDataBinding(IReport report, DataTable table, object reportLayout);

	DataTable SummaryResults { get; set; }

}
