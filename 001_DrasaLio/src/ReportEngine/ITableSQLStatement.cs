using DrasaLio.DataDictionary;

namespace DrasaLio.ReportEngine;

/// <summary>
/// Defines a table-specific SQL statement used instead of the standard select
/// from SQLStatements.
/// </summary>
public interface ITableSQLStatement
{
	/// <summary>
	/// The custom SQL for the table.
	/// </summary>
	string SQLStatement { get; set; }

	/// <summary>
	/// The table for the statement.
	/// </summary>
	Table Table { get; set; }

	/// <summary>
	/// Parameters required for this statement.
	/// </summary>
	IParameterCollection Parameters { get; set; }
}
