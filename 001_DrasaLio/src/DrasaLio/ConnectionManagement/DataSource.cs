/*
 * Holds, for each data dictionary database, the connection factory that a report datasource uses,
 * and decides which factory type a database gets. The constructor or SetReferences wires in the
 * project, dictionary, security, localizer, logger and plugin services and rebuilds the
 * Connections map from the dictionary's databases, so one of them must run before any other member
 * is used. Databases set to share a connection have no entry of their own, and both indexers
 * redirect them to the entry of the database they share with. Roles gate access through
 * CanConnect, TestConnections walks the active databases in order, TestTableForConnection runs a
 * zero-row query against one table, and the Serialize and Deserialize pairs store user-managed
 * connections and role IDs in XML and string lists.
 */
using DrasaLio.DataDictionary;
using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using DrasaLio.Localization;

using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Data;
using System.Xml;
using System.Collections.Generic;
using DrasaLio.Plugins;
using DrasaLio.SQLServices;
using DrasaLio.ReportEngine;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data.OleDb;

namespace DrasaLio.ConnectionManagement
{
    /// <summary>
    ///  A Datasource is a collection of _connections to one or more databases that make 
    ///  up a journey in a report. Each database will have a connection used to return
    ///  the _dataset for the SQLStatment / Database combination.
    /// </summary>


    [ClassInterface(ClassInterfaceType.None)]
    public class DataSource : IDataSource
    {
        /// <summary>
        ///     Error to return if connection failed due to role settings
        /// </summary>
        const string _cannotaccessdatabase = "ERR_CANNOT_ACCESS_DATABASE";

