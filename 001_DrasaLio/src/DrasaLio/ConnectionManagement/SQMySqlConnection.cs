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
	/// A connection to MySQL / MariaDB (MySqlConnector)
	/// </summary>
	public class SQMySqlConnection : ProviderConnection
	{
		internal SQMySqlConnection(string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security, IDataSource datasource, int commandtimeout, Dictionary<Database, string> aliases)
			: base(new MysqlOutputHelper() { DatabaseAliases = aliases }, connectionstring, localizer, logger, project, plugins, security, datasource, commandtimeout)
		{
		}

		/// <summary>
		/// The connection string with the connection timeout of this connection applied
		/// </summary>
		private string GetConnectionString()
		{
			return new MySqlConnector.MySqlConnectionStringBuilder(_connectionstring) { ConnectionTimeout = (uint)this.ConnectionTimeout }.ConnectionString;
		}

		public override IDbConnection GetConnection()
		{
			return new MySqlConnector.MySqlConnection(this.GetConnectionString());
		}

		protected override DbDataAdapter GetAdapter(IDbCommand cmd)
		{
			return new MySqlConnector.MySqlDataAdapter(cmd as MySqlConnector.MySqlCommand);
		}

		protected override bool UseNamedParameters => true;
	}
}
