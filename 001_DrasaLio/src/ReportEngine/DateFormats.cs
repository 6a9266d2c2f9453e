namespace DrasaLio.ReportEngine;

/// <summary>
/// Enum containing the available date format options.
/// </summary>
public enum DateFormats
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
	/// An abbreviated day of the week format.
	/// </summary>
	AbbreviatedDayOfWeek,

	/// <summary>
	/// A month-only format.
	/// </summary>
	Month,

	/// <summary>
	/// An abbreviated month format.
	/// </summary>
	AbbreviatedMonth,

	/// <summary>
	/// A month and year format.
	/// </summary>
	MonthYear,

	/// <summary>
	/// An abbreviated month and year format.
	/// </summary>
	AbbreviatedMonthYear,

	/// <summary>
	/// A year only format.
	/// </summary>
	Year,

	/// <summary>
	/// A hour only format.
	/// </summary>
	Hour,

	/// <summary>
	/// A custom format defined by a user.
	/// </summary>
	Custom
}
