/*
 * Lets a setup screen list, test and store one connection string per ADO.NET database in the data
 * dictionary, grouped into named datasources. Settings describes the input fields, and GetSettings
 * fills one flat key/value dictionary per datasource from the connection manager. Validate builds
 * a provider-specific connection factory from such a dictionary and tests it, and SaveSettings
 * writes the dictionaries back as datasources. All four build their keys the same way, from a
 * constant prefix plus GetKeyForDatabase, so a dictionary produced by one can be read by the
 * others. The field list from Settings is built once and then cached.
 */
using DrasaLio;
using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;


namespace Setup;

/// <summary>
/// The [Export] attribute and the [Import] properties below are MEF composition attributes, so
/// Application and Services are filled by the container when this plugin is composed.
/// </summary>
[Export]
[SetupPlugin("{137F99CC-EC81-4AE9-A5E9-947E28C11147}", "ConnectionStringManagerPlugin", PluginSource.Project, Version = "5.0.0.0",
    ExecutionPriority = 5
    )]
public class ConnectionStringManager : ISetupPlugin
{
    /// <summary>
    /// Key prefixes for the flat settings dictionaries; per-database keys are a prefix followed by
    /// GetKeyForDatabase, and the description and deleted keys stand alone.
    /// </summary>
    private const string _datasourceDescriptionKey = "DATASOURCEDESCRIPTION";
    private const string _providerTypeKey = "PROVIDERTYPE";
    private const string _connectionStringKey = "CONNECTIONSTRING";
    private const string _databaseAliasKey = "DATABASEALIAS";
    /// <summary>
    /// Read only by SaveSettings, where any non-empty value under this key deletes an existing
    /// datasource instead of saving it.
    /// </summary>
    private const string _deletedKey = "DELETED";
    /// <summary>
    /// Used only as the description of the single entry that GetSettings creates when no datasource
    /// exists yet.
    /// </summary>
    private const string _defaultDatasourceName = "Default Datasource";
    /// <summary>
    /// Provider names are matched by exact, case-sensitive string equality in Validate, GetSettings
    /// and SaveSettings.
    /// </summary>
    private const string _sqlclient = "System.Data.SqlClient";
    private const string _odbc = "System.Data.Odbc";
    private const string _oledb = "System.Data.OleDb";
    private const string _mysql = "MySql.Data.MySqlClient";
    /// <summary>
    /// Stays null until Settings is first read; after that the same list is returned on every read,
    /// including when it is empty.
    /// </summary>
    private List<ISetupOption> _settings;
    private readonly object _lockobject = new object();

    [Import]
    public IDrasaLioAppService Application { get; set; }

    [Import]
    public IServiceProvider Services { get; set; }

    public string Caption => "Connection String Setup";

    public bool AllowMultiple => true;

    /// <summary>
    /// True when at least one database in the data dictionary uses an ADO.NET connection.
    /// </summary>
    public bool Enabled => Application.DataDictionary.Databases.Where(x => x.ConnectionType == ConnectionTypes.ADO_NET).Any();

    public string Error { get; set; }

    /// <summary>
    /// Setup is required when the connection manager reports it, or when there are no datasources
    /// and the current user holds the administrator role.
    /// </summary>
    public bool NeedSetup => Application.ConnectionManager.NeedSetup || (Application.ConnectionManager.DataSources.Count == 0 && Application.Security.CurrentUser.IsInRole(Application.Security.AdministratorRole));

    /// <summary>
    /// Looks only at the database with the lowest Order; First throws if the data dictionary has no
    /// databases.
    /// </summary>
    public bool UserCanAddNewItems => Application.DataDictionary.Databases.OrderBy(x => x.Order).First().ConnectionType == ConnectionTypes.ADO_NET;

