using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using DrasaLio.Storage;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DrasaLio.DataDictionary
{
    /// <summary>
    /// Central store of the metadata model: it holds one lazily built collection per kind of
    /// metadata item. It fills them from every configured connection except the formulas
    /// connection, then adds formulas from that separate connection. Plugins are called before and
    /// after loading. The delete methods cascade a removal through every collection that refers to
    /// the item, and the package methods copy the loaded model into SQLite files.
    /// </summary>
    [Serializable]
    public class DataDictionary : IDataDictionary
    {
        private readonly IEvaluatorFactory<string> _evaluatorFactory;
        private readonly ISecurity _security;
        private readonly ILocalizer _localizer;
        private readonly IPluginRepository _plugins;
        private readonly IProjectSettings _projsettings;
        private readonly IApplicationSettings _appsettings;
        private readonly ILogger _logger;
        /// <summary>
        /// Always true because it is readonly and set only here, so ConnectToMetaData always runs
        /// the formulas step.
        /// </summary>
        private readonly bool _useFormulas = true;
        /// <summary>
        /// These three defaults describe the formulas connection. The constructor replaces them
        /// from the settings when no IProvider is registered in the container.
        /// </summary>
        private string _formulasConnectionName = "formulas";
        private string _formulasConnectionString = "Data Source=SQData.dat";
        private string _formulasProvider = "System.Data.SQLite";

        private IApplicationViewCollection _applicationViews;
        private IApplicationViewFieldCollection _applicationViewFields;
        private IDatabaseCollection _databases;
        private IDataGroupCollection _datagroups;
        private IFieldCollection _fields;
        private IJoinCollection _joins;
        private IJoinTreeCollection _joinTrees;
        private IProvider _provider;
        private IMetaDataRoleCollection _roles;
        private IStoredProcedureCollection _storedProcedures;
        private ITableCollection _tables;
        /// <summary>
        /// True only while the first non-formulas connection is loaded. LoadCollections passes its
        /// negation as the second LoadCollection argument, so that argument is false for the first
        /// connection and true for every later one.
        /// </summary>
        private bool _firstDatabase;

        /// <summary>
        /// Picks the configuration file that the formulas Provider reads. The provider's own file
        /// wins when it exists on disk; otherwise the application-settings file is used, even if
        /// that one is missing.
        /// </summary>
        private string GetFormulasConfigFile()
        {
            if (File.Exists(Provider.ConfigurationFile))
            {
                return Provider.ConfigurationFile;
            }

            // Reached when Provider.ConfigurationFile names a file that does not exist.
            return _appsettings.FormulasProviderFile;
        }

        /// <summary>
        /// Builds the dictionary and loads it straight away through ConnectToMetaData, so a
        /// constructed instance is already populated. Provider must be assigned before any
        /// collection property is read, because each collection is handed the Provider current at
        /// its first access.
        /// </summary>
        public DataDictionary(IServiceProvider services, ILocalizer localizer,
            IContextFactory contextFactory, ISecurity security, IPluginRepository plugins,
            ILogger<DataDictionary> logger)
        {
            // GetService returns null when IProvider is not registered, which selects the branch
            // below that builds a Provider from the project file.
            var provider = services.GetService<IProvider>();
            _localizer = localizer;
            // A single evaluator factory is created here and shared by every collection built
            // later.
            _evaluatorFactory = new EvaluatorFactory<string>(contextFactory);
            _security = security;
            _plugins = plugins;
            // GetRequiredService throws when the service is not registered, so construction fails
            // without project or application settings.
            _projsettings = services.GetRequiredService<IProjectSettings>();
            _appsettings = services.GetRequiredService<IApplicationSettings>();
            _logger = logger;
            if (_appsettings != null && provider == null)
            {
                // The Provider is set first because reading Fields below builds the Fields,
                // Tables, Databases, DataGroups and Roles collections with this Provider.
                Provider = new Provider(_projsettings.ProjectFile);
                _formulasConnectionName = _appsettings.FormulasConnectionName;
                _formulasConnectionString = _projsettings.DefaultConnectionString;
                // Reading Fields here forces the field collection and its dependencies to be built
                // early, so it can be given the formulas connection name and config file before
                // any loading.
                _formulasProvider = _projsettings.DefaultProvider;

                ((FieldCollection)Fields).formulasConnectionName = _formulasConnectionName;
                ((FieldCollection)Fields).formulasConfigFile = GetFormulasConfigFile();
            }
            else
            {
                // An injected provider keeps the field defaults declared above for the formulas
                // connection.
                Provider = provider;
            }

            // Loads all metadata at once. Any exception from a plugin or a connection propagates
            // out of the constructor.
            ConnectToMetaData();
        }

        /// <summary>
        /// Every collection property below builds its collection on first read and returns the same
        /// instance afterwards. Building one can build others it depends on: reading
        /// ApplicationViews first also builds Fields, Tables, Databases, DataGroups, Roles and
        /// ApplicationViewFields.
        /// </summary>
        public IApplicationViewCollection ApplicationViews
        {
            get
            {
                if (_applicationViews == null)
                {
                    _applicationViews = new ApplicationViewCollection(Provider, _localizer, _evaluatorFactory,
                        _plugins, _logger, Fields, DataGroups, ApplicationViewFields);
                }

                return _applicationViews;
            }
        }

        /// <summary>
        /// Depends on Fields, so the first read also builds the field collection and everything it
        /// needs.
        /// </summary>
        public IApplicationViewFieldCollection ApplicationViewFields
        {
            get
            {
                if (_applicationViewFields == null)
                {
                    _applicationViewFields = new ApplicationViewFieldCollection(Provider, _localizer, _evaluatorFactory,
                        _plugins, _logger, Fields);
                }

                return _applicationViewFields;
            }
        }

        public IDatabaseCollection Databases
        {
            get
            {
                if (_databases == null)
                {
                    _databases = new DatabaseCollection(Provider, _localizer, _evaluatorFactory, _plugins, _logger);
                }

                return _databases;
            }
        }

        /// <summary>
        /// The only collection besides Fields, Tables and Roles that is given the security service.
        /// It also takes the project settings.
        /// </summary>
        public IDataGroupCollection DataGroups
        {
            get
            {
                if (_datagroups == null)
                {
                    _datagroups = new DataGroupCollection(Provider, _localizer, _evaluatorFactory, _plugins, _logger,
                        _security, _projsettings);
                }

                return _datagroups;
            }
        }

        /// <summary>
        /// A pass-through to Provider, so it changes the connection that a parameterless
        /// Provider.GetConnection() call uses.
        /// </summary>
        public string DefaultConnectionName
        {
            get => Provider.DefaultConnectionName;
            set => Provider.DefaultConnectionName = value;
        }

        /// <summary>
        /// The last constructor argument is null. The formulas connection name and config file are
        /// assigned afterwards by the constructor, and only when it builds its own Provider.
        /// </summary>
        public IFieldCollection Fields
        {
            get
            {
                if (_fields == null)
                {
                    _fields = new FieldCollection(Provider, _localizer, _evaluatorFactory, _plugins, _logger, Tables,
                        _security, Roles, _projsettings, null);
                }

                return _fields;
            }
        }

        /// <summary>
        /// Needs both Tables and Fields because joins refer to fields of tables.
        /// </summary>
        public IJoinCollection Joins
        {
            get
            {
                if (_joins == null)
                {
                    _joins = new JoinCollection(Provider, _localizer, _evaluatorFactory, _plugins, _logger, Tables,
                        Fields);
                }

                return _joins;
            }
        }

        /// <summary>
        /// Needs Tables and Joins. DeleteTable and DeleteJoin edit a join tree's table and join
        /// lists.
        /// </summary>
        public IJoinTreeCollection JoinTrees
        {
            get
            {
                if (_joinTrees == null)
                {
                    _joinTrees = new JoinTreeCollection(Provider, _localizer, _evaluatorFactory, _plugins, _logger,
                        Tables, Joins);
                }

                return _joinTrees;
            }
        }

        /// <summary>
        /// A plain field-backed property. Replacing it does not update collections already built;
        /// the package methods set each collection's Provider themselves.
        /// </summary>
        public IProvider Provider
        {
            get => _provider;
            set => _provider = value;
        }

        public IMetaDataRoleCollection Roles
        {
            get
            {
                if (_roles == null)
                {
                    _roles = new MetaDataRoleCollection(Provider, _localizer, _evaluatorFactory, _plugins, _logger,
                        _security);
                }

                return _roles;
            }
        }

        public IStoredProcedureCollection StoredProcedures
        {
            get
            {
                if (_storedProcedures == null)
                {
                    _storedProcedures = new StoredProcedureCollection(Provider, _localizer, _evaluatorFactory, _plugins,
                        _logger);
                }

                return _storedProcedures;
            }
        }

        /// <summary>
        /// Needs Databases, DataGroups and Roles, which also become built if they were not yet.
        /// </summary>
        public ITableCollection Tables
        {
            get
            {
                if (_tables == null)
                {
                    _tables = new TableCollection(Provider, _localizer, _evaluatorFactory, _plugins, _logger,
                        Databases, DataGroups, _security, Roles);
                }

                return _tables;
            }
        }

        /// <summary>
        /// Makes connName the default connection, then creates the metadata tables and loads every
        /// collection from it. Because the default name is changed, the connection stays selected
        /// after the method returns until ConnectToMetaData resets it.
        /// </summary>
        public void ConnectToMetaDataDatabase(string connName)
        {
            try
            {
                Provider.DefaultConnectionName = connName;
                // Parameterless GetConnection relies on the default name set on the line above.
                using (var conn = Provider.GetConnection())
                {
                    conn.Open();
                    (Databases as DatabaseCollection).CreateTable(conn);
                    (DataGroups as DataGroupCollection).CreateTable(conn);
                    // Tables are created in dependency order: databases, data groups, roles and
                    // stored procedures come before the tables, fields and joins that refer to
                    // them, and views and join trees come last.
                    Roles.CreateTable(conn);
                    StoredProcedures.CreateTable(conn);
                    Tables.CreateTable(conn);
                    Fields.CreateTable(conn);
                    Joins.CreateTable(conn);
                    ApplicationViews.CreateTable(conn);
                    ApplicationViewFields.CreateTable(conn);
                    JoinTrees.CreateTable(conn);

                    // Loading happens on the same open connection as table creation, so each table
                    // exists before it is read.
                    LoadCollections(conn);

                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // The null-conditional call allows for a missing logger. The original exception is
                // still rethrown, so one bad connection aborts ConnectToMetaData.
                _logger?.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the whole model. It clears every collection, runs each plugin's BeforeLoaded,
        /// and loads each non-formulas connection in the order GetConnectionNames returns. Then it
        /// loads formulas, runs each plugin's AfterLoaded, and finally may add a SourceDatabase
        /// field per table.
        /// </summary>
        public void ConnectToMetaData()
        {
            // Clearing touches every collection property, so on the first call this also builds
            // every collection.
            _logger.Info("Clearing collections");
            Databases.Clear();
            DataGroups.Clear();
            Roles.Clear();
            StoredProcedures.Clear();
            Tables.Clear();
            Fields.Clear();
            Joins.Clear();
            ApplicationViews.Clear();
            ApplicationViewFields.Clear();
            JoinTrees.Clear();
            if (_plugins != null)
            {
                // The dictionary is handed to each plugin before BeforeLoaded runs, because the
                // plugin cannot reach it otherwise. An exception from a plugin is logged and
                // rethrown, so the remaining plugins and the load are skipped.
                foreach (var plug in _plugins.DataDictionary.Instances)
                {
                    _logger.InfoFormat("Calling BeforeLoaded method of plugin {0}", plug.Metadata.Name);
                    try
                    {
                        plug.Value.DataDictionary = this;
                        plug.Value.BeforeLoaded();
                        _logger.Info("Plugin BeforeLoaded finished");
                    }
                    catch (Exception e)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", e);
                        throw;
                    }
                }
            }

            // Each connection except the formulas one is loaded into the same collections.
            // Example: names [main, formulas, archive] load main with _firstDatabase true and
            // archive with it false, and the default connection name ends as archive.
            var connNames = Provider.GetConnectionNames();
            _firstDatabase = true;
            // Stays empty when every connection is the formulas connection or there are none, so
            // DefaultConnectionName becomes an empty string.
            var defaultConnName = "";
            foreach (var connName in connNames)
            {
                if (connName != _formulasConnectionName)
                {
                    ConnectToMetaDataDatabase(connName);
                    // Cleared after the first successful load, so only the first connection gets
                    // false as the second LoadCollection argument.
                    _firstDatabase = false;
                    defaultConnName = connName;
                }
            }

            // Resets the default that ConnectToMetaDataDatabase left on the last loaded connection
            // to the same last name, or to empty.
            DefaultConnectionName = defaultConnName;

            // load formulas
            if (_useFormulas)
            {
                // Formulas are read through their own Provider, built from the file that
                // GetFormulasConfigFile picks, instead of through the metadata provider.
                var metaProv = new Provider(GetFormulasConfigFile());
                // The first lookup only checks whether the formulas connection is defined. A using
                // block over a null connection is allowed in C# and simply skips Dispose.
                using (var conn = metaProv.GetConnection(_formulasConnectionName))
                {
                    if (conn == null)
                    {
                        if (_appsettings != null)
                        {
                            // Registers the missing formulas connection in the application
                            // settings and persists them. Without application settings, the
                            // connection is saved straight into the formulas provider's
                            // configuration.
                            _appsettings.ConnectionSettings.Add(new ConnectionSetting(_formulasConnectionName,
                                _formulasConnectionString, _formulasProvider, _projsettings.EncryptConnectionStrings));
                            _appsettings.StoreSettings();
                        }
                        else
                        {
                            metaProv.SaveConnection(_formulasConnectionName, _formulasConnectionString,
                                _formulasProvider, _projsettings.EncryptConnectionStrings);
                        }
                    }
                }

                // A second lookup picks up the connection that may have just been saved. Formulas
                // are skipped silently if it is still null.
                using (var fconn = metaProv.GetConnection(_formulasConnectionName))
                {
                    if (fconn != null)
                    {
                        // The loadingFormulas flag is raised around the load so the field
                        // collection can tell formula rows from ordinary fields. It is lowered
                        // again after the connection is closed.
                        if (Fields is FieldCollection startCollection)
                        {
                            startCollection.loadingFormulas = true;
                        }

                        _logger.Info("Loading formulas");
                        // The count before loading lets the log report only the added fields.
                        // Example: 120 fields before and 135 after logs "15 formulas loaded".
                        var n = Fields.Count;
                        fconn.Open();
                        Fields.CreateTable(fconn);
                        (Fields as FieldCollection).LoadCollection(fconn, false);
                        fconn.Close();
                        _logger.InfoFormat("{0} formulas loaded", Fields.Count - n);

                        if (Fields is FieldCollection endCollection)
                        {
                            endCollection.loadingFormulas = false;
                        }
                    }
                }
            }

            if (_plugins != null)
            {
                // AfterLoaded runs only after the formulas are loaded. Plugin failures are handled
                // the same way as in BeforeLoaded.
                foreach (var plug in _plugins.DataDictionary.Instances)
                {
                    _logger.InfoFormat("Calling AfterLoaded method of plugin {0}", plug.Metadata.Name);
                    try
                    {
                        plug.Value.AfterLoaded();
                        _logger.Info("Plugin AfterLoaded finished");
                    }
                    catch (Exception e)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", e);
                        throw;
                    }
                }
            }

            // With multiple data sources and without tenant support, every table gets a calculated
            // SourceDatabase field. For a table named Orders the field is named
            // Orders.SourceDatabase, and Order 999 places it after the table's usual fields.
            if (_projsettings != null && _projsettings.AllowMultipleDataSources && !_projsettings.SupportTenants)
            {
                foreach (var t in Tables)
                {
                    var f = new CalculatedField(t.Name + ".SourceDatabase")
                    {
                        AllowValues = false, Caption = "Source Database", Expression = "SourceDatabase", Table = t,
                        Order = 999
                    };
                    // The field is only added to the in-memory collection. ConnectToMetaData
                    // itself makes no SaveItem call for it.
                    Fields.Add(f);
                }
            }
        }

        /// <summary>
        /// Loads every collection from one open connection. Referenced items such as databases,
        /// groups and roles load before the tables, fields and views that point to them.
        /// </summary>
        private void LoadCollections(IDbConnection conn)
        {
            _logger.Info("Loading databases");
            (Databases as DatabaseCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} databases loaded", Databases.Count);
            _logger.Info("Loading datagroups");
            (DataGroups as DataGroupCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} datagroups loaded", DataGroups.Count);
            _logger.Info("Loading roles");
            (Roles as MetaDataRoleCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} roles loaded", Roles.Count);
            _logger.Info("Loading stored procedures");
            (StoredProcedures as StoredProcedureCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} stored procedures loaded", StoredProcedures.Count);
            _logger.Info("Loading tables");
            (Tables as TableCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} tables loaded", Tables.Count);
            _logger.Info("Loading fields");
            (Fields as FieldCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} fields loaded", Fields.Count);
            _logger.Info("Loading joins");
            (Joins as JoinCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} joins loaded", Joins.Count);
            _logger.Info("Loading appviews");
            (ApplicationViews as ApplicationViewCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} appviews loaded", ApplicationViews.Count);
            _logger.Info("Loading appview fields");
            (ApplicationViewFields as ApplicationViewFieldCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} appview fields loaded", ApplicationViewFields.Count);
            _logger.Info("Loading jointrees");
            (JoinTrees as JoinTreeCollection).LoadCollection(conn, !_firstDatabase);
            _logger.InfoFormat("{0} jointrees loaded", JoinTrees.Count);

            // Reads each data group's Permissions so its getter runs during loading. The value is
            // not kept.
            foreach (var datagroup in DataGroups)
            {
                var l = datagroup.Permissions;
            }
        }

        /// <summary>
        /// Same as a fresh load: every collection is cleared and refilled, and plugins run again.
        /// </summary>
        public void ReloadDataDictionary()
        {
            _logger.Info("Reloading data dictionary");
            ConnectToMetaData();
        }

        /// <summary>
        /// Runs the synchronous reload on a thread-pool thread. Callers must avoid using the
        /// collections while it clears and refills them.
        /// </summary>
        public Task ReloadDataDictionaryAsync()
        {
            return Task.Run(() => ReloadDataDictionary());
        }

        /// <summary>
        /// Deletes a view after first recursively deleting every view that
        /// GetApplicationViewsInDataGroup returns for it. It then removes every view field that no
        /// remaining view references, not only the fields of this view.
        /// </summary>
        public void DeleteApplicationView(IApplicationView appView)
        {
            foreach (var v in ApplicationViews.GetApplicationViewsInDataGroup(null, appView))
            {
                DeleteApplicationView(v);
            }

            if (_projsettings != null)
            {
                // Clears and stores the project default when it names the deleted view, so the
                // setting never points at a missing view.
                if (_projsettings.DefaultApplicationView == appView.ID.ToString())
                {
                    _projsettings.DefaultApplicationView = "";
                    _projsettings.StoreSettings();
                }
            }

            ApplicationViews.DeleteItem(appView);

            // look for unused fields
            var unusedfields = new List<IApplicationViewField>();
            // Unused fields are gathered first and deleted afterwards so ApplicationViewFields is
            // not changed while it is enumerated. Matching is by ID.
            foreach (var f in ApplicationViewFields)
            {
                var found = false;
                foreach (var v in ApplicationViews)
                {
                    if (v.Fields.Any(x => x.ID == f.ID))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    unusedfields.Add(f);
                }
            }

            foreach (var f in unusedfields.ToArray())
            {
                ApplicationViewFields.DeleteItem(f);
            }
        }

        /// <summary>
        /// Detaches the field from every view that contains it and saves those views before
        /// deleting the field itself.
        /// </summary>
        public void DeleteApplicationViewField(IApplicationViewField field)
        {
            // ToList takes a snapshot, so the SaveItem calls in the loop do not run against a live
            // query.
            var appviews = ApplicationViews.Where(a => a.Fields.Contains(field)).ToList();
            foreach (var av in appviews)
            {
                av.Fields.Remove(field);
                ApplicationViews.SaveItem(av);
            }

            ApplicationViewFields.DeleteItem(field);
        }

        /// <summary>
        /// Cascades the delete through DeleteTable for every table of the database, which also
        /// removes their fields, joins and references, before deleting the database.
        /// </summary>
        public void DeleteDatabase(Database database)
        {
            // Materialised with ToList because DeleteTable removes items from Tables during the
            // loop.
            var ss = Tables.Where(t => t.Database == database).ToList();
            foreach (var s in ss)
            {
                DeleteTable(s);
            }

            Databases.DeleteItem(database);
        }

        /// <summary>
        /// Removes the group from every table and view that lists it, saving each one, and clears
        /// the project default group if it matches. The group itself is deleted last.
        /// </summary>
        public void DeleteDataGroup(DataGroup datagroup)
        {
            var ss = Tables.GetTablesInDataGroup(datagroup, false, false);
            foreach (var s in ss)
            {
                s.DataGroups.Remove(datagroup);
                Tables.SaveItem(s);
            }

            var appviews = ApplicationViews.Where(a => a.DataGroups.Contains(datagroup)).ToList();
            foreach (var av in appviews)
            {
                av.DataGroups.Remove(datagroup);
                ApplicationViews.SaveItem(av);
            }

            if (_projsettings != null)
            {
                if (_projsettings.DefaultDataGroup == datagroup.ID.ToString())
                {
                    _projsettings.DefaultDataGroup = "";
                    _projsettings.StoreSettings();
                }
            }

            DataGroups.DeleteItem(datagroup);
        }

        /// <summary>
        /// Deletes every join that uses the field, then every view field built on it, then the
        /// field. Returns true only when at least one join was deleted.
        /// </summary>
        public bool DeleteField(Field field)
        {
            // delete joins that use the field
            var ret = false;
            // A join matches when any expression pair uses the field as child or parent, or when
            // its ComplexExpression text contains the field name as a plain substring.
            var joins = Joins.Where(j => j.Expressions.Any(e => e.ChildField == field || e.ParentField == field) ||
                                         j.ComplexExpression.Contains(field.Name)).ToList();
            foreach (var join in joins)
            {
                DeleteJoin(join);
                ret = true;
            }

            // delete application view fields
            var appviewfields =
                ApplicationViewFields.Where(f => f.Field == field).ToList();
            foreach (var f in appviewfields)
            {
                // Goes through DeleteApplicationViewField so each affected view is saved without
                // the field before the view field is deleted.
                DeleteApplicationViewField(f);
            }

            Fields.DeleteItem(field);
            return ret;
        }

        /// <summary>
        /// Removes the join from every join tree. A tree whose only join is this one is deleted
        /// entirely instead of being left empty.
        /// </summary>
        public void DeleteJoin(Join join)
        {
            // delete jointree joins and maybe the jointree
            var jointrees = JoinTrees.Where(j => j.Joins.Contains(join)).ToList();
            foreach (var jointree in jointrees)
            {
                if (jointree.Joins.Count == 1)
                {
                    JoinTrees.DeleteItem(jointree);
                    continue;
                }

                jointree.Joins.Remove(join);
                JoinTrees.SaveItem(jointree);
            }

            Joins.DeleteItem(join);
        }

        /// <summary>
        /// Removes the role from each table and field that carries it, matching by ID, and saves
        /// each changed item before deleting the role.
        /// </summary>
        public void DeleteRole(MetaDataRole role)
        {
            // delete roles from tables
            foreach (var t in Tables.GetTablesInRole(role.ID.ToString(), false, false))
            {
                // The instance in t.Roles is looked up by ID because it may be a different object
                // from the role argument.
                var r = t.Roles.Where(r => r.ID == role.ID).FirstOrDefault();
                t.Roles.Remove(r);
                Tables.SaveItem(t);
            }

            // delete roles from fields
            foreach (var f in Fields.Where(f => f.Roles.Where(r => r.ID == role.ID).Any()))
            {
                var r = f.Roles.Where(r => r.ID == role.ID).FirstOrDefault();
                f.Roles.Remove(r);
                Fields.SaveItem(f);
            }

            // delete role from system
            Roles.DeleteItem(role);
        }

        /// <summary>
        /// Tables whose PluginData equals the procedure name lose their plugin binding and are
        /// saved before the procedure is deleted.
        /// </summary>
        public void DeleteStoredProcedure(StoredProcedure sproc)
        {
            foreach (var t in Tables.Where(t => t.PluginData == sproc.Name))
            {
                t.Plugin = "";
                t.PluginData = "";
                Tables.SaveItem(t);
            }

            StoredProcedures.DeleteItem(sproc);
        }

        /// <summary>
        /// Cascades a table delete through its fields, its joins, join trees, data group defaults
        /// and the project default, then deletes the table. Returns true if any join was deleted
        /// along the way.
        /// </summary>
        public bool DeleteTable(Table table)
        {
            var ret = false;

            // delete fields
            var fields = Fields.GetAllFieldsForTable(table);
            foreach (var field in fields)
            {
                var x = DeleteField(field);
                // OR-accumulates the DeleteField results. Example: if one field's delete removed a
                // join, the result is true even when GetJoinsForTable returns no joins.
                ret |= x;
            }

            // delete joins that use the table child
            var joins = Joins.GetJoinsForTable(table);
            foreach (var join in joins)
            {
                DeleteJoin(join);
                ret = true;
            }

            // delete joinstree tables
            foreach (var jointree in JoinTrees.Where(j => j.Tables.Contains(table)).ToList())
            {
                jointree.Tables.Remove(table);
                JoinTrees.SaveItem(jointree);
            }

            // update datagroups
            foreach (var d in DataGroups.Where(d => d.DefaultTable == table.ID))
            {
                // Guid.Empty marks that the group no longer has a default table.
                d.DefaultTable = Guid.Empty;
                DataGroups.SaveItem(d);
            }

            if (_projsettings != null)
            {
                if (_projsettings.DefaultTable == table.ID.ToString())
                {
                    _projsettings.DefaultTable = "";
                    _projsettings.StoreSettings();
                }
            }

            Tables.DeleteItem(table);
            return ret;
        }

        /// <summary>
        /// Writes a full copy of the loaded model into a SQLite file at path. It points every
        /// collection at a temporary provider, creates the tables and saves all items inside one
        /// transaction, then restores the original provider. User-defined formulas are left out
        /// because CreateSQLitePackageForFormulas writes them separately.
        /// </summary>
        public void CreateSQLitePackage(string path)
        {
            // The temporary config file holds only the package connection. It is deleted at the
            // end, and a failure to delete it is ignored.
            var config = Path.ChangeExtension(Path.GetTempFileName(), "config");
            var p = new Provider(config, "package");
            p.SaveConnection("package", "Data Source=" + path, "System.Data.SQLite", false);
            var currentProvider = Provider;
            Provider = p;

            (Databases as DatabaseCollection).Provider = Provider;
            Tables.Provider = Provider;
            Fields.Provider = Provider;
            Joins.Provider = Provider;
            ApplicationViews.Provider = Provider;
            ApplicationViewFields.Provider = Provider;
            DataGroups.Provider = Provider;
            JoinTrees.Provider = Provider;
            Roles.Provider = Provider;
            StoredProcedures.Provider = Provider;

            try
            {
            // The same collection instances are re-saved through the package provider, so their
            // items are written to the new file as they currently are in memory.
            using (var conn = Provider.GetConnection())
            {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    (Databases as DatabaseCollection).CreateTable(conn);
                    foreach (var d in Databases)
                    {
                        Databases.SaveItem(d);
                    }

                    Tables.CreateTable(conn);
                    foreach (var t in Tables)
                    {
                        Tables.SaveItem(t);
                    }

                    Fields.CreateTable(conn);
                    foreach (var f in Fields)
                    {
                        // Skips user-defined formula fields, which belong in the formulas package,
                        // and saves every other field.
                        if (f is CalculatedField cf && cf.UserDefinedFormula)
                        {
                            continue;
                        }

                        Fields.SaveItem(f);
                    }

                    Joins.CreateTable(conn);
                    foreach (var j in Joins)
                    {
                        Joins.SaveItem(j);
                    }

                    ApplicationViews.CreateTable(conn);
                    foreach (var v in ApplicationViews)
                    {
                        ApplicationViews.SaveItem(v);
                    }

                    ApplicationViewFields.CreateTable(conn);
                    foreach (var f in ApplicationViewFields)
                    {
                        ApplicationViewFields.SaveItem(f);
                    }

                    (DataGroups as DataGroupCollection).CreateTable(conn);
                    foreach (var d in DataGroups)
                    {
                        DataGroups.SaveItem(d);
                    }

                    JoinTrees.CreateTable(conn);
                    foreach (var j in JoinTrees)
                    {
                        JoinTrees.SaveItem(j);
                    }

                    Roles.CreateTable(conn);
                    foreach (var r in Roles)
                    {
                        Roles.SaveItem(r);
                    }

                    StoredProcedures.CreateTable(conn);
                    foreach (var s in StoredProcedures)
                    {
                        StoredProcedures.SaveItem(s);
                    }

                    // Nothing is committed unless every collection's tables were created and its
                    // items saved without an exception.
                    tran.Commit();
                }

                conn.Close();
            }
            }
            finally
            {
            // Runs even when packaging fails, so the dictionary never stays pointed at the package
            // file.
            Provider = currentProvider;
            (Databases as DatabaseCollection).Provider = Provider;
            Tables.Provider = Provider;
            Fields.Provider = Provider;
            Joins.Provider = Provider;
            ApplicationViews.Provider = Provider;
            ApplicationViewFields.Provider = Provider;
            DataGroups.Provider = Provider;
            JoinTrees.Provider = Provider;
            Roles.Provider = Provider;
            StoredProcedures.Provider = Provider;
            }
            // Cleanup runs after the provider is restored. Any exception from packaging has
            // already left the method, so the config file is deleted only on success.
            try
            {
                File.Delete(config);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes only the user-defined formula fields into a SQLite file at path. Only Fields is
        /// switched to the temporary provider, which is named after the formulas connection, and
        /// the original provider is restored in the finally block.
        /// </summary>
        public void CreateSQLitePackageForFormulas(string path)
        {
            var config = Path.ChangeExtension(Path.GetTempFileName(), "config");
            var p = new Provider(config, _formulasConnectionName);
            p.SaveConnection(_formulasConnectionName, "Data Source=" + path, "System.Data.SQLite", false);
            var currentProvider = Provider;
            Provider = p;

            // Only the field collection writes here, so it is the only one that needs the
            // temporary provider.
            Fields.Provider = Provider;

            using (var conn = Provider.GetConnection())
            {
                try
                {
                conn.Open();
                using (var tran = conn.BeginTransaction())
                {
                    Fields.CreateTable(conn);
                    foreach (var f in Fields)
                    {
                        // The inverse of the filter in CreateSQLitePackage: here only user-defined
                        // formula fields are saved.
                        if (f is CalculatedField cf && cf.UserDefinedFormula)
                        {
                            Fields.SaveItem(f);
                        }
                    }

                    tran.Commit();
                }
                }
                finally
                {
                // Restoring and removing the config file happen inside the using block, before the
                // package connection is disposed.
                Provider = currentProvider;
                Fields.Provider = Provider;
                try
                {
                    File.Delete(config);
                }
                catch
                {
                }
                }
            }
        }
    }
}
