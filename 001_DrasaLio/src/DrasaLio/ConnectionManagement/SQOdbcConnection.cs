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
	/// A connection to ODBC (System.Data.Odbc)
	/// </summary>
	public class SQOdbcConnection : ProviderConnection
	{
		internal SQOdbcConnection(string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security, IDataSource datasource, int commandtimeout, Dictionary<Database, string> aliases)
			: base(new SQLOutputHelper() { DatabaseAliases = aliases }, connectionstring, localizer, logger, project, plugins, security, datasource, commandtimeout)
		{
		}

		public override IDbConnection GetConnection()
		{
			return new System.Data.Odbc.OdbcConnection(_connectionstring) { ConnectionTimeout = this.ConnectionTimeout };
		}

		protected override DbDataAdapter GetAdapter(IDbCommand cmd)
		{
			return new System.Data.Odbc.OdbcDataAdapter(cmd as System.Data.Odbc.OdbcCommand);
		}

		protected override bool UseNamedParameters => false;
	}
}