    public IEnumerable<ISetupOption> Settings
    {
        get
        {
            if (_settings == null)
            {
                lock (_lockobject)
                {
                    // If no database uses ADO.NET, the list stays empty and that empty list is
                    // cached.
                    _settings = new List<ISetupOption>();
                    if (Application.DataDictionary.Databases.Any(x => x.ConnectionType == ConnectionTypes.ADO_NET))
                    {
                        // A single label field for the datasource description comes first, ahead
                        // of all per-database fields.
                        _settings.Add(new SetupOption(SetupOptionTypes.Label, _datasourceDescriptionKey, null, "Datasource Name"));

                        foreach (Database database in Application.DataDictionary.Databases)
                        {
                            if (database.ConnectionType == ConnectionTypes.ADO_NET)
                            {
                                List<string> providerTypes = new List<string>();
                                providerTypes.AddRange(new string[] { _odbc, _oledb, _sqlclient, _mysql });
                                // Each ADO.NET database gets a provider choice among the four
                                // provider names, followed by a multi-line connection string
                                // field.
                                _settings.Add(new SetupOption(SetupOptionTypes.SelectOne, _providerTypeKey + GetKeyForDatabase(database), providerTypes, "Provider Type"));
                                _settings.Add(new SetupOption(SetupOptionTypes.MultipleLineText, _connectionStringKey + GetKeyForDatabase(database), null, "Connection string for " + database.Name));

                                // Databases that share this database's connection get a label
                                // holding the database name to use for them.
                                foreach (Database aliasdb in Application.DataDictionary.Databases.Where(x => x.DatabaseSharingConnection == database))
                                {
                                    _settings.Add(new SetupOption(SetupOptionTypes.Label, _databaseAliasKey + GetKeyForDatabase(aliasdb), null, "Database name for " + aliasdb.Name));
                                }
                            }
                        }

                    }
                }
            }

            return _settings;
        }
    }

    /// <summary>
    /// Tests every ADO.NET database in the given dictionary and returns false on the first failure
    /// or on any exception, leaving a message in Error.
    /// </summary>
    public bool Validate(Dictionary<string, string> values)
    {
        //check the connection strings
        bool success = true;

        try
        {
            IEnumerable<Database> dbs = Application.DataDictionary.Databases.Where(d => d.ConnectionType == ConnectionTypes.ADO_NET);
            IProjectSettings settings = Services.GetRequiredService<IProjectSettings>();

            foreach (Database database in dbs)
            {
                // A missing provider or connection-string key makes the indexer throw; the catch
                // below turns this into false, with the exception message in Error.
                string type = values[_providerTypeKey + GetKeyForDatabase(database)];
                string connectionstring = values[_connectionStringKey + GetKeyForDatabase(database)];

                // Stays null when the provider name matches none of the four, or when it is OLE DB
                // and the process is not on Windows; CreateConnection then throws, and the catch
                // reports it.
                ConnectionFactory factory = null;

                if (type == _odbc)
                {
                    factory = new SQOdbcConnectionFactory(settings,
                                                            Application.Security,
                                                            Application.Localizer,
                                                            Application.Logger,
                                                            Application.Plugins,
                                                            null,
                                                            Application.DataDictionary) { ConnectionString = connectionstring };
                }
                else if (type == _oledb)
                {
                    // OLE DB factories are created only on Windows.
                    if (OperatingSystem.IsWindows())
                        factory = new SQOleDbConnectionFactory(settings,
                                                                Application.Security,
                                                                Application.Localizer,
                                                                Application.Logger,
                                                                Application.Plugins,
                                                                null,
                                                                Application.DataDictionary)
                        { ConnectionString = connectionstring };
                }
                else if (type == _sqlclient)
                {
                    factory = new SQSqlClientConnectionFactory(settings,
                                                                Application.Security,
                                                                Application.Localizer,
                                                                Application.Logger,
                                                                Application.Plugins,
                                                                null,
                                                                Application.DataDictionary)
                    { ConnectionString = connectionstring };
                }
                else if (type == _mysql)
                {
                    factory = new SQMySqlConnectionFactory(settings,
                                                            Application.Security,
                                                            Application.Localizer,
                                                            Application.Logger,
                                                            Application.Plugins,
                                                            null,
                                                            Application.DataDictionary)
                    { ConnectionString = connectionstring };
                }

                IConnection connection = factory.CreateConnection();

                // Because of &&, once one test fails, TestConnection is not called for the
                // remaining databases. For example, if the first database fails, the second is
                // never tested.
                success = success && connection.TestConnection();

                // After a failure, each later iteration still checks its own untested connection's
                // Error and overwrites Error if that is non-empty.
                if (!success && !string.IsNullOrEmpty(connection.Error))
                    Error = connection.Error;
            }

        }
        catch (Exception e)
        {
            success = false;
            Error = e.Message;
        }

        return success;
    }

