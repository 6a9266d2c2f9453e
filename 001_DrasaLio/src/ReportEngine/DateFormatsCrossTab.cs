namespace DrasaLio.ReportEngine;

/// <summary>
/// Enum containing the available date format options for crosstab fields.
/// </summary>
public enum DateFormatsCrossTab
{
	/// <summary>
	/// No date formatting.
	/// </summary>
	None,

	/// <summary>
	/// A generic Date format.
	/// </summary>
	Date,

	/// <summary>
	/// A day-only format.
	/// </summary>
	Day,

	/// <summary>
	/// A day of the week format.
	/// </summary>
	DayOfWeek,

	/// <summary>
	/// A month-only format.
	/// </summary>
	Month,

	/// <summary>
	/// An abbreviated month format.
	/// </summary>
	AbbreviatedMonth,

	/// <summary>
	/// A year only format.
	/// </summary>
	Year,

	/// <summary>
	/// A hour only format.
	/// </summary>
	Hour,

	/// <summary>
	/// A quarter only format.
	/// </summary>
	Quarter,

	/// <summary>
	/// A quarter of the year format.
	/// </summary>
	QuarterYear,

	/// <summary>
	/// A month and year format.
	/// </summary>
	MonthYear,

	/// <summary>
	/// An abbreviated month and year format.
	/// </summary>
	AbbreviatedMonthYear
}
