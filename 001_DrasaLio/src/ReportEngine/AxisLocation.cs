using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Contains flags to determine whether a chart axis goes on the left or right side of the chart.
/// </summary>
public enum AxisLocation
{
	/// <summary>
	/// The chart axis goes on the left.
	/// </summary>
	[Description("Left axis")]
	Left,

	/// <summary>
	/// The chart axis goes on the right.
	/// </summary>
	[Description("Right axis")]
	Right
}
