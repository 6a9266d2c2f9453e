using DrasaLio.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A report linked to a report (or to one of its fields): embedded, drill-down, drill-through or side by side.
/// </summary>
public class LinkedReport : ILinkedReport
{
	internal IReportCollection _reports;
	internal Guid _reportID;
	private Report _report;
	private IReportField _field;
	private Guid _fieldID;
	private IReport _parentReport;

	public LinkedReport()
	{
	}

	public LinkedReport(IReportCollection reports)
	{
		_reports = reports;
	}

	/// <summary>
	/// The field for which to offer the linked report (null for a report-level linked report).
	/// </summary>
	public IReportField Field
	{
		get
		{
			if (_field == null && _fieldID != Guid.Empty)
			{
				_field = _parentReport?.GetField(_fieldID);
			}
			return _field;
		}
		set
		{
			_field = value;
			_fieldID = value?.ID ?? Guid.Empty;
		}
	}

	public List<ILinkedReportParameter> Parameters { get; } = new List<ILinkedReportParameter>();

	/// <summary>
	/// The linked report: a copy of the stored report, so that running it with the parent's values leaves the stored one alone.
	/// </summary>
	public Report Report
	{
		get
		{
			if (_report == null && _reportID != Guid.Empty && _reports != null)
			{
				_report = _reports[_reportID]?.Clone() as Report;
			}
			return _report;
		}
		set
		{
			_report = value;
			_reportID = value?.ID ?? Guid.Empty;
		}
	}

	IReport ILinkedReport.Report
	{
		get => Report;
		set => Report = (Report)value;
	}

	public LinkedReportLocation Location { get; set; }

	public LinkedReportTypes Type { get; set; }

	public void SetReportID(Guid reportID)
	{
		_reportID = reportID;
		_report = null;
	}

	public void SetFieldID(Guid fieldID, IReport parentReport)
	{
		_fieldID = fieldID;
		_parentReport = parentReport;
		_field = null;
	}

	public void AddLinkedReportParameter(IFilterCondition condition, Guid value, LinkedReportParameterTypes type)
	{
		if (!Parameters.Any(p => p.Condition != null && p.Condition.ID == condition.ID))
		{
			Parameters.Add(new LinkedReportParameter(this)
			{
				reportID = _reportID,
				conditionID = condition.ID,
				Condition = condition,
				Value = value,
				Type = type
			});
		}
	}

	public void AddLinkedReportParameter(Guid conditionID, Guid reportID, Guid value, LinkedReportParameterTypes type)
	{
		if (!Parameters.Cast<LinkedReportParameter>().Any(p => p.conditionID == conditionID))
		{
			Parameters.Add(new LinkedReportParameter(this)
			{
				reportID = reportID,
				conditionID = conditionID,
				Value = value,
				Type = type
			});
		}
	}
}
