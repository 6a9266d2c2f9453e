using System;
using System.Collections.Generic;
using System.Threading;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents the report monitor.
/// </summary>
public interface IReportMonitor
{
	/// <summary>
	/// Returns a list of running reports;
	/// </summary>
	/// <returns></returns>
	IEnumerable<RunningReport> GetRunningReports();

	/// <summary>
	/// Adds a running report.
	/// </summary>
	/// <param name="id">The ID of the report being run.</param>
	/// <param name="user">The user who's running the report.</param>
	/// <param name="reportname">The name of the report being run.</param>
	/// <param name="tokensource">The Task.CancellationTokenSource.</param>
	void AddRunningReport(Guid id, string user, string reportname, CancellationTokenSource tokensource);

	/// <summary>
	/// Cancels a running report.
	/// </summary>
	/// <param name="id">The ID of the report.</param>
	/// <param name="user">The user requesting the report get cancelled.</param>
	void CancelRunningReport(Guid id, string user);

	/// <summary>
	/// Removes a running report.
	/// </summary>
	/// <param name="id"></param>
	/// <param name="user"></param>
	void RemoveRunningReport(Guid id, string user);
}