    /// <summary>
    /// Returns a map from a datasource key to that datasource's flat settings dictionary, in the
    /// same key layout that SaveSettings and Validate read.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> GetSettings()
    {
        Dictionary<string, Dictionary<string, string>> results = new Dictionary<string, Dictionary<string, string>>();

        // Single-datasource mode with nothing configured yields one placeholder entry; every other
        // case yields one entry per existing datasource.
        if (!Application.ProjectSettings.AllowMultipleDataSources && Application.ConnectionManager.DataSources.Count == 0)
        {
            //if multiple datasources are not allowed and there are no datasources 
            //we will need to add at one
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add(_datasourceDescriptionKey, _defaultDatasourceName);

            foreach (Database database in Application.DataDictionary.Databases)
            {
                if (database.ConnectionType == ConnectionTypes.ADO_NET)
                {
                    // The placeholder defaults each database to ODBC with an empty connection
                    // string.
                    result.Add(_providerTypeKey + GetKeyForDatabase(database), _odbc);
                    result.Add(_connectionStringKey + GetKeyForDatabase(database), string.Empty);

                    foreach (Database aliasdb in Application.DataDictionary.Databases.Where(x => x.DatabaseSharingConnection == database))
                    {
                        // Alias databases default to their own name.
                        result.Add(_databaseAliasKey + GetKeyForDatabase(aliasdb), aliasdb.Name);
                    }
                }
            }

            // The placeholder is keyed by a fresh GUID, so each call produces a different key.
            results.Add(Guid.NewGuid().ToString(), result);
        }
        else
        {

            foreach (IDataSource datasource in Application.ConnectionManager.DataSources)
            {
                Dictionary<string, string> result = new Dictionary<string, string>();

                result.Add(_datasourceDescriptionKey, datasource.Description);

                foreach (Database database in Application.DataDictionary.Databases)
                {
                    if (database.ConnectionType == ConnectionTypes.ADO_NET)
                    {
                        string type = string.Empty;
                        string connectionstring = string.Empty;

                        // The factory type determines the provider name; if no check matches, type
                        // stays an empty string.
                        if (datasource[database] is SQOdbcConnectionFactory)
                        {
                            type = _odbc;
                            connectionstring = (datasource[database] as SQOdbcConnectionFactory).ConnectionString;
                        }

                        if (datasource[database] is SQOleDbConnectionFactory)
                        {
                            type = _oledb;
                            connectionstring = (datasource[database] as SQOleDbConnectionFactory).ConnectionString;
                        }

                        if (datasource[database] is SQSqlClientConnectionFactory)
                        {
                            type = _sqlclient;
                            connectionstring = (datasource[database] as SQSqlClientConnectionFactory).ConnectionString;
                        }

                        if (datasource[database] is SQMySqlConnectionFactory)
                        {
                            type = _mysql;
                            connectionstring = (datasource[database] as SQMySqlConnectionFactory).ConnectionString;
                        }

                        // A database with no factory in this datasource is shown as SqlClient with
                        // an empty connection string.
                        if (datasource[database] == null)
                        {
                            connectionstring = string.Empty;
                            type = _sqlclient;
                        }
                        else if (datasource[database].CommandTimeout != 3600)
                            connectionstring += $";CommandTimeout={datasource[database].CommandTimeout}";

                        result.Add(_providerTypeKey + GetKeyForDatabase(database), type);
                        result.Add(_connectionStringKey + GetKeyForDatabase(database), connectionstring);

                        foreach (Database aliasdb in Application.DataDictionary.Databases.Where(x => x.DatabaseSharingConnection == database))
                        {
                            string name = aliasdb.Name;

                            // An alias stored on the datasource's factory overrides the alias
                            // database's own name.
                            if (datasource[database] != null && datasource[database].DatabaseAliases.ContainsKey(aliasdb))
                                name = datasource[database].DatabaseAliases[aliasdb];

                            result.Add(_databaseAliasKey + GetKeyForDatabase(aliasdb), name);
                        }
                    }

                }

                // The outer key is the datasource Name, while the dictionary itself carries the
                // Description.
                results.Add(datasource.Name, result);
            }
        }
        return results;
    }

