using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.ReportEngine;
using System.Collections.Generic;
using System.Data;

namespace DrasaLio.Plugins;

/// <summary>
/// An interface that provides virtual table functionality.
/// </summary>
public interface IVirtualTablePlugin : IBasePlugin
{
	/// <summary>
	/// Returns the list of parameters to prompt for.
	/// </summary>
	/// <param name="table">The table the plugin is being called on.</param>
	/// <returns></returns>
	List<Parameter> GetParameters(Table table);

	/// <summary>
	/// Called to do a select against the "table".
	/// </summary>
	/// <param name="connection">The database connection.</param>
	/// <param name="datasource">The name of the data source.</param>
	/// <param name="select">The select for the query.</param>
	/// <param name="tablename">The name of the table being queried.</param>
	/// <param name="report">The report being run.</param>
	/// <param name="table">The table being queried.</param>
	/// <returns></returns>
	DataTable Select(IConnection connection, string datasource, string select, string tablename, IReport report, Table table);
}
