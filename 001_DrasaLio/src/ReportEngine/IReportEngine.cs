using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents the report engine.
/// </summary>
public interface IReportEngine
{
	/// <summary>
	/// The report collection.
	/// </summary>
	IReportCollection Reports { get; }

	/// <summary>
	/// Gets the data for the specified report.
	/// </summary>
	/// <param name="report">The report to retrieve the data for.</param>
	/// <param name="ct">The cancellation token.</param>
	/// <returns></returns>
	Task<bool> RetrieveDataForReportAsync(IReport report, CancellationToken ct = default);

	/// <summary>
	/// Storage for layouts for subreports.
	/// </summary>
	ISubreportProvider SubreportStorage { get; }

	/// <summary>
	/// Gets the data for the specified linked report.
	/// </summary>
	/// <param name="report">The linked report.</param>
	/// <param name="linkedReport">The linked report.</param>
	/// <param name="cacheResults">Whether to cache the results.</param>
	/// <returns></returns>
	bool RetrieveDataForLinkedReport(IReport report, ILinkedReport linkedReport, bool cacheResults);

	/// <summary>
	/// Runs the report.
	/// </summary>
	/// <param name="report">The report to run.</param>
	Task<bool> RunReportAsync(IReport report);

	/// <summary>
	/// The template collection.
	/// </summary>
	ITemplateCollection Templates { get; }

	/// <summary>
	/// The tag collection.
	/// </summary>
	ITagCollection Tags { get; }

	/// <summary>
	/// The last error that occured.
	/// </summary>
	string Error { get; }

	/// <summary>
	/// Creates a new SQL pass-through report.
	/// </summary>
	/// <param name="sqlstatement">The SQL statement for the report.</param>
	/// <param name="reporttype">The report type.</param>
	/// <param name="database">The database object for the SQL pass-through report.</param>
	/// <param name="datasource">Name of the data source to run this report against.</param>
	/// <param name="parameters">The parameters for the report.</param>
	/// <param name="ct">The cancel token.</param>
	/// <returns></returns>
	Task<IReport> CreateSQLPassThroughReportAsync(string sqlstatement, ReportTypes reporttype, Database database, IDataSource datasource, List<Parameter> parameters = null, CancellationToken ct = default);

	/// <summary>
	/// Executes the specified link action for a value in a report.
	/// </summary>
	/// <param name="value">The value the user clicked.</param>
	/// <param name="report">The report to execute the action for.</param>
	/// <param name="linkPluginID">The ID of the plugin to execute..</param>
	void ExecuteLinkAction(object value, IReport report, string linkPluginID);
}
