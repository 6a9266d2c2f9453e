using DrasaLio.Filtering;
using System;
using System.Xml;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a task in a batch report.
/// </summary>
public interface IBatchReportTask
{
	/// <summary>
	/// A unique ID for the task.
	/// </summary>
	Guid ID { get; set; }

	/// <summary>
	/// The report this task will run.
	/// </summary>
	IReport Report { get; set; }

	/// <summary>
	/// Contains the filter value prompts to display at runtime.
	/// </summary>
	IFilterConditions AskAtRuntimeFilterValues { get; set; }

	/// <summary>
	/// Contains the exclude filter value prompts to display at runtime.
	/// </summary>
	IFilterConditions AskAtRuntimeExcludeValues { get; set; }

	/// <summary>
	/// Contains the group filter value prompts to display at runtime.
	/// </summary>
	IFilterConditions AskAtRuntimeGroupValues { get; set; }

	/// <summary>
	/// Contains the parameter value prompts to display at runtime.
	/// </summary>
	IParameterCollection AskAtRuntimeParameterValues { get; set; }

	/// <summary>
	/// Serializes to XML.
	/// </summary>
	/// <param name="root"></param>
	void Serialize(XmlElement root);

	/// <summary>
	/// De-serializes from XML.
	/// </summary>
	/// <param name="root"></param>
	void Deserialize(XmlNode root);
}