    /// <summary>
    /// The outer keys are not used for lookup; each datasource is found or created by the
    /// description value inside its dictionary. Returns true whenever no exception is thrown.
    /// </summary>
    public bool SaveSettings(Dictionary<string, Dictionary<string, string>> settings)
    {
        foreach (string key in settings.Keys)
        {
            Dictionary<string, string> setting = settings[key];
            string name = setting[_datasourceDescriptionKey];

            // The description is used as the datasource name for this lookup.
            IDataSource datasource = Application.ConnectionManager.DataSources[name];

            // Deletion applies only to a datasource that already exists; a deleted entry with no
            // matching datasource falls through and is created.
            if (datasource != null && setting.ContainsKey(_deletedKey) && !string.IsNullOrEmpty(setting[_deletedKey]))
            {
                Application.ConnectionManager.DataSources.DeleteDataSource(datasource);
                continue;
            }

            // A missing datasource is created under the description text as its name.
            if (datasource == null)
                datasource = Application.ConnectionManager.DataSources.New(name);

            datasource.Description = setting[_datasourceDescriptionKey];

            foreach (Database database in Application.DataDictionary.Databases.Where(d => d.ConnectionType == ConnectionTypes.ADO_NET))
            {

                string type = setting[_providerTypeKey + GetKeyForDatabase(database)];
                string connectionstring = setting[_connectionStringKey + GetKeyForDatabase(database)];


                // Each provider name maps to a ConnectionSource value for AddConnection, and the
                // returned factory is cast to the matching type to set its connection string. An
                // unrecognized name adds no connection.
                if (type == _odbc)
                    (datasource.AddConnection(database.Name, DrasaLio.ConnectionManagement.ConnectionSource.VCL_Components) as SQOdbcConnectionFactory).ConnectionString = connectionstring;
                else if (type == _oledb)
                    (datasource.AddConnection(database.Name, DrasaLio.ConnectionManagement.ConnectionSource.VCL_Default_Odbc) as SQOleDbConnectionFactory).ConnectionString = connectionstring;
                else if (type == _sqlclient)
                    (datasource.AddConnection(database.Name, DrasaLio.ConnectionManagement.ConnectionSource.VCL_Default_MSSQL) as SQSqlClientConnectionFactory).ConnectionString = connectionstring;
                else if (type == _mysql)
                    (datasource.AddConnection(database.Name, DrasaLio.ConnectionManagement.ConnectionSource.VCL_Default_MySql) as SQMySqlConnectionFactory).ConnectionString = connectionstring;

                foreach (Database aliasdb in Application.DataDictionary.Databases.Where(x => x.DatabaseSharingConnection == database))
                {
                    // Only names that differ from the alias database's own name are stored;
                    // entering the original name removes any stored alias.
                    string name1 = setting[_databaseAliasKey + GetKeyForDatabase(aliasdb)];
                    if (name1 != aliasdb.Name)
                        datasource[database].DatabaseAliases.Add(aliasdb, name1);
                    else
                        datasource[database].DatabaseAliases.Remove(aliasdb);
                }
            }

            // The datasource is saved once, after all of its databases and aliases have been
            // applied.
            Application.ConnectionManager.DataSources.SaveDataSource(datasource);
        }

        return true;
    }

    /// <summary>
    /// Builds the per-database key suffix from the database ID text in upper case, so the same
    /// database yields the same key in every method.
    /// </summary>
    private static string GetKeyForDatabase(Database database) => database.ID.ToString().ToUpper();

}
