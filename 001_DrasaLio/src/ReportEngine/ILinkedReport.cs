using System;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a report that is linked to a report field, i.e. a report that lets you drill-down on a field.
/// </summary>
public interface ILinkedReport
{
	/// <summary>
	/// The field for which to offer the linked report.
	/// </summary>
	IReportField Field { get; set; }

	/// <summary>
	/// The parameters to pass to Report.
	/// </summary>
	List<ILinkedReportParameter> Parameters { get; }

	/// <summary>
	/// The report to offer as a linked report for the specified field.
	/// </summary>
	IReport Report { get; set; }

	/// <summary>
	/// Where the report will be offered (whether it's first or last).
	/// </summary>
	LinkedReportLocation Location { get; set; }

	/// <summary>
	/// What to pass to the report (whether it's optional or required).
	/// </summary>
	LinkedReportTypes Type { get; set; }

	/// <summary>
	/// Sets the report to which to link.
	/// </summary>
	/// <param name="reportID">The report ID.</param>
	void SetReportID(Guid reportID);

	/// <summary>
	/// Sets the field to filter the linked report on.
	/// </summary>
	/// <param name="fieldID">The filter ID.</param>
	/// <param name="parentReport">The report containing the field.</param>
	void SetFieldID(Guid fieldID, IReport parentReport);

	/// <summary>
	/// Adds a field to the 'Parameters' collection using the default condition ID (the location of the filter matching the field). If the field doesn't have a default filter, use AddLinkedReportParameter(Guid, Guid, Guid, LinkedReportParameterTypes)
	/// </summary>
	/// <param name="condition">The condition to use param.</param>
	/// <param name="value">The condition ID.</param>
	/// <param name="type">The type of parameter.</param>
	void AddLinkedReportParameter(Filtering.IFilterCondition condition, Guid value, LinkedReportParameterTypes type);

	/// <summary>
	/// Adds a field to the 'Parameters' collection, if it doesn't already exist there. Use this method to specify a custom filter ID.
	/// </summary>
	/// <param name="conditionID">The ID of the filter condition.</param>
	/// <param name="reportID">The ID of report the filter condition belongs to.</param>
	/// <param name="value">The ID of the database field to use as a parameter.</param>
	/// <param name="type">The type of parameter.</param>
	void AddLinkedReportParameter(Guid conditionID, Guid reportID, Guid value, LinkedReportParameterTypes type);
}
