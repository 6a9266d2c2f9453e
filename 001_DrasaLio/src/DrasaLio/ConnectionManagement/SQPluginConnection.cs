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
	/// A connection through a data provider plug-in: the connection string starts with "Plugin=name;", the rest is given to the
	/// connection that the ICustomDataProviderPlugin of that name exports (an IDbConnection)
	/// </summary>
	public class SQPluginConnection : ProviderConnection
	{
		internal SQPluginConnection(string connectionstring, ILocalizer localizer, ILogger logger, IProjectSettings project, IPluginRepository plugins, ISecurity security, IDataSource datasource, int commandtimeout, Dictionary<Database, string> aliases)
			: base(new SQLOutputHelper() { DatabaseAliases = aliases }, connectionstring, localizer, logger, project, plugins, security, datasource, commandtimeout)
		{
		}

		const string _pluginkey = "Plugin=";

		public override IDbConnection GetConnection()
		{
			string name = _connectionstring.Split(';').First(x => x.Trim().StartsWith(_pluginkey, StringComparison.OrdinalIgnoreCase)).Trim().Substring(_pluginkey.Length);
			var plugin = _plugins.CustomDataProvider.FactoryInstances.SingleOrDefault(x => x.Metadata.Name == name);
			if (plugin == null)
			{
				throw new MissingMethodException(_localizer == null ? "A plugin necessary for this operation was not found." : _localizer.LanguageResources["PLUGIN_NOT_FOUND_ERROR"]);
			}
			IDbConnection conn = plugin.CreateExport().Value as IDbConnection;
			if (conn == null)
			{
				throw new InvalidOperationException(string.Format("The data provider plugin {0} does not provide a database connection.", name));
			}
			conn.ConnectionString = string.Join(";", _connectionstring.Split(';').Where(x => !x.Trim().StartsWith(_pluginkey, StringComparison.OrdinalIgnoreCase)));
			return conn;
		}

		protected override bool UseNamedParameters => false;
	}
}