        /// <summary>
        ///     Error to return if connection failed due to no tables existing
        /// </summary>
        const string _notablesavailable = "NO_TABLES_AVAILABLE";
        /// <summary>
        /// Source of the Databases and Tables this datasource maps; it stays null after the
        /// parameterless constructor until SetReferences runs.
        /// </summary>
        private IDataDictionary _datadictionary = null;
        private ISecurity _security = null;
        private ILocalizer _localizer = null;
        private IProjectSettings _project = null;
        private IPluginRepository _plugins = null;
        private string _description = null;
        /// <summary>
        /// Holds either a language resource key, such as the two constants above, or a raw message
        /// copied from a connection; the Error getter decides how it is returned.
        /// </summary>
        private string _error = null;
        /// <summary>
        /// Stays null until the Roles getter first runs, which is what lets that getter fill it
        /// lazily with every role from the security service.
        /// </summary>
        private ObservableCollection<Role> _roles = null;
        private ILogger _logger;
        /// <summary>
        ///     Gets the connections associated with a DatasourceElement
        /// </summary>
        private Dictionary<Guid, IConnectionFactory> Connections { get; set; }
        /// <summary>
        /// Reading falls back to Name whenever the stored description is null, empty or whitespace,
        /// so a description of only spaces is kept but reads back as Name.
        /// </summary>
        public string Description
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_description))
                {
                    return Name;
                }
                else
                {
                    return _description;
                }
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        ///     Gets the Error refrence to language lookup item
        /// </summary>
        public string Error
        {
            get
            {
                // A non-empty value is looked up in the localizer's language resources only when a
                // localizer exists; without one, or for a null or empty value, the stored value is
                // returned unchanged.
                if (_localizer != null && !String.IsNullOrEmpty(_error))
                {
                    return _localizer.LanguageResources[_error];
                }
                else
                {
                    return _error;
                }
            }
            set
            {
                _error = value;
            }
        }
        /// <summary>
        ///     Name of the Datasource
        /// </summary>
        public string Name { get; set; }
         /// <summary>
        ///     Indicates Datasource information is complete so we can connect
        /// </summary>
        /// <remarks>
        ///     A datasource that uses a plugin with user managed connection string may still be incomplete
        ///     because the plugin is specifying it should be managed by the user but the user hasn't completed
        ///     the plugin specification. We can't connect in this scenario.
        ///     
        ///     This is a plugin implementation detail I am not exposing yet.
        /// </remarks>
        public bool CompleteConnectionInformation
        {
            get
            {
                // Only active databases that own their connection are checked, and sharing
                // databases are skipped because they reuse another entry. The lookup indexes the
                // dictionary directly, so each such database must already have a key, which
                // AddDatabasesToDataSource adds for the UserCanManage, Scripted,
                // UserCanManageConnectionString and UseDefaultConnection types; a key holding null
                // makes the result false.
                foreach (Database db in _datadictionary.Databases.Where(x => x.ConnectionType != ConnectionTypes.ShareConnection && x.Active))
                {
                    if (Connections[db.ID] == null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        ///     Returns a list of DrasaLio.Security.Role that were assigned to this Datasource
        /// </summary>
        public ObservableCollection<Role> Roles
        {
            get
            {
                // The first read copies every role from the security service, so a datasource
                // whose roles were never set or deserialized is open to all of them, and later
                // reads return that same collection.
                if (_roles == null)
                {
                    _roles = new ObservableCollection<Role>();
                    foreach (Role role in _security.Roles)
                    {
                        _roles.Add(role);
                    }
                }
                return _roles;
            }
            internal set
            {
                _roles = value;
                // Only factories of the concrete ConnectionFactory type take the new roles; other
                // IConnectionFactory implementations and null entries are skipped by the type
                // test.
                foreach (IConnectionFactory connection in Connections.Values)
                {
                    if (connection is ConnectionFactory)
                    {
                        (connection as ConnectionFactory).Roles = value;
                    }
                }
            }
        }
        /// <summary>
        ///     Index connection to property for the given database
        /// </summary>
        public IConnectionFactory this[Database index]
        {
            get
            {
                IConnectionFactory value = null;
                // A sharing database has no entry of its own, so the lookup uses the ID of the
                // database it shares with; TryGetValue leaves value null when no entry exists.
                if (index.ConnectionType == ConnectionTypes.ShareConnection)
                {
                    Connections.TryGetValue(index.DatabaseSharingConnection.ID, out value);
                    return value;
                }
                else
                {
                    Connections.TryGetValue(index.ID, out value);
                    return value;
                }
            }
            set
            {
                // Writes are ignored for sharing databases and for databases not in the data
                // dictionary. Replacing an existing key also stamps the factory with this
                // Database, while a brand-new key is added without that stamp; assigning null
                // keeps the key with a null value, which is how RemoveConnection clears a slot.
                if (index.ConnectionType != ConnectionTypes.ShareConnection)
                {
                    if (_datadictionary.Databases.Contains(index))
                    {
                        if (Connections.ContainsKey(index.ID))
                        {
                            Connections[index.ID] = value;
                            if (value != null)
                            {
                                Connections[index.ID].DataDictionaryDatabase = index;
                            }
                        }
                        else
                        {
                            Connections.Add(index.ID, value);
                        }
                    }
                }
            }
        }
        /// <summary>
        ///     Index connections by databasename as defined in the DataDictionary
        /// </summary>
        public IConnectionFactory this[string databasename]
        {
            get
            {
                IConnectionFactory value = null;
                // SingleOrDefault returns null when no database has this name and throws
                // InvalidOperationException if two share it, so database names are expected to be
                // unique; a found sharing database is then redirected as in the Database indexer.
                var database = _datadictionary.Databases.Where(x => x.Name == databasename).SingleOrDefault();
                if (database == null) return null;
                if (database.ConnectionType == ConnectionTypes.ShareConnection)
                {
                    Connections.TryGetValue(database.DatabaseSharingConnection.ID, out value);
                    return value;
                }
                else
                {
                    Connections.TryGetValue(database.ID, out value);
                    return value;
                }
            }
            set
            {
                // Follows the same rules as the Database indexer's setter, except that an unknown
                // name is skipped where that setter skips a database absent from the dictionary.
                Database database = _datadictionary.Databases.Where(x => x.Name == databasename).SingleOrDefault();

                if (database != null && database.ConnectionType != ConnectionTypes.ShareConnection)
                {
                    if (Connections.ContainsKey(database.ID))
                    {
                        Connections[database.ID] = value;
                        if (value != null)
                        {
                            Connections[database.ID].DataDictionaryDatabase = database;
                        }

                    }
                    else
                    {
                        Connections.Add(database.ID, value);
                    }
                }
            }
        }
        /// <summary>
        ///     Remove connection from datasource
        /// </summary>
        /// <param name="index"></param>
        public void RemoveConnection(Database index)
        {
            // Goes through the indexer, so the key stays in Connections with a null value and a
            // sharing database is left untouched.
            this[index] = null;
        }
        /// <summary>
        ///     Remove connection from datasource
        /// </summary>
        /// <param name="databaseName"></param>
        public void RemoveConnection(string databaseName)
        {
            // An unknown name does nothing, while a duplicated name throws from SingleOrDefault.
            Database index = _datadictionary.Databases.Where(x => x.Name == databaseName).SingleOrDefault();
            if (index != null)
            {
                RemoveConnection(index);
            }
        }

        /// <summary>
        ///     Returns the actual connection object - Generally System.Data.IDbConnection
        /// </summary>
        /// <param name="databasename"></param>
        /// <returns></returns>
        public object GetConnection(string databasename)
        {
            // Uses the data dictionary's own name indexer, then returns the factory the Database
            // indexer resolves, shared entry included, typed as object rather than as an opened
            // IDbConnection.
            Database database = _datadictionary.Databases[databasename];
            return this[database];
        }
        // Add a connection
        public IConnectionFactory AddConnection(string databasename, ConnectionSource type)
        {
            Database database = _datadictionary.Databases[databasename];

            // Each case builds a factory of the requested source, stores it through the Database
            // indexer and returns what that indexer reads back. For a sharing database the store
            // is ignored, so the result is the factory of the database it shares with; for example
            // AddConnection("Sales", ConnectionSource.MySql) on a database that shares with "Main"
            // leaves Main's factory in place and returns it.
            switch (type)
            {
                case ConnectionSource.Plugin:
                    this[database] = new SQPluginConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { Type = ConnectionSource.Plugin, DataDictionaryDatabase = database };
                    return this[database];
                case ConnectionSource.SQLite:
                    this[database] = new SQSQLiteConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { Type = ConnectionSource.SQLite, DataDictionaryDatabase = database };
                    return this[database];
                case ConnectionSource.ODBC:
                    this[database] = new SQOdbcConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { Type = ConnectionSource.ODBC, DataDictionaryDatabase = database };
                    return this[database];
                case ConnectionSource.OleDb:
                    // OleDb factories are built only on Windows; elsewhere this throws
                    // PlatformNotSupportedException and nothing is stored.
                    if(OperatingSystem.IsWindows())
                    { 
                      this[database] = new SQOleDbConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { Type = ConnectionSource.OleDb, DataDictionaryDatabase = database };
                      return this[database];
                    }
                    else
                    {
                        throw new PlatformNotSupportedException("Ole DB is only available in windows environments.");
                    }
                case ConnectionSource.SqlServer:
                    this[database] = new SQSqlClientConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { Type = ConnectionSource.SqlServer, DataDictionaryDatabase = database };
                    return this[database];
                case ConnectionSource.MySql:
                    this[database] = new SQMySqlConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { Type = ConnectionSource.MySql, DataDictionaryDatabase = database };
                    return this[database];
                // Any other source value stores nothing and falls through to return null.
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        ///     Constructors
        /// </summary>
        public DataSource()
        {
        }
        /// <summary>
        /// Stores the services and builds Connections straight away. An instance made with the
        /// parameterless constructor has null services and no Connections map, so SetReferences
        /// must be called on it before any indexer, test or deserialize call.
        /// </summary>
        public DataSource(IProjectSettings project, IDataDictionary datadictionary, ISecurity security, ILocalizer localizer, ILogger logger, IPluginRepository plugins)
        {
            _project = project;
            _datadictionary = datadictionary;
            _security = security;
            _localizer = localizer;
            _logger = logger;
            _plugins = plugins;
            AddDatabasesToDataSource();
        }

        /// <summary>
        ///     Updates References for Deserialized Datasources
        /// </summary>
        public void SetReferences(IProjectSettings project, IDataDictionary datadictionary, ISecurity security, ILocalizer localizer, ILogger logger, IPluginRepository plugins)
        {
            _project = project;
            _datadictionary = datadictionary;
            _security = security;
            _localizer = localizer;
            _logger = logger;
            _plugins = plugins;
            // Rebuilding starts from an empty map, so connections added or deserialized before
            // this call are discarded, and DeserializeConnections therefore has to run after it.
            AddDatabasesToDataSource();
        }
        /// <summary>
        ///     Walks the Databases in the DataDictionary and adds Connections for missing Databases
        /// </summary>
        private void AddDatabasesToDataSource()
        {
            // A new map is created on every call rather than merged, and Add throws
            // ArgumentException if two databases carry the same ID.
            Connections = new Dictionary<Guid, IConnectionFactory>();

            foreach (Database database in _datadictionary.Databases)
            {
                // ShareConnection databases and any type not listed get no key at all, which is
                // why the indexers resolve sharing databases through DatabaseSharingConnection.
                // Null placeholders are left for connections supplied later through the indexers
                // or DeserializeConnections.
                switch (database.ConnectionType)
                {
                    case ConnectionTypes.UserCanManage:
                    case ConnectionTypes.Scripted:
                        // Add it with empty value  for connection manager to set via datasource
                        Connections.Add(database.ID, null);
                        break;
                    case ConnectionTypes.UserCanManageConnectionString:
                        // Add it with empty value  for connection manager to set via datasource
                        Connections.Add(database.ID, null);
                        break;
                    // Only this type builds a factory right away, from the connection string
                    // stored on the Database.
                    case ConnectionTypes.UseDefaultConnection:
                        // handle by URL deserialize or default connection dictionary
                        Connections.Add(database.ID, CreateDefaultConnection(database));
                        break;
                }
            }
        }
        /// <summary>
        ///     Creates a default connection for the Datasource
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        private IConnectionFactory CreateDefaultConnection(Database database)
        {
            return CreateConnectionFromString(database.ConnectionString, database);
        }
        /// <summary>
        /// Picks the factory type from markers in the upper-cased connection string, testing them
        /// in order so that the first match wins; connectionstring must not be null because ToUpper
        /// is called on it. For example "Provider=System.Data.SqlClient;Data Source=srv;" matches
        /// the SqlClient test before the generic PROVIDER= and DATA SOURCE= tests, and its provider
        /// part is stripped, leaving "Data Source=srv;".
        /// </summary>
        public IConnectionFactory CreateConnectionFromString(string connectionstring, Database database)
        {
            // This connection not supported we are switching to system.data.sqlclient brained sql connections
            if (connectionstring.ToUpper().Contains("SYSTEM.DATA.SQLSERVERCE"))
            {
                // SQL Server CE strings are rejected before any other marker is checked.
                throw new NotSupportedException("SQL Server CE is not supported.");
            }
            else if (connectionstring.ToUpper().Contains("PLUGIN="))
            {
                // Plugin strings are passed through whole, provider markers included, and no Type
                // is set here, unlike in AddConnection.
                return new SQPluginConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { DataDictionaryDatabase = database, ConnectionString = connectionstring };
            }
            else if (connectionstring.ToUpper().Contains("SYSTEM.DATA.SQLCLIENT"))
            {
                var returnObject = new SQSqlClientConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                // for some reason it wants to fail on this.{ check that it is not the provider } 
                string connString = connectionstring.Replace("PROVIDER=SYSTEM.DATA.SQLCLIENT;", "", StringComparison.InvariantCultureIgnoreCase);
                // The Replace above removes only the exact text PROVIDER=SYSTEM.DATA.SQLCLIENT; in
                // any letter case, so a spelling with spaces around the equals sign or without the
                // trailing semicolon stays in the string.
                returnObject.ConnectionString = connString;
                returnObject.DataDictionaryDatabase = database;
                return returnObject;
            }
            else if (connectionstring.ToUpper().Contains("MYSQL.DATA.MYSQLCLIENT;"))
            {
                // This branch needs MYSQL.DATA.MYSQLCLIENT followed by a semicolon; without the
                // semicolon the string falls through to the later PROVIDER= test and becomes OLE
                // DB.
                var returnObject = new SQMySqlConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                // for some reason it wants to fail on this.{ check that it is not the provider } 
                string connString = connectionstring.Replace("PROVIDER=MYSQL.DATA.MYSQLCLIENT;", "", StringComparison.InvariantCultureIgnoreCase);
                returnObject.ConnectionString = connString;
                returnObject.DataDictionaryDatabase = database;
                return returnObject;
            }
            else if (connectionstring.ToUpper().Contains("SYSTEM.DATA.SQLITE"))
            {
                // The SQLite test matches SYSTEM.DATA.SQLITE anywhere in the string, and only the
                // exact PROVIDER=SYSTEM.DATA.SQLITE; text is removed before the string is stored.
                var returnObject = new SQSQLiteConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                // for some reason it wants to fail on this.
                string connString = connectionstring.Replace("PROVIDER=SYSTEM.DATA.SQLITE;", "", StringComparison.InvariantCultureIgnoreCase);
                returnObject.ConnectionString = connString;
                returnObject.DataDictionaryDatabase = database;
                return returnObject;
            }
            else if (connectionstring.ToUpper().Contains("DRIVER=") || connectionstring.ToUpper().Contains("DSN="))
            {
                // DRIVER= or DSN= is tested before the generic PROVIDER= test, so an ODBC string
                // goes to ODBC even if it names a provider; only the exact
                // PROVIDER=SYSTEM.DATA.ODBC; text is removed.
                string connString = connectionstring.Replace("PROVIDER=SYSTEM.DATA.ODBC;", "", StringComparison.InvariantCultureIgnoreCase);
                return new SQOdbcConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { ConnectionString = connString, DataDictionaryDatabase = database };
            }
            else if (connectionstring.ToUpper().Contains("PROVIDER="))
            {
                // Any other string that names a provider is treated as OLE DB and kept unchanged,
                // on Windows only.
                if(OperatingSystem.IsWindows())
                { 
                   return new SQOleDbConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { DataDictionaryDatabase = database, ConnectionString = connectionstring };
                }
                else 
                {
                    throw new PlatformNotSupportedException("Ole DB is only available in windows environments.");  
                }
            }
            else if (connectionstring.ToUpper().Contains("DATA SOURCE="))
            {
                // A string with DATA SOURCE= and no earlier marker is taken as SQL Server; a
                // string matching no marker gives null, which AddDatabasesToDataSource stores as
                // an empty slot.
                return new SQSqlClientConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary) { DataDictionaryDatabase = database, ConnectionString = connectionstring };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        ///     Checks if User has _roles assigned to this _datasource
        /// </summary>
        /// <returns></returns>
        public bool CanConnect()
        {
            // An empty role list lets everyone connect; otherwise the answer is whatever the
            // security service's IsCurrentUserInRole gives for this list. Reading Roles here fills
            // it with every security role if it was never set.
            if (Roles.Count > 0)
            {
                if (!_security.IsCurrentUserInRole(Roles))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        ///     Returns true if _datasource can successfully connect to all Active & Scripted databases 
        /// </summary>
        /// <returns>bool</returns>
        public bool TestConnections()
        {
            _logger.Info("Starting connection test for datasource: " + Name);
            // Checks run in order: role access, then the primary database, then each active
            // connection; the first failure returns false and later databases are not tested.
            if (!CanConnect())
            {
                _logger.Error("Current user doesn't have access to this datasource");
                Error = _cannotaccessdatabase;
                return false;
            }

            // The primary database is the one with the lowest Order, and First throws if the
            // dictionary has no databases. This failure is logged but leaves Error unchanged.
            if (!_datadictionary.Databases.OrderBy(x => x.Order).First().Active)
            {
                // Rule: needs to be active to execute logic commands against it.
                _logger.Error("Primary database in this datasource is not active");
                return false;
            }

            // Active databases are tried in Order; for a sharing database the indexer returns the
            // factory of the database it shares with, so that connection is tested again on its
            // behalf.
            foreach (Database db in _datadictionary.Databases.Where(x => x.Active).OrderBy(x => x.Order))
            {
                if (this[db] == null)
                {
                    _logger.Error("Indexer failed for database in this datasource");
                    return false;
                }
                else
                {
                    // A fresh connection is made from the factory for each database, and its Error
                    // text is copied raw into Error, where the getter will try it as a resource
                    // key when a localizer is present.
                    IConnection connection = this[db].CreateConnection();
                    bool success = connection.TestConnection();

                    if (!success)
                    {
                        _logger.Error(connection.Error);
                        Error = connection.Error;
                        return success;
                    }
                }
            }
            _logger.Info("Connection test succeeded");
            return true;
        }
        /// <summary>
        ///     Executes stub SQL statement on each active, scripted database to determine connection
        /// </summary>
        /// <param name="connection">The connection to test.</param>
        /// <param name="database">Database to test (Can be null to use first active database with a table defined)</param>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool TestTableForConnection(IConnection connection, Database database, Table table)
        {
            // A table that is missing or belongs to another database is replaced by the first
            // non-virtual table of this database whose OriginalTable is null; a given table that
            // matches the database is used as it is.
            if (table == null || table.Database != database)
            {
                // If table is null or not for this database go select one that is not virtual
                table = _datadictionary.Tables.FirstOrDefault(x => x.Database == database && !x.Virtual && x.OriginalTable == null);
            }

            // May still be null.
            if (table == null)
            {
                // The no-tables message is looked up in the language resources before it is
                // stored.
                Error = _localizer.LanguageResources[_notablesavailable];
                return false;
            }

            DataTable ds = null;
            try
            {
                SQLStatement _sqlstatement = new SQLStatement(_datadictionary);
                QueryExpression _queryexpression = new QueryExpression();
                SelectClause _selectclause = new SelectClause();
                _queryexpression.Select = _selectclause;

                // The query built here is SELECT * FROM table WHERE 0 = 1: the predicate is never
                // true, so no rows come back, but the statement still has to reach the database
                // and find the table.
                _queryexpression.Select.SelectList.Add(new ConstantExpression("*"));

                // from statement
                TableSource _tablesource = new TableSource() { TableExpression = table.ToDbObject() };
                FromClause _from = new FromClause();
                _queryexpression.From = _from;
                _queryexpression.From.TableSources.Add(_tablesource);

                ComparisonPredicate _compare = new ComparisonPredicate() { LHS = new ConstantExpression(0), RHS = new ConstantExpression(1), ComparisonOperator = ComparisonOperatorType.EQUAL };
                WhereClause _where = new WhereClause() { Predicate = _compare };
                _queryexpression.Where = _where;
                _sqlstatement.QueryExpressions.Add(_queryexpression);

                // The asynchronous call is waited on with Result and a token that is never
                // cancelled, so a failure inside it surfaces as an AggregateException caught
                // below. Error is set to the connection's error text even when the call succeeds.
                ds = connection.ExecuteSQLStatementAsync(_sqlstatement, table.Name, null, new CancellationToken()).Result;
                Error = connection.Error;
            }
            catch (Exception ex)
            {
                // The connection's own error text is preferred; the full exception text is used
                // only when the connection reports none.
                if (!String.IsNullOrEmpty(connection.Error))
                {
                    Error = connection.Error;
                }
                else
                {
                    Error = ex.ToString();
                }
            }
            // its valid if ds isn't null
            return ds != null;
        }
        /// <summary>
        ///     Serialize Datasource to XmlElement
        /// </summary>
        /// <param name="parent"></param>
        public void SerializeConnections(XmlElement parent)
        {
            // Writes one Connection element per user-managed database that has a factory, each
            // holding a DatabaseID child followed by whatever factory.Serialize appends.
            // DeserializeConnections reads the same Connections/Connection layout back from the
            // parent element, and DeserializeConnection expects a Type child in it.
            XmlDocument xmldoc = parent.OwnerDocument;
            XmlElement connections = xmldoc.CreateElement("Connections");
            parent.AppendChild(connections);



            // Only UserCanManage and UserCanManageConnectionString databases are written; all
            // others are skipped, and a null slot writes nothing.
            foreach (Database database in _datadictionary.Databases.Where(x => x.ConnectionType == ConnectionTypes.UserCanManage || x.ConnectionType == ConnectionTypes.UserCanManageConnectionString))
            {
                if (this[database] == null) continue;
                XmlElement connection = xmldoc.CreateElement("Connection");
                connections.AppendChild(connection);

                IConnectionFactory factory = this[database];

                XmlElement databaseId = xmldoc.CreateElement("DatabaseID");
                databaseId.InnerText = database.ID.ToString();
                connection.AppendChild(databaseId);

                factory.Serialize(connection);
            }


        }
        public void DeserializeConnections(XmlNode node)
        {

            // Reads the layout SerializeConnections writes under the same parent; Guid.Parse
            // throws on a malformed DatabaseID.
            foreach (XmlNode serializedConnection in node.SelectNodes("Connections/Connection"))
            {
                string id = serializedConnection.SelectSingleNode("DatabaseID").InnerText;

                Database database = _datadictionary.Databases[Guid.Parse(id)];
                ConnectionFactory factory = DeserializeConnection(serializedConnection);
                factory.DataDictionaryDatabase = database;
                // Only user-managed databases accept the factory, and the dictionary is written
                // directly, so the entry is added or replaced without the indexer's checks; a
                // factory read for any other database is built and then dropped.
                if (database != null)
                {
                    if (database.ConnectionType == ConnectionTypes.UserCanManage || database.ConnectionType == ConnectionTypes.UserCanManageConnectionString)
                    {
                        this.Connections[database.ID] = factory;
                    }

                }

            }
        }
        /// <summary>
        ///     Deserialize a connection
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private ConnectionFactory DeserializeConnection(XmlNode node)
        {
            // The Type text must match a ConnectionSource name or Enum.Parse throws; each case
            // builds a factory of that kind and lets it read its own settings from the same node.
            ConnectionSource sourceType = (ConnectionSource)Enum.Parse(typeof(ConnectionSource), node.SelectSingleNode("Type").InnerText);
            ConnectionFactory factory = null;

            switch (sourceType)
            {
                case ConnectionSource.ODBC:
                    SQOdbcConnectionFactory odbcFactory = new SQOdbcConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                    odbcFactory.Deserialize(node);
                    factory = odbcFactory;
                    break;
                case ConnectionSource.OleDb:
                    // As in AddConnection, OLE DB connections can be restored only on Windows;
                    // elsewhere the whole deserialization stops with
                    // PlatformNotSupportedException.
                    if(OperatingSystem.IsWindows())
                    { 
                       SQOleDbConnectionFactory oleDbFactory = new SQOleDbConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                       oleDbFactory.Deserialize(node);
                       factory = oleDbFactory;
                       break;
                    }
                    else
                    {
                        throw new PlatformNotSupportedException("Ole DB is only available in windows environments.");
                    }
                case ConnectionSource.SqlServer:
                    SQSqlClientConnectionFactory linqToSQLFactory = new SQSqlClientConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                    linqToSQLFactory.Deserialize(node);

                    factory = linqToSQLFactory;
                    break;
                case ConnectionSource.MySql:
                    SQMySqlConnectionFactory linqToMySQLFactory = new SQMySqlConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                    linqToMySQLFactory.Deserialize(node);
                    factory = linqToMySQLFactory;
                    break;
                case ConnectionSource.SQLite:
                    factory = new SQSQLiteConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                    factory.Deserialize(node);
                    break;
                case ConnectionSource.Plugin:
                    factory = new SQPluginConnectionFactory(_project, _security, _localizer, _logger, _plugins, this, _datadictionary);
                    factory.Deserialize(node);
                    break;
            }
            // A source value with no case above leaves factory null.
            return factory;
        }
        /// <summary>
        ///     Serialize _roles to List&lt;string&gt
        /// </summary>
        public List<string> SerializeRoles()
        {
            // Reading Roles fills it with every security role if it was never set, so such a
            // datasource serializes all role IDs.
            List<string> returnRoles = new List<string>();
            foreach (Role role in Roles)
            {
                returnRoles.Add(role.ID.ToString());
            }
            return returnRoles;
        }
        /// <summary>
        ///     Deserialize roles list into the _roles for this Datasource
        /// </summary>
        /// <param name="roles"></param>
        public void DeserializeRoles(List<string> roles)
        {
            // Clearing through the getter keeps the same collection object, so the Roles setter
            // and its push to ConnectionFactory instances do not run here.
            Roles.Clear();

            foreach (string id in roles)
            {
                Role r;
                Guid guid;
                // Each entry may be a role GUID or, when it fails to parse, a key looked up by its
                // string. Unresolved roles and duplicates are skipped, so an empty or all-unknown
                // list leaves Roles empty, and CanConnect then lets everyone in.
                if (Guid.TryParse(id, out guid))
                {
                    r = _security.Roles[guid];
                }
                else
                {
                    r = _security.Roles[id];
                }

                if (r != null && !Roles.Contains(r))
                    Roles.Add(r);
            }
        }
        /// <summary>
        ///     Returns the name of the datasource
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Name may be null, in which case the result is null too.
            return this.Name;
        }
    }
}
