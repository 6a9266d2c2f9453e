using System;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a parameter of a linked report.
/// </summary>
public interface ILinkedReportParameter
{
	/// <summary>
	/// The condition to pass to the linked report.
	/// </summary>
	Filtering.IFilterCondition Condition { get; set; }

	/// <summary>
	/// The method by which this parameter will be determined.
	/// </summary>
	LinkedReportParameterTypes Type { get; set; }

	/// <summary>
	/// The value of this parameter.
	/// </summary>
	Guid Value { get; set; }
}
