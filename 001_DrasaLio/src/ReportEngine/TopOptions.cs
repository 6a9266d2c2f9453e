using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// The settings for the TOP clause of a report: how many rows (or what percentage of them) to return.
/// </summary>
public class TopOptions
{
	/// <summary>
	/// Whether to limit the rows by count, by percentage, or not at all.
	/// </summary>
	[Description("Whether to limit the rows by count, by percentage, or not at all.")]
	public TopTypes Type { get; set; } = TopTypes.None;

	/// <summary>
	/// The number of rows (Count) or the percentage of rows (Percent) to return.
	/// </summary>
	[Description("The number of rows (Count) or the percentage of rows (Percent) to return.")]
	public int Value { get; set; }
}
