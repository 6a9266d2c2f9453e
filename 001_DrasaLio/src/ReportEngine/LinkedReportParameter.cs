using DrasaLio.Filtering;
using System;

namespace DrasaLio.ReportEngine;

/// <summary>
/// A value passed from a report to its linked report: a filter condition of the linked report and where its value comes from.
/// </summary>
public class LinkedReportParameter : ILinkedReportParameter
{
	private readonly LinkedReport _linkedReport;
	private IFilterCondition _condition;
	internal Guid reportID;
	internal Guid conditionID;

	public LinkedReportParameter(LinkedReport linkedReport)
	{
		_linkedReport = linkedReport;
	}

	/// <summary>
	/// The filter condition of the linked report that receives the value.
	/// </summary>
	public IFilterCondition Condition
	{
		get
		{
			if (_condition == null && conditionID != Guid.Empty)
			{
				_condition = _linkedReport?.Report?.FilterConditions[conditionID];
			}
			return _condition;
		}
		set
		{
			_condition = value;
			conditionID = value?.ID ?? Guid.Empty;
		}
	}

	public LinkedReportParameterTypes Type { get; set; }

	public Guid Value { get; set; }
}
