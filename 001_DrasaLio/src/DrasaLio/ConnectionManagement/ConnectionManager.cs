using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DrasaLio.Security;
using DrasaLio.Storage;
using DrasaLio.DataDictionary;

namespace DrasaLio.ConnectionManagement 
{
	#region IConnectionManager

	public interface IConnectionManager
	{
		IDataSourceCollection	DataSources{get;}

		#region Methods
		bool GetDataSources();
		void ReloadDataSources();
		bool NeedSetup {get;}
		void SaveCollection();
		string GetCurrentDatasourceForUser(string username, string preferredDatasource);
		#endregion
	}
	#endregion

	#region IDataSourceCollection

	public interface IDataSourceCollection : IList<IDataSource>
	{
		IDataSource this[string name] { get; }
		IDataSource New(string name);
		IDataSource CurrentDatasource { get; }
		void LoadCollection();
		void SaveDataSource(IDataSource ds);
		void DeleteDataSource(IDataSource ds);
	}

	#endregion

	#region IDataSource

	public interface IDataSource
	{
		[Description("The name of the data source. Must be unique.")]
		string Name {get;set;}
		[Description("The descriptive name for the data source (the name the user sees).")]
		string Description	{get;set;}			
		[Description("The message of any errors that occur during connection.")]
		string Error {get;}
		[Description("The roles that can access this DataSource.")]
		ObservableCollection<Role>	Roles { get; }

		#region Methods
		IConnectionFactory	this[Database index] { get; set; }
		IConnectionFactory	this[string databasename] { get; set; }
		[Description("Returns an object given a database name. Intended for use from COM.")]
		object	GetConnection(string databasename);
		[Description("Adds a new connection factory object of the passed in type for the passed in database.")]
		IConnectionFactory		AddConnection(string databasename, ConnectionSource type);
		[Description("Removes the connection for the database.")]
		void					RemoveConnection(Database index);
		[Description("Removes the connection for the database.")]
		void					RemoveConnection(string databaseName);
		[Description("Test all connections.")]
		bool					TestConnections();
		[Description("Test the specified connection to ensure the database has the specified table.")]
		bool					TestTableForConnection(IConnection connection, Database database, Table table);

		void				SerializeConnections(XmlElement parent);
		void				DeserializeConnections(XmlNode node);
		List<string>        SerializeRoles();
		void DeserializeRoles(List<string> roles);
		#endregion
	}
	#endregion

	#region ConnectionManager

	/// <summary>
	/// Holds the data sources of the project (stored in the app database) and picks the current one of a user
	/// </summary>
	public class ConnectionManager : IConnectionManager
	{
		private readonly DrasaLio.ConfigurationManager.IProjectSettings _project;
		private readonly DrasaLio.ConfigurationManager.IApplicationSettings _appsettings;
		private readonly IDataDictionary _datadictionary;
		private readonly ISecurity _security;
		private readonly DrasaLio.Localization.ILocalizer _localizer;
		private readonly Microsoft.Extensions.Logging.ILogger<ConnectionManager> _logger;
		private readonly DrasaLio.Plugins.IPluginRepository _plugins;
		private readonly DrasaLio.ConfigurationManager.IUserContextSettings _usercontext;
		private readonly Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioAppContext> _dbContextFactory;
		private DataSourceCollection _datasources;

		public ConnectionManager(DrasaLio.ConfigurationManager.IProjectSettings project, DrasaLio.ConfigurationManager.IApplicationSettings appsettings, IDataDictionary datadictionary, ISecurity security,
			DrasaLio.Localization.ILocalizer localizer, Microsoft.Extensions.Logging.ILogger<ConnectionManager> logger, DrasaLio.Plugins.IPluginRepository plugins,
			DrasaLio.ConfigurationManager.IUserContextSettings usercontext, Microsoft.EntityFrameworkCore.IDbContextFactory<DrasaLioAppContext> dbContextFactory)
		{
			_project = project;
			_appsettings = appsettings;
			_datadictionary = datadictionary;
			_security = security;
			_localizer = localizer;
			_logger = logger;
			_plugins = plugins;
			_usercontext = usercontext;
			_dbContextFactory = dbContextFactory;
		}

		public IDataSourceCollection DataSources
		{
			get
			{
				if (_datasources == null)
				{
					ReloadDataSources();
				}
				return _datasources;
			}
		}

		/// <summary>
		/// True when a data source lacks a connection that its user must give
		/// </summary>
		public bool NeedSetup
		{
			get
			{
				return this.DataSources.OfType<DataSource>().Any(x => !x.CompleteConnectionInformation);
			}
		}

		/// <summary>
		/// Lets the data engine plug-ins fill the data sources; true when one of them did
		/// </summary>
		public bool GetDataSources()
		{
			bool result = false;
			if (_plugins != null)
			{
				foreach (var plugin in _plugins.DataEngine.Instances)
				{
					_logger.Info("Calling GetDataSources method of plugin " + plugin.Metadata.Name);
					result = plugin.Value.GetDataSources(_datasources) || result;
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the data sources again: from the plug-ins, else from the app database; a project whose databases all use their
		/// default connection gets one data source of them
		/// </summary>
		public void ReloadDataSources()
		{
			_datasources = new DataSourceCollection(_project, _appsettings, _datadictionary, _security, _localizer, _logger, _plugins, _usercontext?.CurrentDatasource, _dbContextFactory);
			if (!GetDataSources())
			{
				_datasources.LoadCollection();
			}
			if (_datasources.Count == 0 && !_datadictionary.Databases.Any(x => x.ConnectionType == ConnectionTypes.UserCanManage || x.ConnectionType == ConnectionTypes.UserCanManageConnectionString))
			{
				_datasources.New(_defaultdatasource);
			}
			_logger.Info(string.Format("{0} data sources loaded", _datasources.Count));
		}

		const string _defaultdatasource = "Default";

		public void SaveCollection()
		{
			foreach (IDataSource ds in this.DataSources.ToList())
			{
				this.DataSources.SaveDataSource(ds);
			}
		}

		/// <summary>
		/// The data source a user works with: the one a plug-in names, else the preferred one if the user may use it, else the user's
		/// default data source, else the first one the user may use
		/// </summary>
		public string GetCurrentDatasourceForUser(string username, string preferredDatasource)
		{
			if (_plugins != null)
			{
				foreach (var plugin in _plugins.DataEngine.Instances)
				{
					string name = plugin.Value.GetCurrentDataSource(this.DataSources);
					if (!string.IsNullOrEmpty(name))
					{
						return name;
					}
				}
			}
			User user = _security.Users[username];
			Func<IDataSource, bool> allowed = ds => ds.Roles.Count == 0 || (user != null && ds.Roles.Any(r => user.IsInRole(r)));
			IDataSource datasource = this.DataSources[preferredDatasource ?? string.Empty];
			if (datasource == null || !allowed(datasource))
			{
				datasource = this.DataSources.FirstOrDefault(allowed);
			}
			return datasource == null ? string.Empty : datasource.Name;
		}
	}

	#endregion
}
