using System;
using System.Linq;
using System.Xml;
using System.ComponentModel.Composition;
using System.Xml.XPath;
using DrasaLio.Plugins;
using DrasaLio.ConfigurationManager;
using DrasaLio.Localization;
using DrasaLio.Security;
using System.Collections.Generic;
using DrasaLio.DataDictionary;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;

namespace DrasaLio.ConnectionManagement
{
	public abstract class ConnectionFactory : IConnectionFactory
	{
        private string _connectionstring;
        protected const string _pathplaceholder = "{ProjectPath}";

        protected const string _commandtimeoutplaceholder = "CommandTimeout=";
        protected ISecurity _security;
        protected ILocalizer _localizer;
        protected IProjectSettings _project;
        protected IPluginRepository _plugins;

        protected IDataDictionary _datadictionary;

        /// <summary>
        /// The command timeout (in seconds) to use for connections created from this connection factory
        /// </summary>
        public int CommandTimeout { get; set; }

        public string Database { get; set; }

        /// <summary>
        /// Custom defined connection type
        /// </summary>
        public ConnectionSource Type { get; set; }

        public string ConnectionString
        {
            get
            {
                return _connectionstring;
            }
            set
            {
                _connectionstring = HandleCustomConnectionStringProperties(value);
			}
        }

        public string UserDefined {get; set;}

        public Dictionary<Database,string> DatabaseAliases {get;set;}

        public Database DataDictionaryDatabase { get; set; }

        public IDataSource Datasource { get; set; }

        protected ILogger _logger { get; set; }

        /// <summary>
        /// Base constructor for a connection factory
        /// </summary>
        /// <param name="project"></param>
        /// <param name="security"></param>
        /// <param name="localizer"></param>
        /// <param name="plugins"></param>
        public ConnectionFactory(IProjectSettings project, ISecurity security, ILocalizer localizer, ILogger logger, IPluginRepository plugins, IDataSource datasource, IDataDictionary datadictionary)
        {
            _project = project;
            _security = security;
            _localizer = localizer;
            _plugins = plugins;
            _datadictionary = datadictionary;
            this.Roles = new ObservableCollection<Role>();
            this.DatabaseAliases = new Dictionary<Database, string>();
            this.Datasource = datasource;
            this.CommandTimeout = 3600; //by default commands will timeout after 1 hour
            _logger = logger;
		}

		protected bool CanConnect()
		{
			return this.Roles.Count <= 0 || _security.IsCurrentUserInRole(this.Roles);
		}

		/// <summary>
		/// Refuses a connection to a user who is in none of the roles of this connection
		/// </summary>
		protected void CheckCanConnect()
		{
			if (!this.CanConnect())
			{
				throw new UnauthorizedAccessException("The current user is in none of the roles of this connection.");
			}
		}

		/// <summary>
		/// This method is the base method for handling custom connection string properties. This can be overridden by deriving connection factories, 
		/// however all the custom properties should still be applied in this base function
		///  This method allows us to include {ProjectPath} in the connection string - and replaces that string with the directory location of the project
		///  dynamically upon application of the connection string. This way, the project can be moved around and the relative path will still work.
		/// </summary>
		/// <param name="connectionstring">the connection string to handle</param>
		/// <returns>the connection string with the custom properties replaced</returns>
		protected virtual string HandleCustomConnectionStringProperties(string connectionstring)
		{
			string handledstring = connectionstring.Replace(ConnectionFactory._pathplaceholder, System.IO.Path.GetDirectoryName(this._project.ProjectFile));
			if (handledstring.Contains(_commandtimeoutplaceholder))
			{
				//we can try to set a command timeout
				try
				{
					this.CommandTimeout = int.Parse(connectionstring.Split(';').SingleOrDefault(x => x.ToUpper().StartsWith(ConnectionFactory._commandtimeoutplaceholder.ToUpper())).Replace(ConnectionFactory._commandtimeoutplaceholder, string.Empty));
					handledstring = handledstring.Replace(_commandtimeoutplaceholder + this.CommandTimeout.ToString() + ";", ""); //remove the placeholder for the command timeout
					handledstring = handledstring.Replace(";" + _commandtimeoutplaceholder + this.CommandTimeout.ToString(), ""); //just in case the command timeout was the last entry with a semicolon separator
				}
				catch (Exception)
				{
					//we failed to set the command timeout; not the end of the world since we'll just allow the connection factory to continue with the default timeout
				}
			}
			return handledstring;
		}


		public ObservableCollection<Role> Roles { get; internal set; }

		/// <summary>
		/// Serializes the non-plugin aspects of a connection factory
		/// </summary>
		/// <param name="parent"></param>
		public virtual void Serialize(System.Xml.XmlElement parent)
		{
			XmlDocument xd = parent.OwnerDocument;
			XmlElement xe = xd.CreateElement("Type");
			xe.InnerText = this.Type.ToString();
			parent.AppendChild(xe);

			xe = xd.CreateElement("Database");
			xe.InnerText = this.Database;
			parent.AppendChild(xe);

			xe = xd.CreateElement("UserDefined");
			xe.InnerText = this.UserDefined;
			parent.AppendChild(xe);

			if (this.DatabaseAliases.Count > 0)
			{
				XmlElement xeAliases;
				xeAliases = xd.CreateElement("Aliases");
				parent.AppendChild(xeAliases);
				foreach (KeyValuePair<Database, string> alias in this.DatabaseAliases)
				{
					XmlElement xeAlias;
					xeAlias = xd.CreateElement("Alias");
					xeAliases.AppendChild(xeAlias);
					XmlElement xeDBID;
					XmlElement xeAliasName;
					xeDBID = xd.CreateElement("DatabaseID");
					xeDBID.InnerText = alias.Key.ID.ToString();
					xeAlias.AppendChild(xeDBID);
					xeAliasName = xd.CreateElement("AliasName");
					xeAliasName.InnerText = alias.Value;
					xeAlias.AppendChild(xeAliasName);
				}
			}
		}

		public virtual void Deserialize(XmlNode node)
		{
			if (node.SelectSingleNode("Aliases") != null)
			{
				this.DatabaseAliases.Clear();
				foreach (XmlNode aliasnode in node.SelectNodes("Aliases/Alias"))
				{
					Guid dbid = Guid.Parse(aliasnode.SelectSingleNode("DatabaseID").InnerText);
					Database db = ((IStoredCollection<Database>)_datadictionary.Databases)[dbid];
					string alias = aliasnode.SelectSingleNode("AliasName").InnerText;
					this.DatabaseAliases.Add(db, alias);
				}
			}
		}

		public abstract IConnection CreateConnection();

	}
}
