using DrasaLio.DataDictionary;
using DrasaLio.DataEngine;
using DrasaLio.ReportEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace DrasaLio.Plugins;

/// <summary>
/// An interface that converts a database value into a formatted display value.
/// </summary>
public interface IValueConverterPlugin : IBasePlugin
{
	/// <summary>
	/// The field to format.
	/// </summary>
	Field Field { get; set; }

	/// <summary>
	/// The DataEngine the report is running against.
	/// </summary>
	IDataEngine DataEngine { get; set; }

	/// <summary>
	/// The report being run.
	/// </summary>
	IReport Report { get; set; }

	/// <summary>
	/// A dictionary that can be populated with fields that will be included in the result set.
	/// </summary>
	Dictionary<Field, string> AliasList { get; set; }

	/// <summary>
	/// The name of the data source.
	/// </summary>
	string DatasourceName { get; set; }

	/// <summary>
	/// Converts the value to its desired format.
	/// </summary>
	/// <param name="value">The value to convert.</param>
	/// <param name="row">The row the value appears in.</param>
	/// <returns></returns>
	object Convert(object value, DataRow row);

	/// <summary>
	/// Converts the value back to its original format.
	/// </summary>
	/// <param name="value">The value to convert back.</param>
	/// <returns></returns>
	object ConvertBack(object value);

	/// <summary>
	/// True if the value is a list type (because different filter conditions are used.)
	/// </summary>
	/// <returns></returns>
	bool IsListType();

	/// <summary>
	/// Returns a list of converted values.
	/// </summary>
	/// <returns></returns>
	IList GetConvertedValuesList();

	/// <summary>
	/// Call this before the report is run to reset anything previously done to prepare for running the report.
	/// </summary>
	void Reset();
}
