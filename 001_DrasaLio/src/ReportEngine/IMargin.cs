using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a report margin.
/// </summary>
public interface IMargin : INotifyPropertyChanged
{
	/// <summary>
	/// The bottom margin for the report.
	/// </summary>
	float Bottom { [Description("The bottom margin for the report.")] get; set; }

	/// <summary>
	/// The left margin for the report.
	/// </summary>
	float Left { [Description("The left margin for the report.")] get; set; }

	/// <summary>
	/// The right margin for the report.
	/// </summary>
	float Right { [Description("The right margin for the report.")] get; set; }

	/// <summary>
	/// The top margin for the report.
	/// </summary>
	float Top { [Description("The top margin for the report.")] get; set; }
}
