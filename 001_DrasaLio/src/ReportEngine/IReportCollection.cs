using DrasaLio.Collections;
using System;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a collection of reports.
/// </summary>
public interface IReportCollection : IKeyedCollection<IReportBase>
{
	/// <summary>
	/// A list of reports being edited.
	/// </summary>
	List<IReportBase> ReportsBeingEdited { get; }

	/// <summary>
	/// Checks whether the specified report can be edited.
	/// </summary>
	/// <param name="report">The report.</param>
	/// <returns></returns>
	bool EditReport(IReportBase report);

	/// <summary>
	/// Used to indicate that a report has been edited.
	/// </summary>
	/// <param name="report">The report.</param>
	void DoneEditingReport(IReportBase report);

	/// <summary>
	/// Searches for reports matching a predicate.
	/// </summary>
	/// <param name="predicate">The predicate to check.</param>
	/// <returns></returns>
	IEnumerable<IReportBase> Where(Func<IReportBase, bool> predicate);

	/// <summary>
	/// Returns a set of reports by comparing two collections and removing the reports from the returned collection that are in the second collection.
	/// </summary>
	/// <param name="col">The collection to use when comparing the two collections.</param>
	/// <returns></returns>
	IEnumerable<IReportBase> Except(IEnumerable<IReportBase> col);

	/// <summary>
	/// Returns whether any items in the collection pass the specified predicate.
	/// </summary>
	/// <param name="predicate">The predicate to search for.</param>
	/// <returns></returns>
	bool Any(Func<IReportBase, bool> predicate);

	/// <summary>
	/// Copies a report with a new name.
	/// </summary>
	/// <param name="report">The report to copy.</param>
	/// <param name="name">The new name for the report.</param>
	/// <returns></returns>
	IReportBase CopyReport(IReportBase report, string name);

	/// <summary>
	/// Returns a list of reports for the given tag.
	/// </summary>
	/// <param name="tag">The tag for the report.</param>
	/// <returns></returns>
	List<IReportBase> GetReportsForTag(ITag tag);

	/// <summary>
	/// Reloads the reports.
	/// </summary>
	void ReloadReports();

	/// <summary>
	/// Imports a report and adds it to the collection.
	/// </summary>
	/// <param name="fileName">Name of the file to import.</param>
	/// <returns></returns>
	IReportBase Import(string fileName);

	/// <summary>
	/// Creates a new item of the specified type..
	/// </summary>
	/// <param name="reportType">The report type to create..</param>
	/// <returns></returns>
	IReportBase New(ReportTypes reportType);

	/// <summary>
	/// Saves an item.
	/// </summary>
	/// <param name="report">The report to save.</param>
	/// <returns></returns>
	IReportBase SaveReport(IReportBase report);

	/// <summary>
	/// Converts a StoredReport to a report object.
	/// </summary>
	/// <param name="report">The report to convert.</param>
	/// <returns></returns>
	IReportBase LoadReport(StoredReport report);

	/// <summary>
	/// Checks whether the user is allowed to access the format.
	/// </summary>
	/// <param name="item">The item to check.</param>
	/// <returns></returns>
	bool UserHasAccess(IReportBase item);
}
