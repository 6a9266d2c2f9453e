using DrasaLio.Collections;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a batch report.
/// </summary>
public interface IBatchReport : IReportBase, INamedItemPersistent, IExportable
{
	/// <summary>
	/// Contains the list of reports to run.
	/// </summary>
	List<IBatchReportTask> BatchReportTasks { get; set; }

	/// <summary>
	/// Creates a new batch report task.
	/// </summary>
	/// <param name="report">The report to run.</param>
	/// <returns></returns>
	IBatchReportTask NewTask(IReport report);
}
