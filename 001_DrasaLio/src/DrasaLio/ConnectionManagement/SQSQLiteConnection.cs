using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.Security;
using DrasaLio.SQLServices;
using Microsoft.Extensions.Logging;

namespace DrasaLio.ConnectionManagement
{
	/// <summary>
	/// A connection to SQLite (System.Data.SQLite)
	/// </summary>
	public class SQSQLiteConnection : Connection
	{
		internal SQSQLiteConnection(string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security, IDataSource datasource, int commandtimeout, Dictionary<Database, string> aliases)
			: base(new SQLiteSQLOutputHelper() { DatabaseAliases = aliases }, connectionstring, localizer, logger, project, plugins, security, datasource, commandtimeout)
		{
		}

		public override IDbConnection GetConnection()
		{
			return new System.Data.SQLite.SQLiteConnection(_connectionstring);
		}

		protected override DbDataAdapter GetAdapter(IDbCommand cmd)
		{
			return new System.Data.SQLite.SQLiteDataAdapter(cmd as System.Data.SQLite.SQLiteCommand);
		}

		/// <summary>
		/// Executes a SQLStatement (or any other query object, by its text) against this connection
		/// </summary>
		public override async Task<DataTable> ExecuteSQLStatementAsync(object query, string tablename, IReport report, CancellationToken ct)
		{
			SQLStatement sql = query as SQLStatement;
			if (sql == null)
			{
				return await this.ExecuteSQLStatementAsync(query.ToString(), null, tablename, report, ct);
			}
			this.SQLStatement = sql;
			_outputhelper.SetOutputOptions(sql, _security, _project);
			sql.OutputOptions.UseNamedParameters = true;
			return await this.ExecuteSQLStatementAsync(sql.ToString(), sql.ParameterValues.ToArray(), tablename, report, ct);
		}

		public override async Task<DataTable> ExecuteSQLStatementAsync(string query, object[] parameters, string tablename, IReport report, CancellationToken ct)
		{
			using (IDbConnection conn = this.GetConnection())
			using (IDbCommand cmd = this.GetCommand(conn))
			{
				return await this.ExecuteSQLStatementAsync(query, parameters, tablename, conn, cmd, report, ct);
			}
		}

		public override async Task<DataTable> ExecuteStoredProcedureAsync(string name, List<Parameter> parameters, string tablename, IReport report, CancellationToken ct)
		{
			using (IDbConnection conn = this.GetConnection())
			using (IDbCommand cmd = this.GetCommand(conn))
			{
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText = name;
				return await this.ExecuteStoredProcedureAsync(name, parameters, tablename, conn, cmd, ct);
			}
		}
	}
}
