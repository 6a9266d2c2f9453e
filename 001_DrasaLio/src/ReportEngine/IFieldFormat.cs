using System;
using System.Collections.Generic;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Represents a format object for display field.
/// </summary>
public interface IFieldFormat
{
	/// <summary>
	/// A unique identifier that distinguishes this format object from another check.
	/// </summary>
	string Caption { get; set; }

	/// <summary>
	/// The name to display in user interface.
	/// </summary>
	string DisplayCaption { get; }

	/// <summary>
	/// The Excel format string that aplies to this format type.
	/// </summary>
	string Format { get; set; }

	/// <summary>
	/// The Excel format function that aplies to this format type.
	/// </summary>
	string Function { get; set; }

	/// <summary>
	/// The report types for which this format is applicable.
	/// </summary>
	List<ReportTypes> ReportTypes { get; }

	/// <summary>
	/// The field data types for which this format is applicable.
	/// </summary>
	List<Type> Types { get; }
}
