/*
 * Exposes ODBC connection settings as a setup plugin. Settings describes the fields for each ODBC
 * database: a DSN, a username, a password, and an alias for every database that shares its
 * connection. GetSettings turns the existing data sources into string dictionaries that use the
 * same keys. When multiple data sources are not allowed and none exist, it returns one blank
 * default instead. Validate opens a test connection from such a dictionary, and SaveSettings
 * writes dictionaries back by creating, updating or deleting data sources. Every key is a constant
 * prefix plus the database key, and Validate and SaveSettings read those keys by indexer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DrasaLio;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.Plugins;
using Microsoft.Extensions.DependencyInjection;

namespace Setup;

[Export]
[SetupPlugin("{17F9702F-A62F-43ED-8B22-E9090D7FED8E}", "DSNManagerPlugin", PluginSource.Base, Version = "5.0.0.0", ExecutionPriority = 5)]
public class DSNManager : ISetupPlugin
{
    /// <summary>
    /// Per-database keys are built as prefix + GetKeyForDatabase, so an ODBC database gets "DSN…",
    /// "USERNAME…" and "PASSWORD…" entries that share the same suffix.
    /// </summary>
    const string _datasourceDescriptionKey = "DATASOURCEDESCRIPTION";
    const string _dsnKEY = "DSN";
    const string _usernameKEY = "USERNAME";
    const string _passwordKEY = "PASSWORD";
    const string _databaseAliasKey = "DATABASEALIAS";
    /// <summary>
    /// SaveSettings deletes an existing source when this key holds any non-empty value; neither
    /// Settings nor GetSettings emits it.
    /// </summary>
    const string _deletedKey = "DELETED";
    const string _defaultDatasourceName = "Default Datasource";

    [Import]
    public IDrasaLioAppService Application { get; set; }

    [Import]
    public IServiceProvider Services { get; set; }

    public string Caption => "ODBC DSN Setup";

    public bool AllowMultiple => true;

    /// <summary>
    /// True when at least one database in the data dictionary connects through ODBC.
    /// </summary>
    public bool Enabled => Application.DataDictionary.Databases.Where(x => x.ConnectionType == ConnectionTypes.ODBC).Any();

    public string Error { get; set; }

    /// <summary>
    /// Setup is also forced when no data sources exist and the current user holds the administrator
    /// role.
    /// </summary>
    public bool NeedSetup => Application.ConnectionManager.NeedSetup || (Application.ConnectionManager.DataSources.Count == 0 && Application.Security.CurrentUser.IsInRole(Application.Security.AdministratorRole));

    /// <summary>
    /// Only the database with the lowest Order decides this, and First throws if the dictionary has
    /// no databases.
    /// </summary>
    public bool UserCanAddNewItems => Application.DataDictionary.Databases.OrderBy(x => x.Order).First().ConnectionType == ConnectionTypes.ODBC;

    public IEnumerable<ISetupOption> Settings
    {
        get
        {
            var lists = new List<ISetupOption>();
            // With no ODBC databases the option list is returned empty.
            if (Application.DataDictionary.Databases.Any(x => x.ConnectionType == ConnectionTypes.ODBC))
            {
                lists.Add(new SetupOption(SetupOptionTypes.Text, _datasourceDescriptionKey, null, @"Datasource Name"));

                foreach (var database in Application.DataDictionary.Databases)
                {
                    if (database.ConnectionType == ConnectionTypes.ODBC)
                    {
                        // The installed ODBC data source names are queried again for each ODBC
                        // database and offered in alphabetical order.
                        lists.Add(new SetupOption(SetupOptionTypes.List, _dsnKEY + GetKeyForDatabase(database),
                            DrasaLio.Library.OdbcFunctions.GetOdbcDataSources().Select(x => x.Name).OrderBy(y => y), @"DSN for " + database.Name));
                        lists.Add(new SetupOption(SetupOptionTypes.Text, _usernameKEY + GetKeyForDatabase(database), null, @"Username"));
                        lists.Add(new SetupOption(SetupOptionTypes.Password, _passwordKEY + GetKeyForDatabase(database), null, @"Password"));
                    }

                    // This alias loop sits outside the ODBC check, so it adds options for
                    // databases sharing any database's connection.
                    foreach (var x in Application.DataDictionary.Databases.Where(x => x.DatabaseSharingConnection == database))
                    {
                        lists.Add(new SetupOption(SetupOptionTypes.Text, _databaseAliasKey + GetKeyForDatabase(x), null,
                            @"Database name for " + x.Name));
                    }
                }
            }

            return lists;
        }
    }


    /// <summary>
    /// Each ODBC database gets its own factory built from the values. Once one test fails, the
    /// short-circuit means later connections are still created but no longer tested. A missing key
    /// or a throwing factory is caught, and its message is stored in Error.
    /// </summary>
    public bool Validate(Dictionary<string, string> values)
    {
        bool valid = true;
        try
        {
            foreach (var database in Application.DataDictionary.Databases.Where(d => d.ConnectionType == ConnectionTypes.ODBC))
            {
                var conn = new SQOdbcConnectionFactory(Services.GetRequiredService<DrasaLio.ConfigurationManager.IProjectSettings>(),
                    Application.Security, Application.Localizer, Application.Logger, Application.Plugins, null, Application.DataDictionary)
                {
                    DSN = values[_dsnKEY + GetKeyForDatabase(database)],
                    UserName = values[_usernameKEY + GetKeyForDatabase(database)],
                    Password = values[_passwordKEY + GetKeyForDatabase(database)]
                }.CreateConnection();

                valid = valid && conn.TestConnection();
                if (!valid && !string.IsNullOrEmpty(conn.Error))
                {
                    Error = conn.Error;
                }
            }
        }
        catch (Exception ex)
        {
            valid = false;
            Error = ex.Message;
        }

        return valid;
    }

    /// <summary>
    /// The outer key is the data source name, or a fresh GUID for the default source. The inner
    /// dictionary uses the same keys as Settings.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> GetSettings()
    {
        var d = new Dictionary<string, Dictionary<string, string>>();
        // A blank default source is produced only when single-source mode applies and nothing is
        // configured yet.
        if (!Application.ProjectSettings.AllowMultipleDataSources && Application.ConnectionManager.DataSources.Count == 0)
        {
            //Create a default data source
            Dictionary<string, string> s = new Dictionary<string, string>()
                {{_datasourceDescriptionKey, _defaultDatasourceName }};

            foreach (var database in Application.DataDictionary.Databases)
            {
                if (database.ConnectionType == ConnectionTypes.ODBC)
                {

                    // DSN and credentials start empty so the user fills them in.
                    s.Add(_dsnKEY + GetKeyForDatabase(database), string.Empty);
                    s.Add(_usernameKEY + GetKeyForDatabase(database), string.Empty);
                    s.Add(_passwordKEY + GetKeyForDatabase(database), string.Empty);

                    foreach (var x in Application.DataDictionary.Databases.Where(x => x.DatabaseSharingConnection == database))
                    {
                        // An alias defaults to the database's own name, and SaveSettings treats
                        // that as "no override".
                        s.Add(_databaseAliasKey + GetKeyForDatabase(x), x.Name);
                    }
                }
            }

            d.Add(Guid.NewGuid().ToString(), s);
        }
        else
        {
            foreach (var source in Application.ConnectionManager.DataSources)
            {
                Dictionary<string, string> s = new Dictionary<string, string>()
                    {{_datasourceDescriptionKey, source.Description }};

                foreach (var database in Application.DataDictionary.Databases)
                {
                    if (database.ConnectionType == ConnectionTypes.ODBC)
                    {
                        // Assumes each ODBC database's connection in the source is an
                        // SQOdbcConnectionFactory; otherwise the cast yields null and the property
                        // read throws.
                        s.Add(_dsnKEY + GetKeyForDatabase(database), ((source[database] as SQOdbcConnectionFactory)!).DSN);
                        s.Add(_usernameKEY + GetKeyForDatabase(database), ((source[database] as SQOdbcConnectionFactory)!).UserName);
                        s.Add(_passwordKEY + GetKeyForDatabase(database), ((source[database] as SQOdbcConnectionFactory)!).Password);
                        foreach (var x in Application.DataDictionary.Databases.Where(x => x.DatabaseSharingConnection == database))
                        {
                            string alias = x.Name;
                            // A stored alias replaces the default name only when the source has
                            // one for that database.
                            if (source[database].DatabaseAliases.ContainsKey(x))
                            {
                                alias = source[database].DatabaseAliases[x];
                            }

                            s.Add(_databaseAliasKey + GetKeyForDatabase(x), alias);
                        }
                    }
                }

                d.Add(source.Name, s);
            }
        }

        return d;
    }

    /// <summary>
    /// The outer dictionary key is not used; each source is found by its description. Changing a
    /// description therefore creates a new source instead of renaming the old one. The method
    /// returns true whenever it finishes without throwing.
    /// </summary>
    public bool SaveSettings(Dictionary<string, Dictionary<string, string>> settings)
    {
        foreach (var name in settings.Keys)
        {
            var s = settings[name];
            var desc = s[_datasourceDescriptionKey];
            var source = Application.ConnectionManager.DataSources[desc];
            // A delete request for a description with no matching source falls through and creates
            // that source.
            if (source != null && s.ContainsKey(_deletedKey) && !string.IsNullOrEmpty(s[_deletedKey]))
            {
                Application.ConnectionManager.DataSources.DeleteDataSource(source);
                continue;
            }

            if (source == null)
                source = Application.ConnectionManager.DataSources.New(desc);


            source.Description = s[_datasourceDescriptionKey];
            foreach (var database in Application.DataDictionary.Databases.Where(d => d.ConnectionType == ConnectionTypes.ODBC))
            {
                // A source created or saved before a database was added may lack that connection,
                // so it is added here.
                IOdbcConnectionFactory conn = source.GetConnection(database.Name) as IOdbcConnectionFactory;
                if (conn == null)
                {
                    //If the connection is not present then add it.
                    conn = source.AddConnection(database.Name, ConnectionSource.DataSource) as IOdbcConnectionFactory;
                }

                conn!.DSN = s[_dsnKEY + GetKeyForDatabase(database)];
                conn.UserName = s[_usernameKEY + GetKeyForDatabase(database)];
                conn.Password = s[_passwordKEY + GetKeyForDatabase(database)];

                foreach (var alias in Application.DataDictionary.Databases.Where(d => d.DatabaseSharingConnection == database))
                {
                    string aliasName = s[_databaseAliasKey + GetKeyForDatabase(alias)];
                    // Only names that differ from the database name are stored. Setting an alias
                    // back to the name removes the override, matching the default used in
                    // GetSettings.
                    if (aliasName != alias.Name)
                    {
                        source[database].DatabaseAliases[alias] = aliasName;
                    }
                    else
                    {
                        source[database].DatabaseAliases.Remove(alias);
                    }
                }
            }

            // Each source is saved as soon as its own fields are applied.
            Application.ConnectionManager.DataSources.SaveDataSource(source);
        }

        return true;
    }

    static string GetKeyForDatabase(Database database)
    {
        // The ID text is upper-cased so keys built in Settings, GetSettings, Validate and
        // SaveSettings match character for character.
        return database.ID.ToString().ToUpper();
    }
}

/// <summary>
/// Holds one field description for the setup UI. AvailableValues is null for text and password
/// fields and carries the choices for list fields.
/// </summary>
class SetupOption : ISetupOption
{
    public IEnumerable<string> AvailableValues { get; private set; }

    public string Key { get; private set; }

    public SetupOptionTypes OptionType { get; private set; }

    public string Caption { get; set; }

    public SetupOption(SetupOptionTypes type, string key, IEnumerable<string> availableValues, string caption)
    {
        Key = key;
        OptionType = type;
        AvailableValues = availableValues;
        Caption = caption;
    }
}
