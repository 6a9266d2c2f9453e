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
	/// A connection to SQL Server (System.Data.SqlClient)
	/// </summary>
	public class SQSqlClientConnection : ProviderConnection
	{
		internal SQSqlClientConnection(string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security, IDataSource datasource, int commandtimeout, Dictionary<Database, string> aliases)
			: base(new SQLOutputHelper() { DatabaseAliases = aliases }, connectionstring, localizer, logger, project, plugins, security, datasource, commandtimeout)
		{
		}

		/// <summary>
		/// The connection string with the connection timeout of this connection applied
		/// </summary>
		private string GetConnectionString()
		{
			return new System.Data.SqlClient.SqlConnectionStringBuilder(_connectionstring) { ConnectTimeout = this.ConnectionTimeout }.ConnectionString;
		}

		public override IDbConnection GetConnection()
		{
			return new System.Data.SqlClient.SqlConnection(this.GetConnectionString());
		}

		protected override DbDataAdapter GetAdapter(IDbCommand cmd)
		{
			return new System.Data.SqlClient.SqlDataAdapter(cmd as System.Data.SqlClient.SqlCommand);
		}

		protected override bool UseNamedParameters => true;
	}
}
