using System;
using System.Xml;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a report task.
/// </summary>
public interface IReportTask
{
	/// <summary>
	/// A unique ID for the task.
	/// </summary>
	Guid ID { get; set; }

	/// <summary>
	/// Deserializes from XML.
	/// </summary>
	/// <param name="root">Node to deserialize from.</param>
	void Deserialize(XmlNode root);

	IReportExportOptions ExportOptions { get; set; }

	/// <summary>
	/// The type of output to produce.
	/// </summary>
	OutputTypes OutputType { get; set; }

	/// <summary>
	/// For custom plugins, the plugin filename.
	/// </summary>
	string CustomPlugin { get; set; }

	/// <summary>
	/// The ID of the report to run.
	/// </summary>
	Guid ReportToRun { get; set; }

	/// <summary>
	/// Serializes to XML.
	/// </summary>
	/// <param name="root">Node to serialize to.</param>
	void Serialize(XmlNode root);

	/// <summary>
	/// Name of the filter set to get filter values from when running this report.
	/// </summary>
	string FilterSet { get; set; }
}
