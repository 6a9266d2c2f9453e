using DrasaLio.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a dashboard.
/// </summary>
public interface IDashboard : IReportBase, INamedItemPersistent
{
	/// <summary>
	/// The list of reports to show on the dashboard.
	/// </summary>
	List<IDashboardReport> DashboardReports { get; set; }

	/// <summary>
	/// The number of rows in the dashboard.
	/// </summary>
	int Rows { get; }

	/// <summary>
	/// The number of columns in the dashboard.
	/// </summary>
	int Columns { get; }

	/// <summary>
	/// Indicates whether the layout uses legacy positioning.
	/// </summary>
	bool Legacy { get; set; }

	/// <summary>
	/// The time in seconds to refresh the entire dashboard.
	/// </summary>
	int RefreshInterval { get; set; }

	/// <summary>
	/// Sets the layout (e.g., column widths) from the given XML document.
	/// </summary>
	/// <param name="layout">The XML document containing the layout to set.</param>
	void SetLayout(XDocument layout);

	/// <summary>
	/// Returns the layout (e.g., column widths) as an XML document.
	/// </summary>
	/// <returns></returns>
	XDocument GetLayout();

	/// <summary>
	/// Resets the layout for the dashboard.
	/// </summary>
	void ResetLayout();
}
