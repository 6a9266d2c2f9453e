using System;
using System.Xml;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.Library;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;

namespace DrasaLio.ConnectionManagement
{
	/// <summary>
	/// Creates connections to SQL Server (System.Data.SqlClient)
	/// </summary>
	public class SQSqlClientConnectionFactory : ConnectionStringFactory
	{
		public SQSqlClientConnectionFactory(IProjectSettings project, ISecurity security, ILocalizer localizer, ILogger logger, IPluginRepository plugins, IDataSource datasource, IDataDictionary datadictionary)
			: base(project, security, localizer, logger, plugins, datasource, datadictionary)
		{
			this.Type = ConnectionSource.SqlServer;
		}

		public override IConnection CreateConnection()
		{
			this.CheckCanConnect();
			var connection = new SQSqlClientConnection(this.ConnectionString, _localizer, _logger, _project, _plugins, _security, this.Datasource, this.CommandTimeout, this.DatabaseAliases);
			return connection;
		}
	}
}
