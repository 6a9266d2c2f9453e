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
	/// A connection through an ADO.NET provider: runs statements and stored procedures on a new connection and command each time
	/// </summary>
	public abstract class ProviderConnection : Connection
	{
		internal ProviderConnection(SQLOutputHelper outputhelper, string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security, IDataSource datasource, int commandtimeout)
			: base(outputhelper, connectionstring, localizer, logger, project, plugins, security, datasource, commandtimeout)
		{
		}

		/// <summary>
		/// Whether the provider binds named parameters (@0, @1, ...) rather than positional ones (?)
		/// </summary>
		protected abstract bool UseNamedParameters { get; }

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
			sql.OutputOptions.UseNamedParameters = this.UseNamedParameters;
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
