namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a report group sort.
/// </summary>
public interface IGroupSort
{
	/// <summary>
	/// The sort direction, such as Ascending.
	/// </summary>
	SortDirection Direction { get; set; }

	/// <summary>
	/// The field in the report to sort by.
	/// </summary>
	IReportField Field { get; set; }

	/// <summary>
	/// How to sort by summaries of data instead of data values.
	/// </summary>
	SummaryTypes SummaryType { get; set; }
}
