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
	public class SQSQLiteConnection : ProviderConnection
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

		protected override bool UseNamedParameters => true;
	}
}
