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
	/// A connection to OLE DB (System.Data.OleDb, Windows only)
	/// </summary>
	[System.Runtime.Versioning.SupportedOSPlatform("windows")]
	public class SQOleDbConnection : ProviderConnection
	{
		internal SQOleDbConnection(string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security, IDataSource datasource, int commandtimeout, Dictionary<Database, string> aliases)
			: base(new SQLOutputHelper() { DatabaseAliases = aliases }, connectionstring, localizer, logger, project, plugins, security, datasource, commandtimeout)
		{
		}

		/// <summary>
		/// The connection string with the connection timeout of this connection applied
		/// </summary>
		private string GetConnectionString()
		{
			var builder = new System.Data.OleDb.OleDbConnectionStringBuilder(_connectionstring);
			builder["Connect Timeout"] = this.ConnectionTimeout;
			return builder.ConnectionString;
		}

		public override IDbConnection GetConnection()
		{
			return new System.Data.OleDb.OleDbConnection(this.GetConnectionString());
		}

		protected override DbDataAdapter GetAdapter(IDbCommand cmd)
		{
			return new System.Data.OleDb.OleDbDataAdapter(cmd as System.Data.OleDb.OleDbCommand);
		}

		protected override bool UseNamedParameters => false;
	}
}
