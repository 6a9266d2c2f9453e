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
	/// Creates connections to OLE DB providers (Windows only)
	/// </summary>
	[System.Runtime.Versioning.SupportedOSPlatform("windows")]
	public class SQOleDbConnectionFactory : ConnectionStringFactory, IOleDbConnectionFactory
	{
		public SQOleDbConnectionFactory(IProjectSettings project, ISecurity security, ILocalizer localizer, ILogger logger, IPluginRepository plugins, IDataSource datasource, IDataDictionary datadictionary)
			: base(project, security, localizer, logger, plugins, datasource, datadictionary)
		{
			this.Type = ConnectionSource.OleDb;
		}

		/// <summary>
		/// The connection timeout (in seconds) of the connections this factory creates
		/// </summary>
		public int ConnectionTimeout { get; set; } = 15;

		public override IConnection CreateConnection()
		{
			this.CheckCanConnect();
			var connection = new SQOleDbConnection(this.ConnectionString, _localizer, _logger, _project, _plugins, _security, this.Datasource, this.CommandTimeout, this.DatabaseAliases);
			connection.ConnectionTimeout = this.ConnectionTimeout;
			return connection;
		}
	}
}
