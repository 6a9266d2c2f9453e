using System.Collections.ObjectModel;

namespace DrasaLio.ReportEngine;

/// <summary>
/// The reports linked to a report.
/// </summary>
public class LinkedReportCollection : ObservableCollection<LinkedReport>
{
	private readonly IReportCollection _reports;

	public LinkedReportCollection(IReportCollection reports)
	{
		_reports = reports;
	}

	protected override void InsertItem(int index, LinkedReport item)
	{
		if (item._reports == null)
		{
			item._reports = _reports;
		}
		base.InsertItem(index, item);
	}
}
