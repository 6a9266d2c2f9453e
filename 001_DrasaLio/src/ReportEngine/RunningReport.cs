using System;
using System.Text.Json.Serialization;
using System.Threading;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A report being run, as shown by the report monitor.
/// </summary>
public class RunningReport
{
	/// <summary>
	/// The ID of the report being run.
	/// </summary>
	public Guid ReportID { get; set; }

	/// <summary>
	/// The user who's running the report.
	/// </summary>
	public string User { get; set; }

	/// <summary>
	/// The name of the report being run.
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// When the report was started.
	/// </summary>
	public DateTime StartedOn { get; set; }

	/// <summary>
	/// How long the report has been running.
	/// </summary>
	public TimeSpan Elapsed => DateTime.Now - StartedOn;

	/// <summary>
	/// True once the report has been asked to stop.
	/// </summary>
	public bool Cancelled { get; set; }

	/// <summary>
	/// The source of the cancellation token the report runs with.
	/// </summary>
	[JsonIgnore]
	public CancellationTokenSource Token { get; set; }
}
