using DrasaLio.Collections;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A collection for 'group filter' conditions.
/// </summary>
public interface IGroupFilterCollection : ICollection<IGroupFilterCondition>, INotifyCollectionChanged, INotifyPropertyChanged
{
	/// <summary>
	/// Returns a human-readable description of the conditions in this collection.
	/// </summary>
	/// <returns></returns>
	string GetDescription();

	/// <summary>
	/// Creates a new filter condition for the specified field.
	/// </summary>
	/// <param name="field">The field.</param>
	/// <returns></returns>
	IGroupFilterCondition New(IReportField field);

	/// <summary>
	/// Creates a new filter condition for the specified field.
	/// </summary>
	/// <param name="field">The field ID for the field.</param>
	/// <param name="report">The report the field is in.</param>
	/// <returns></returns>
	IGroupFilterCondition New(Guid field, IReport report);
}

/// <summary>
/// Represents a condition in the group filter for a report. Group filters differ in that they're applied AFTER the report is grouped and sorted allowing grouped info to be filtered.
/// </summary>
public interface IGroupFilterCondition : Filtering.IFilterCondition
{
	/// <summary>
	/// The aggregate field for this condition
	/// </summary>
	IReportField AggregateField { get; set; }

	/// <summary>
	/// The aggregate function to apply to the aggregate field
	/// </summary>
	SummaryTypes AggregateFunction { get; set; }

	/// <summary>
	/// The field to apply the aggregate field to
	/// </summary>
	IReportField GroupedField { get; set; }
}
