/*
 * Turns report definitions into SQL through a SQLStatementBuilder, runs the per-table statements
 * against one or more data sources, and finishes the work in memory on ADO.NET DataTables.
 * RetrieveDataForReportAsync drives the main path: plugin hooks, builder conversion, alias
 * assignment, per-source retrieval with optional exclusion matching, merging, group filters,
 * formatting, sorting, column pruning and top-N trimming. When a query is split, per-table results
 * are joined through a CursorManager, and then value converters, calculated fields and leftover
 * filters run. Summary and chart aggregation, filter value lists and cached linked reports reuse
 * the same pipeline.
 */
using System.Collections;
using System.ComponentModel.Composition;
using System.Data;
using System.Text;
using System.Text.Json;
using Flee.PublicTypes;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Library;
using DrasaLio.Plugins;
using DrasaLio.ReportEngine;
using DrasaLio.SQLServices;
using System.Collections.ObjectModel;
using DrasaLio.ConfigurationManager;
using DrasaLio.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Linq;
using DrasaLio.ConnectionManagement;

namespace DrasaLio.DataEngine
{
    /// <summary>
    /// Holds only two pieces of mutable state of its own, the Error text and the linked-report
    /// cache, so each new DataEngine built from the same service provider starts clean.
    /// Value-converter plugins and grouping calculated fields are handed a new instance, while
    /// report engine plugins receive this one, so only the latter share its Error and cache.
    /// </summary>
    public class DataEngine : IDataEngine
    {
        // ReSharper disable once InconsistentNaming
        private const string _resultsetname = "RESULTSET";
        // ReSharper disable once InconsistentNaming
        private const string _sortcolumnsuffix = "_Sort";
        // ReSharper disable once InconsistentNaming
        private const string _displaycolumnsuffix = "_Display";

        // ReSharper disable once InconsistentNaming
        private readonly IContextFactory _evalcontextfactory;
        // ReSharper disable once InconsistentNaming
        private readonly IDataDictionary _datadictionary;
        private readonly IPluginRepository _plugins;
        // ReSharper disable once InconsistentNaming
        private readonly IConnectionManager _connectionmanager;
        // ReSharper disable once InconsistentNaming
        private readonly Localization.ILocalizer _localizer;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;
        private readonly IProjectSettings _projectSettings;
        private readonly IApplicationSettings _applicationSettings;
        private readonly IUserSettingsCollection _users;
        private readonly ISecurity _security;
        private readonly IServiceProvider _services;
        /// <summary>
        /// Linked-report results keyed by the report ID, filled by RetrieveDataForLinkedReport in
        /// caching mode. Entries are only ever added in this class, so a cached table serves every
        /// later call on the same engine instance, each call filtering it in memory.
        /// </summary>
        private readonly Dictionary<Guid, DataTable> _cachedsubreports = new Dictionary<Guid, DataTable>();
        // ***************PUBLIC METHODS***************

        public DataEngine(IServiceProvider services)
        {
            // Kept so that new DataEngine instances can be built for plugins and nested reports,
            // and so the virtual-table path can look up project settings later.
            _services = services;
            //IoC
            _evalcontextfactory = services.GetRequiredService<IContextFactory>();
            _datadictionary = services.GetRequiredService<IDataDictionary>();
            _plugins = services.GetRequiredService<IPluginRepository>();
            _connectionmanager = services.GetRequiredService<IConnectionManager>();

            // The logger and localizer are fetched with GetService and may be null, while the
            // other dependencies use GetRequiredService, which throws when a service is not
            // registered.
            _logger = services.GetService<ILogger<DataEngine>>();

            _projectSettings = services.GetRequiredService<IProjectSettings>();
            _applicationSettings = services.GetRequiredService<IApplicationSettings>();
            _users = services.GetRequiredService<IUserSettingsCollection>();

            // Most error paths below test this for null and fall back to a fixed English message;
            // with a localizer they throw the text of a resource key instead.
            _localizer = services.GetService<Localization.ILocalizer>();
            _security = services.GetRequiredService<ISecurity>();
        }

        /// <summary>
        /// Holds the last failure text from a connection or a caught exception. It is only assigned
        /// when a retrieval fails, so it is meaningful only after a method has returned null.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Builds the statement builder exactly as retrieval would, without exclusion keys, and
        /// returns the joins it chose; no query is run.
        /// </summary>
        public List<Join> GetJoinsForReport(IReport report)
        {
            var builder = ConvertReportToSQLStatementBuilder(report, false, null);
            return builder.GetJoins();
        }

        /// <summary>
        /// Produces the result schema without touching the database. UpdateReportAliases has to run
        /// after the builder is made because it sets each ResultSetFieldName from the builder's
        /// alias list, and those names become the columns. A name shared by two report fields
        /// yields a single column.
        /// </summary>
        public DataTable GetEmptyDataTableForReport(IReport report)
        {
            var builder = ConvertReportToSQLStatementBuilder(report, false, null);
            UpdateReportAliases(report, builder);

            var datatable = new DataTable();
            foreach (var reportfield in GetFieldsCollectionForReport(report))
            {
                if (!datatable.Columns.Contains(reportfield.ResultSetFieldName))
                {
                    datatable.Columns.Add(reportfield.ResultSetFieldName, reportfield.Field.DataType);
                }
            }

            return datatable;
        }

        /// <summary>
        /// For passthrough reports the first stored statement is returned unchanged. Otherwise the
        /// builder yields one statement per table, each rendered without database or schema
        /// prefixes; those flags are set on the builder's own statement objects before ToString.
        /// </summary>
        public ObservableCollection<ITableSQLStatement> GetNativeSQLStatementsForReport(IReport report)
        {
            var sqlstatements = new ObservableCollection<ITableSQLStatement>();
            if (report.Passthrough)
            {
                sqlstatements.Add(report.SQLStatements[0]);
            }
            else
            {
                var builder = ConvertReportToSQLStatementBuilder(report, false, null);
                var results = builder.ToNativeSQLStatement();
                foreach (var table in results.Keys)
                {
                    var statement = new TableSQLStatement { Table = table };
                    results[table].OutputOptions.UseDatabasePrefix = false;
                    results[table].OutputOptions.UseSchemaPrefix = false;
                    statement.SQLStatement = results[table].ToString();
                    sqlstatements.Add(statement);
                }
            }
            return sqlstatements;
        }

        /// <summary>
        /// Returns the SQL used to join per-table results in memory, which exists only when the
        /// builder produced more than one table statement; a single-statement query gives an empty
        /// string.
        /// </summary>
        public string GetJoinSQLStatementForReport(IReport report)
        {
            var builder = ConvertReportToSQLStatementBuilder(report, false, null);
            if (builder.ToNativeSQLStatement().Count > 1)
            {
                return builder.ToJoinSQLStatement().ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// Chooses the value source in a fixed order: a value-converter plugin first, then a
        /// values-method plugin, then the list of data source names for any field whose name
        /// contains .SourceDatabase, and otherwise a distinct query on the field. The work runs on
        /// a thread-pool thread through Task.Run, and plugin or query exceptions surface through
        /// the returned task.
        /// </summary>
        public Task<IList> GetValuesForField(Field field)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(field.ValueConverter))
                {
                    if (string.IsNullOrEmpty(field.ValuesMethod))
                    {
                        return !(field.Name.Contains(".SourceDatabase")) ?
                            GetDistinctValuesForField(field, null) : GetValuesForSourceDatabase();
                    }
                    return GetValuesForValuesMethod(field);
                }
                return GetValuesForValueConverter(field, null, null);
            });
        }

        /// <summary>
        /// Same order as the unfiltered overload. The condition is applied only to the distinct
        /// query and to a converter plugin that is not list-type; values-method plugins and the
        /// data source list ignore it.
        /// </summary>
        public Task<IList> GetValuesForField(Field field, IFilterCondition condition)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(field.ValueConverter))
                {
                    if (string.IsNullOrEmpty(field.ValuesMethod))
                    {
                        return !(field.Name.Contains(".SourceDatabase")) ?
                            GetDistinctValuesForField(field, condition) : GetValuesForSourceDatabase();
                    }
                    return GetValuesForValuesMethod(field);
                }
                return GetValuesForValueConverter(field, condition, null);
            });
        }

        /// <summary>
        /// Finds the converter plugin by metadata name and prepares a fresh export with the field,
        /// the report, an alias map of each involved field to its own FieldName, a new engine and
        /// the current data source name. A list-type plugin supplies the values itself; otherwise
        /// they come from GetDistinctValuesForField with the given condition. Both callers here
        /// pass a null report.
        /// </summary>
        private IList GetValuesForValueConverter(Field field, IFilterCondition condition, IReport report)
        {
            IList valuelist = null;
            _logger.InfoFormat("Finding value converter {0} of field {1}", field.ValueConverter, field.Name);
            // SingleOrDefault throws InvalidOperationException when two converter plugins share a
            // name, and yields null when none matches, which becomes a MissingMethodException
            // below.
            var plugin = _plugins.ValueConverters.FactoryInstances.Where(x => x.Metadata.Name == field.ValueConverter).SingleOrDefault();
            if (plugin == null)
            {
                _logger.ErrorFormat("Plugin {0} was not found", field.ValueConverter);
                if (_localizer == null)
                {
                    throw new MissingMethodException("A plugin necessary for this operation was not found.");
                }
                throw new MissingMethodException(_localizer.LanguageResources["PLUGIN_NOT_FOUND_ERROR"]);
            }
            var instance = plugin.CreateExport();
            instance.Value.Field = field;
            instance.Value.Report = report;
            // Dictionary.Add throws ArgumentException if the same involved field appears twice in
            // FieldList.
            var aliaslist = new Dictionary<Field, string>();
            foreach (var realfield in field.FieldList)
            {
                aliaslist.Add(realfield, realfield.FieldName);
            }
            instance.Value.AliasList = aliaslist;
            // The plugin gets a new engine, so its Error and linked-report cache are separate from
            // this one.
            instance.Value.DataEngine = new DataEngine(_services);
            instance.Value.DatasourceName = _connectionmanager.DataSources.CurrentDatasource.Name;
            _logger.InfoFormat("Calling IsListType method of plugin {0}", plugin.Metadata.Name);
            try
            {
                // Plugin exceptions are logged and rethrown with a bare throw, which keeps the
                // original stack trace.
                if (instance.Value.IsListType())
                {
                    _logger.InfoFormat("Calling GetConvertedValuesList method of plugin {0}", plugin.Metadata.Name);
                    valuelist = instance.Value.GetConvertedValuesList();
                    _logger.InfoFormat("Plugin GetConvertedValuesList returned {0} items", valuelist.Count);
                }
                else
                {
                    valuelist = GetDistinctValuesForField(field, condition);
                }

            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                throw;
            }
            return valuelist;
        }

        /// <summary>
        /// Looks up the plugin named by ValuesMethod and copies whatever its GetValues enumerates
        /// into an ArrayList, in enumeration order. A missing plugin raises MissingMethodException;
        /// plugin exceptions are logged and rethrown.
        /// </summary>
        private IList GetValuesForValuesMethod(Field field)
        {
            _logger.InfoFormat("Finding value converter {0} of field {1}", field.ValueConverter, field.Name);
            var plugin = _plugins.ValuesMethods.GetPluginByName(field.ValuesMethod);
            if (plugin == null)
            {
                _logger.ErrorFormat("Plugin {0} was not found", field.ValuesMethod);
                if (_localizer == null)
                {
                    throw new MissingMethodException("A plugin necessary for this operation was not found.");
                }
                throw new MissingMethodException(_localizer.LanguageResources["PLUGIN_NOT_FOUND_ERROR"]);
            }

            var valuelist = new ArrayList();
            _logger.InfoFormat("Calling GetValues method of plugin {0}", plugin.Metadata.Name);
            try
            {
                foreach (var value in plugin.Value.GetValues())
                {
                    valuelist.Add(value);
                }
                _logger.InfoFormat("Plugin GetValues method returned {0} items", valuelist.Count);
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                throw;
            }
            return valuelist;
        }

        /// <summary>
        /// Returns the names of all configured data sources in the collection's order, used as the
        /// value list for SourceDatabase fields.
        /// </summary>
        private IList GetValuesForSourceDatabase()
        {
            IList valuelist = new ArrayList();
            foreach (var datasource in _connectionmanager.DataSources)
            {
                valuelist.Add(datasource.Name);
            }
            return valuelist;
        }

        /// <summary>
        /// Runs a one-field temporary quick report with distinct forced on, so the full retrieval
        /// pipeline, including report engine plugin hooks, produces the list. The call blocks on
        /// Result. A null result, from a plugin veto or a failed data source, yields an empty list
        /// rather than an error.
        /// </summary>
        private IList GetDistinctValuesForField(Field field, IFilterCondition condition)
        {
            var report = CreateTempQuickReport();
            report.AddDistinct = AddDistinctType.Always;
            var qfield = new QuickReportField(field);
            // Sort order 1 makes this field the only sort key, so the values come back ordered by
            // it.
            qfield.SortOrder = 1;
            report.Fields.Add(qfield);
            if (condition != null)
            {
                report.FilterConditions.Add(condition);
            }
            var results = RetrieveDataForReportAsync(report).Result;
            var valuelist = new ArrayList();
            if (results != null)
            {
                foreach (DataRow row in results.Rows)
                {
                    // The column name is read from the report field after retrieval because
                    // UpdateReportAliases sets ResultSetFieldName during the run.
                    valuelist.Add(row[report.Fields[0].ResultSetFieldName]);
                }
            }

            return valuelist;
        }

        /// <summary>
        /// Resolves the IDs through the data dictionary; Guid.Parse throws FormatException on a
        /// malformed ID. A special case covers exactly two fields where the first has a value
        /// converter whose PluginData contains that field's own ID: the first field is swapped for
        /// the join key on the other side of the join linking the two tables, so the query returns
        /// raw keys beside the value field. Such a join has to exist in the data dictionary.
        /// </summary>
        public async Task<DataTable> RetrieveDataForFieldsAsync(List<string> fieldIDs, string datasource)
        {
            var report = CreateTempQuickReport();
            report.Name = "Retrieve field data";
            var fields = fieldIDs.Select(x => Guid.Parse(x)).Select(x => _datadictionary.Fields[x]).ToArray();
            if (fields != null && fields.Count() == 2 && !string.IsNullOrEmpty(fields[0].ValueConverter))
            {
                if (fields[0].PluginData.Contains(fields[0].ID.ToString()))
                {
                    var conditionfield = fields[0];
                    var valuefield = fields[1];
                    var ctable = conditionfield.Table;
                    var ptable = valuefield.Table;
                    var joinids = new List<Guid> { ctable.ID, ptable.ID };
                    Join join = _datadictionary.Joins.Where(x => joinids.Contains(x.ParentTableID) && joinids.Contains(x.ChildTableID)).FirstOrDefault();
                    // If the join's first child field is the condition field, the first parent
                    // field is taken, otherwise the first child field. Only the first field pair
                    // of the join is considered, and the ID strings are compared ignoring case.
                    var keyField = join.ChildFields[0].ToUpper() == conditionfield.ID.ToString().ToUpper() ? join.ParentFields[0] : join.ChildFields[0];
                    return await RetrieveDataForFieldsWithLimitWithReport(new List<string>() { keyField, valuefield.ID.ToString() }, datasource, 0, report);
                }
            }
            return await RetrieveDataForFieldsWithLimitWithReport(fieldIDs, datasource, 0, report);
        }

        /// <summary>
        /// Synchronous wrapper that blocks on the task; a failure arrives wrapped in
        /// AggregateException.
        /// </summary>
        public DataTable RetrieveDataForFields(List<string> fieldIDs, string datasource)
        {
            return RetrieveDataForFieldsAsync(fieldIDs, datasource).Result;
        }

        /// <summary>
        /// Like RetrieveDataForFieldsAsync but without the converter key swap, and with an optional
        /// row limit.
        /// </summary>
        public async Task<DataTable> RetrieveDataForFieldsWithLimitAsync(List<string> fieldIDs, string datasource, int recordstoretrieve)
        {
            var report = CreateTempQuickReport();
            report.Name = "Retrieve field data";
            return await RetrieveDataForFieldsWithLimitWithReport(fieldIDs, datasource, recordstoretrieve, report);
        }

        public DataTable RetrieveDataForFieldsWithLimit(List<string> fieldIDs, string datasource, int recordstoretrieve)
        {
            return RetrieveDataForFieldsWithLimitAsync(fieldIDs, datasource, recordstoretrieve).Result;
        }

        /// <summary>
        /// Builds the statement directly from field IDs instead of going through
        /// ConvertReportToSQLStatementBuilder, so no report filters, sorts, exclusions or report
        /// engine plugin hooks apply; value converters and calculated fields still run inside
        /// PrepareDataTable. Each field is added both to the temporary report and to the builder
        /// without aggregation.
        /// </summary>
        private async Task<DataTable> RetrieveDataForFieldsWithLimitWithReport(List<string> fieldIDs, string datasource, int recordstoretrieve, IReport report)
        {
            var builder = new SQLStatementBuilder(_datadictionary,_projectSettings.DefaultHowToFilterUnfavoredTable);
            foreach (var fieldID in fieldIDs)
            {
                var field = _datadictionary.Fields[Guid.Parse(fieldID)];
                report.AddField(field);
                builder.AddField(field, AggregateFunctionType.NONE);
            }

            // A positive limit orders by the first field ascending and adds a TOP clause by count,
            // so the first N values are predictable; zero or a negative value adds neither an
            // ORDER BY nor a TOP here.
            if (recordstoretrieve > 0)
            {
                builder.AddOrderByField(_datadictionary.Fields[Guid.Parse(fieldIDs[0])], OrderType.ASC);
                builder.AddTopClause(false, recordstoretrieve);
            }
            return await PrepareDataTable(builder, datasource, report, CancellationToken.None);
        }

        /// <summary>
        /// Runs raw SQL text against the database with the lowest Order value in the data
        /// dictionary, taking the first on ties, within the named data source. Min throws
        /// InvalidOperationException when no databases are defined. A null result copies the
        /// connection's error into Error; any exception during execution is stored in Error and
        /// null is returned.
        /// </summary>
        public DataTable RetrieveDataForSQLStatement(string SQLStatement, object[] parameters, string datasourcename)
        {
            var datasource = _connectionmanager.DataSources[datasourcename];
            var order = _datadictionary.Databases.Min(d => d.Order);
            var connection = datasource[_datadictionary.Databases.Where(d => d.Order == order).FirstOrDefault()].CreateConnection();
            DataTable results = null;
            try
            {
                results = connection.ExecuteSQLStatementAsync(SQLStatement, parameters, "Table", null).Result;
                if (results == null)
                {
                    Error = connection.Error;
                }
            }
            catch (Exception ex)
            {
                Error = ex.ToString();
            }
            return results;
        }

        /// <summary>
        /// Executes a prebuilt statement object against a specific database; sql has to be a
        /// SQLStatement for the cast to succeed. The parameters are appended to the statement's own
        /// ManualParameters, so the passed object is changed, and a ShareConnection database makes
        /// the statement carry database prefixes. Failures are reported through Error and a null
        /// return, as in the text overload.
        /// </summary>
        public DataTable RetrieveDataForSQLStatement(object sql, object[] parameters, string datasourcename, Database database)
        {
            var connection = _connectionmanager.DataSources[datasourcename][database].CreateConnection();
            SQLStatement sqlStatement = (sql as SQLStatement);
            sqlStatement.OutputOptions.ManualParameters.AddRange(parameters);
            if(database.ConnectionType == ConnectionTypes.ShareConnection)
            {
                sqlStatement.NeedDatabasePrefix = true;
            }
            
            DataTable dt = null;
            try
            {
                dt = connection.ExecuteSQLStatementAsync(sqlStatement, "Table", null).Result;
                if (dt == null)
                {
                    Error = connection.Error;
                }
            }
            catch (Exception ex)
            {
                Error = ex.ToString();
            }
            return dt;
        }

        /// <summary>
        /// Main retrieval path, in this order: validation, BeforeDataRetrieved hooks, exclusion key
        /// discovery, builder conversion, alias assignment, per-source retrieval and merge, group
        /// filters, group formatting, sorting, column pruning, post-processing, top-N and
        /// AfterDataRetrieved hooks. Later steps find columns by ResultSetFieldName, which only
        /// exists after UpdateReportAliases. Returns null when a plugin vetoes or every data source
        /// fails; cancellation is checked between steps, not inside the synchronous in-memory work.
        /// </summary>
        public async Task<DataTable> RetrieveDataForReportAsync(IReport report, CancellationToken ct = default)
        {
            ValidateReport(report);
            DataTable resultset = null;
            var diagnostics = new Library.Diagnostics();
            diagnostics.Start();
            

            _logger.InfoFormat("Data retrieval started for report {0}", report.Name);
            // Each report engine plugin may veto retrieval by returning false; the loop stops
            // there and null is returned, so later plugins are not called. Plugin exceptions are
            // logged and rethrown.
            if (_plugins != null)
            {
                foreach (var plugin in _plugins.ReportEngine.Instances)
                {
                    _logger.InfoFormat("Calling BeforeDataRetrieved method of plugin {0}", plugin.Metadata.Name);
                    try
                    {
                        var retval = plugin.Value.BeforeDataRetrieved(report, this);
                        _logger.InfoFormat("Plugin BeforeDataRetrieved returned {0}", retval);
                        if (!retval)
                        {
                            return resultset;
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                        throw;
                    }
                }
            }
            ct.ThrowIfCancellationRequested();

            // Filled only when exclude conditions exist. The parent keys are passed as extra
            // builder fields so the main query returns the join columns needed to match rows
            // against the exclusion query.
            List<Field> parentkeys = new List<Field>();
            List<Field> childkeys = new List<Field>();
            if (report.ExcludeConditions != null && report.ExcludeConditions.Count > 0)
            {
                // The exclusion table defaults to the table of the first report field, and the key
                // path runs between it and the first exclude condition's table; the report keeps
                // this default afterwards.
                report.ExclusionTable ??= report.GetFields()[0].Field.Table;
                _logger.InfoFormat("Setting exclusion table for report {0} to {1}", report.Name, report.ExclusionTable.Name);
                FillKeyCollections(report.ExcludeConditions[0].Field.Table, report.ExclusionTable, parentkeys, childkeys);
            }

            var builder = ConvertReportToSQLStatementBuilder(report, false, parentkeys);
            ct.ThrowIfCancellationRequested();
            // Must follow the builder conversion: it copies the builder's aliases, with delimiters
            // removed, into every ResultSetFieldName that the rest of this method uses to find
            // columns.
            UpdateReportAliases(report, builder);

            // With no data sources listed, the current data source is used, or the report tenant's
            // data source when tenants are enabled and the report has one. The name is added to
            // report.DataSources, so the report is changed and a later run takes the multi-source
            // branch with that single entry.
            if (report.DataSources.Count == 0)
            {
                var datasource = _connectionmanager.DataSources.CurrentDatasource.Name;
                if (_projectSettings != null && _projectSettings.SupportTenants)
                {
                    if (report.Tenant != null)
                    {
                        datasource = report.Tenant.DataSource;
                    }
                }
                _logger.InfoFormat("Report {0} has no data sources specified. Using current datasource {1}", report.Name, datasource);
                report.DataSources.Add(datasource);
                resultset = await RetrieveDataForDataSourceAsync(report, datasource, builder, parentkeys, childkeys, ct);
            }
            else
            {
                _logger.InfoFormat("Report {0} has data sources {1}", report.Name, report.DataSources.Aggregate(string.Empty, (datasources, datasource) => datasources + " " + datasource));
                List<DataTable> tablestomerge = new List<DataTable>();
                // All source queries start before any is awaited, so they run concurrently and
                // share one builder. A repeated data source name makes Dictionary.Add throw
                // ArgumentException.
                Dictionary<string, Task<DataTable>> tasklist = new Dictionary<string, Task<DataTable>>();
                foreach (var datasource in report.DataSources)
                {
                    var task = RetrieveDataForDataSourceAsync(report, datasource, builder, parentkeys, childkeys, ct);
                    tasklist.Add(datasource, task);
                }

                // Results are awaited in the report's listed order, which is also the row order
                // after merging. A source that returns null is logged and skipped, so its rows are
                // missing rather than the whole report failing.
                foreach (var datasource in report.DataSources) 
                { 
                    var results = await tasklist[datasource];
                    if (results != null)
                    {
                        _logger.InfoFormat("Report {0} had {1} records in datasource {2}", report.Name, results.Rows.Count, datasource);
                        tablestomerge.Add(results);
                    }
                    else
                    {
                        _logger.InfoFormat("Report {0} encountered a problem retrieving records from datasource {1}", report.Name, datasource);
                    }
                }

                // When every source failed, tablestomerge is empty and resultset stays null, which
                // is returned just below.
                if (tablestomerge.Count > 0)
                {
                    ct.ThrowIfCancellationRequested();
                    resultset = MergeDataTables(tablestomerge);
                }
            }

            if (resultset == null)
            {
                return null;
            }

            // Group filters run on the merged detail rows, before formatting adds any columns.
            if (report.GroupFilterConditions.Count > 0)
            {
                ct.ThrowIfCancellationRequested();
                resultset = ApplyGroupFilter(resultset, report);
            }

            // Formats grouped fields without renaming columns: for DateTime or display-expression
            // fields this adds a string X_Sort companion, so the sort below follows the sortable
            // value rather than formatted text. The extra formatted and sort columns are dropped
            // by column pruning unless a conditional format mentions them.
            var formatcolumns = report.GetFields().Where(x => x.Group > 0).ToList();
            ct.ThrowIfCancellationRequested();
            ApplyFieldFormatsToDataTable(resultset, report, formatcolumns, false);

            resultset = SortSummaryDataTable(report, resultset);
            
            ct.ThrowIfCancellationRequested();
            // Pruning comes after sorting because the sort relies on companion sort columns that
            // pruning removes.
            resultset = RemoveUnrequestedColumnsAndDistinct(report, builder, resultset);
            
            ct.ThrowIfCancellationRequested();
            PerformDataTablePostProcessing(report, resultset);
            // Top-N is applied in memory even when SQL already had a TOP clause, because results
            // merged from several sources can exceed it: with TOP 10 and two sources, up to 20
            // rows are merged and trimmed back to 10 here.
            resultset = ApplyTop(report, resultset);
            resultset.TableName = _resultsetname;

            ct.ThrowIfCancellationRequested();
            if (_plugins != null)
            {
                foreach (var plugin in _plugins.ReportEngine.Instances)
                {
                    _logger.InfoFormat("Calling AfterDataRetrieved method of plugin {0}", plugin.Metadata.Name);
                    try
                    {
                        // ResultSet is set before every plugin call so each plugin sees the table
                        // as it stands; a false return discards the result and returns null
                        // without calling later plugins.
                        report.ResultSet = resultset;
                        var retval = plugin.Value.AfterDataRetrieved(report, this);
                        _logger.InfoFormat("Plugin AfterDataRetrieved returned {0}", retval);
                        if (!retval)
                        {
                            resultset = null;
                            return resultset;
                        }

                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                        throw;
                    }
                }
            }

            ct.ThrowIfCancellationRequested();
            diagnostics.End();
            _logger.InfoFormat("Data retrieval finished for report {0}. {1} records were retrieved in {2}", report.Name, resultset.Rows.Count, diagnostics.ElapsedTime);
            return resultset;
        }

        /// <summary>
        /// Retrieves one data source's rows through PrepareDataTable and, when exclude conditions
        /// produced join keys, removes the rows that match the exclusion query. A null main result
        /// is passed straight back so the caller can skip this source.
        /// </summary>
        private async Task<DataTable> RetrieveDataForDataSourceAsync(IReport report, String datasource, SQLStatementBuilder builder, List<Field> parentkeys, List<Field> childkeys, CancellationToken ct)
        {
            
            
            var resulttable = await PrepareDataTable(builder, datasource, report, ct);
            if (resulttable == null)
            {
                return null;
            }
            // without keys (an exclusion FillKeyCollections does not support) no row can be matched, so none is excluded
            if (report.ExcludeConditions != null && report.ExcludeConditions.Count > 0 && parentkeys.Count > 0)
            {
                // The exclusion query is built from the same report but with ExcludeConditions as
                // its WHERE clause, no TOP clause, and the child keys added as fields, so its rows
                // carry the key values to match against.
                var excludebuilder = ConvertReportToSQLStatementBuilder(report, true, childkeys);
                var excludetable = await PrepareDataTable(excludebuilder, datasource, report, ct);
                // Each key list is mapped to column names through its own builder's alias list,
                // since the two queries are built separately.
                var parentkeylist = parentkeys.Select(x => builder.AliasList[x]).ToList();
                var childkeylist = childkeys.Select(x => excludebuilder.AliasList[x]).ToList();
                _logger.InfoFormat("Applying exclusion filter for report {0} and datasource {1}", report.Name, datasource);
                var parentkeysstring = parentkeylist.Aggregate(string.Empty, (keys, key) => keys + " " + key);
                var childkeysstring = childkeylist.Aggregate(string.Empty, (keys, key) => keys + " " + key);
                _logger.InfoFormat("Excluding {0} records on columns {1} and {2}", excludetable.Rows.Count, parentkeysstring, childkeysstring);
                resulttable = ApplyExcludeFilter(resulttable, excludetable, parentkeylist, childkeylist);
            }
            return resulttable;
        }

        /// <summary>
        /// Produces one data source's table from the builder. With no native statement, a
        /// one-column, one-row placeholder stands in so calculated fields and display expressions
        /// are still evaluated once. Otherwise per-table results are fetched and, when split,
        /// joined in memory. Converters run before calculated fields so expressions see converted
        /// values, and leftover filters run last so they can test converted and calculated columns.
        /// </summary>
        private async Task<DataTable> PrepareDataTable(SQLStatementBuilder builder, string datasource, IReport report, CancellationToken ct)
        {
            DataTable resulttable;
            if (builder.ToNativeSQLStatement() == null)
            {
                resulttable = new DataTable();
                resulttable.Columns.Add("temp");
                resulttable.Rows.Add("");
                _logger.InfoFormat("Report {0} contained no database fields, so returning an empty data table", report.Name);
            }
            else
            {
                // Only logs the reasons for a split; whether tables are joined in memory depends
                // on how many statements come back.
                if (builder.SplittingQuery())
                {
                    _logger.InfoFormat("Splitting Query: CalcFieldsInJoin = {0} FilterOnCalculatedField = {1} HasVirtualTable = {2} QueryPerformsJoins = {3} QueryHasMultipleDatabases = {4}", 
                        builder.CalcFieldsInJoin, builder.FilterOnCalculatedField, builder.HasVirtualTable, builder.QueryPerformsJoins, builder.QueryHasMultipleDatabases());
                }
                // A null from any table query aborts this data source with null.
                var resulttables = await GetResultTablesAsync(builder.ToNativeSQLStatement(), builder, datasource, report, ct);
                if (resulttables == null)
                {
                    return null;
                }
                // With several tables, calculated fields used in join conditions are computed per
                // table first, so the in-memory join finds those columns filled.
                if (resulttables.Count > 1)
                {
                    ResolveCalculatedFieldsInJoin(builder, resulttables, datasource, report);
                    resulttable = JoinSplitTables(builder, resulttables, report);
                }
                else
                {
                    resulttable = resulttables[resulttables.Keys.First()];
                }
            }
            ApplyValueConverters(builder, resulttable, datasource, report);
            ResolveRemainingCalculatedFields(builder, resulttable, datasource, report);
            // Filters the builder could not express in SQL come back in DataTable expression
            // syntax and are applied in memory; an empty string means nothing is left to filter.
            var datatablefilter = builder.ConvertRemainingFiltersToDataTableSyntax();
            if (!string.IsNullOrEmpty(datatablefilter))
            {
                _logger.InfoFormat("Applying remaining filter conditions for report {0} and datasource {1} to data table with filter {2}", report.Name, datasource, datatablefilter);
            }
            return ResolveDataTableFilters(resulttable, datatablefilter);
        }

        /// <summary>
        /// Starts one query per table before awaiting any, so tables load concurrently, then awaits
        /// them in dictionary order. The first null result returns null for the whole set; tasks
        /// still running are not cancelled here. Each table's column types are corrected against
        /// the builder's field types before it is stored.
        /// </summary>
        private async Task<Dictionary<Table, DataTable>> GetResultTablesAsync(Dictionary<Table, SQLStatement> sqlstatements, SQLStatementBuilder builder, string datasource, IReport report, CancellationToken ct)
        {
            var resulttables = new Dictionary<Table, DataTable>();
            Dictionary<Table, Task<DataTable>> tasklist = new Dictionary<Table, Task<DataTable>>();
            foreach (var sqlstatement in sqlstatements)
            {
                if (sqlstatements.Count == 1)
                {
                    _logger.InfoFormat("Retrieving data for report {0} and datasource {1} with SQL {2}", report.Name, datasource, sqlstatement.Value.ToString());
                }
                else
                {
                    _logger.InfoFormat("Retrieving data for table {0} and datasource {1} with SQL {2}", sqlstatement.Key.Name, datasource, sqlstatement.Value.ToString());
                }
                var sql = sqlstatement.Value;
                var table = sqlstatement.Key;
                Task<DataTable> task = RetrieveDataForNativeQuery(table, sql, builder, datasource, report, ct);
                tasklist.Add(sqlstatement.Key, task);
            }

            foreach (var sqlstatement in sqlstatements)
            {         
                var resultset = await tasklist[sqlstatement.Key];
                if (resultset == null)
                {
                    return null;
                }
                FixResultSetDataTypes(resultset, builder);
                resulttables.Add(sqlstatement.Key, resultset);
                if (sqlstatements.Count == 1)
                {
                    _logger.InfoFormat("Finished retrieving data for report {0} and datasource {1}. {2} records returned", report.Name, datasource, resultset.Rows.Count);
                }
                else
                {
                    _logger.InfoFormat("Retrieving data for table {0} and datasource {1}. {2} records returned", sqlstatement.Key.Name, datasource, resultset.Rows.Count);
                }
            }
            return resulttables;
        }

        //Fix for data sources that blindly convert to type string - we use our type converters to try and convert appropriately (i.e. Sybase)
        private void FixResultSetDataTypes(DataTable resultset, SQLStatementBuilder builder)
        {
            // A snapshot of the columns is iterated so the loop is unaffected if a conversion
            // alters the table's column collection.
            var columnlist = new List<DataColumn>(resultset.Columns.Cast<DataColumn>());
            foreach (var col in columnlist)
            {

                // Only columns that match a builder alias are checked; the placeholder and any
                // other columns keep their types.
                if (builder.AliasList.ContainsValue(col.ColumnName))
                {
                    // SingleOrDefault throws InvalidOperationException if two fields map to the
                    // same alias, so aliases must be unique within a builder.
                    var expectedtype = builder.AliasList.Where(x => x.Value == col.ColumnName).SingleOrDefault().Key.DataType;
                    var currenttype = col.DataType;
                    List<Type> numerictypes = new List<Type> { typeof(Int16), typeof(Int32), typeof(Int64) };
                    // For example an Int32 field returned as Int64 keeps Int64, while an Int32
                    // field returned as String is converted.
                    if (numerictypes.Contains(expectedtype) && numerictypes.Contains(currenttype))
                    {
                        //don't try and change type with int datatypes - this can result in values out of range
                    }
                    else
                    {
                        // A failed conversion is logged and not rethrown, leaving the column in
                        // its retrieved type.
                        if (expectedtype != currenttype)
                        {
                            _logger.InfoFormat("The field {0} with expected type {1} was retrieved as {2}. Attempting conversion...", col.ColumnName, expectedtype, currenttype);
                            try
                            {
                                DataFunctions.ConvertColumnType(resultset, col.ColumnName, expectedtype);

                            }
                            catch (Exception ex)
                            {
                                _logger.Error("An error occurred while trying to convert the column.", ex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads each per-table result into the cursor manager under its table Name, then runs the
        /// builder's join statement over them; the using block disposes the cursor manager once the
        /// joined table is produced.
        /// </summary>
        private DataTable JoinSplitTables(SQLStatementBuilder builder, Dictionary<Table, DataTable> resulttables, IReport report)
        {
            using (var cursormanager = new CursorManager(_projectSettings, _applicationSettings))
            {
                Library.Diagnostics diag = new Library.Diagnostics();
                _logger.InfoFormat("Query was split for report {0}, joining tables in memory", report.Name);
                diag.Start();

                foreach (var key in resulttables.Keys)
                {
                    cursormanager.CreateCursor(resulttables[key], key.Name);
                }

                var joinsql = builder.ToJoinSQLStatement();
                _logger.InfoFormat("Joining tables for report {0} with SQL {1}", report.Name, joinsql.ToString());
                var resultset = cursormanager.ExecuteSQLStatement(joinsql);
                diag.End();
                _logger.InfoFormat("Tables joined for report {0} resulting in {1} records in {2}", report.Name, resultset.Rows.Count, diag.ElapsedTime);
                return resultset;
            }
        }

        /// <summary>
        /// Summary quick reports and charts pass through because CreateSummaryDataForReport and
        /// CreateSummaryDataForChart trim summary rows instead. A Percent option takes rows times
        /// 0.01 times the value, rounded by Convert.ToInt32: 250 rows at 10 percent give 25. A
        /// count above the row count keeps every row. Otherwise the result is a new table with the
        /// same schema.
        /// </summary>
        private static DataTable ApplyTop(IReport report, DataTable table)
        {
            if ((report is QuickReport && (report as QuickReport).Summary) || report is ChartReport)
            {
                return table;
            }

            var newrowcount = table.Rows.Count;
            if (report.TopOptions.Type != TopTypes.None)
            {
                newrowcount = report.TopOptions.Type == TopTypes.Count ? report.TopOptions.Value : Convert.ToInt32((table.Rows.Count * 0.01) * report.TopOptions.Value);
            }

            DataTable newtable = table.Clone();
            foreach (var row in table.Rows.Cast<DataRow>().Take(newrowcount))
            {
                newtable.ImportRow(row);
            }
            return newtable;
        }

        /// <summary>
        /// Evaluates only calculated fields that take part in the join, each against the result
        /// table of its own table, before the tables are joined.
        /// </summary>
        private void ResolveCalculatedFieldsInJoin(SQLStatementBuilder builder, Dictionary<Table, DataTable> resulttables, string datasource, IReport report)
        {
            foreach (var field in builder.GetFieldsInvolvedInJoin())
            {
                if (field.ExpressionType() == ExpressionTypes.Expression)
                {
                    ResolveCalculatedField(field.ToCalculatedField(), resulttables[field.Table], builder, datasource, report);
                }
            }
        }

        /// <summary>
        /// Runs in three stages. Grouping calculated fields first receive filter values from the
        /// report, then each is resolved by a sub-report. Next, ordinary expression fields without
        /// a value converter are evaluated, least nested first, skipping any whose column already
        /// exists. Last, display expressions are evaluated for every report field that has one;
        /// their failures are logged and do not stop the report.
        /// </summary>
        private void ResolveRemainingCalculatedFields(SQLStatementBuilder builder, DataTable table, string datasource, IReport report)
        {
            foreach (var groupfield in builder.GroupingCalculatedFields)
            {
                _logger.InfoFormat("Resolving group calculated field {0} for report {1} and datasource {2}", groupfield.Name, report.Name, datasource);
                //Setting any runtime conditions to sentinal value
                foreach (var runtimecondition in groupfield.FilterConditions.Where(x => x.AskAtRuntime))
                {
                    var parametersforcondition = report.Parameters.Where(x => x.Name.Contains(runtimecondition.ID.ToString())).ToList();
                    // Values are copied by position from parameters whose name contains the
                    // condition ID: the first match fills Values[0], the second Values[1], and so
                    // on, so the condition needs at least as many values as matching parameters.
                    for (int i = 0; i < parametersforcondition.Count; i++)
                    {
                        runtimecondition.Values[i].Value = parametersforcondition[i].Value;
                    }
                }
                foreach (var usercondition in groupfield.FilterConditions.Where(x => !x.AskAtRuntime))
                {
                    // A fixed condition takes the current evaluated values of the report filter
                    // with the same field ID and operator name, so the sub-report follows the
                    // user's filter; without a match its own values stay.
                    var matchcondition = report.FilterConditions.Where(x => x.Field.ID == usercondition.Field.ID && x.Operator.Name == usercondition.Operator.Name).FirstOrDefault();
                    if (matchcondition != null)
                    {
                        usercondition.Values.Clear();
                        foreach (var value in matchcondition.Values)
                        {
                            usercondition.Values.Add(value.EvaluatedValue);
                        }
                    }
                }

                ResolveGroupingCalculatedField(groupfield, table, builder, datasource);
            }

            // Sorting by nesting depth lets a field that uses another calculated field be
            // evaluated after it: if C uses A, and A uses only plain fields, A has depth 1 and C
            // depth 2, so A's column is filled first. Fields with a value converter are left out
            // because ApplyValueConverter already filled their columns.
            List<Field> sortedNestedExpressions = builder.FieldList.Where(x => x.ExpressionType() == ExpressionTypes.Expression && string.IsNullOrEmpty(x.ValueConverter)).OrderBy(y => CalculateNestedExpressionDepth(y.ToCalculatedField())).ToList();
            foreach (var field in sortedNestedExpressions)
            {
                // Columns already present, such as those computed before an in-memory join, are
                // not evaluated again.
                if (!table.Columns.Contains(builder.AliasList[field]))
                {
                    _logger.InfoFormat("Resolving calculated field {0} for report {1} and datasource {2}", field.Name, report.Name, datasource);
                    ResolveCalculatedField(field.ToCalculatedField(), table, builder, datasource, report);
                }
            }

            var displayfields = report.GetFields().Where(x => !string.IsNullOrEmpty(x.DisplayExpression));
            foreach (var field in displayfields)
            {
                try
                {
                    ResolveDisplayExpression(field, table, builder, datasource, report);
                }
                catch(Exception ex)
                {
                    _logger.Error("An error occurred while resolving a display expression for field " + field.Field.FieldName, ex);
                }
            }

        }

        /// <summary>
        /// For each builder field, any involved fields of an expression that have converters are
        /// converted first, then the field's own converter runs. ApplyValueConverter returns early
        /// for a column it has already handled, so a field reached both ways is converted once.
        /// </summary>
        private void ApplyValueConverters(SQLStatementBuilder builder, DataTable table, string datasource, IReport report)
        {
            foreach (var field in builder.FieldList)
            {
                if (field.ExpressionType() == ExpressionTypes.Expression)
                {
                    var involvedfieldswithvalueconverters = field.ToCalculatedField().FieldList.Where(x => !string.IsNullOrEmpty(x.ValueConverter));
                    foreach (var involvedfield in involvedfieldswithvalueconverters)
                    {
                        ApplyValueConverter(involvedfield, table, builder, datasource, report);
                    }
                }
                if (!string.IsNullOrEmpty(field.ValueConverter))
                {
                    ApplyValueConverter(field, table, builder, datasource, report);
                }
            }
        }

        /// <summary>
        /// Passes filter values through the converter's ConvertBack before the SQL is generated,
        /// for conditions that are not ignored and whose non-calculated field has a value
        /// converter. The filter objects themselves are changed.
        /// </summary>
        private void ApplyValueConvertersToFilters(IFilterConditions filters, IReport report)
        {
            foreach (var filter in filters)
            {
                if (!filter.Ignore && !string.IsNullOrEmpty(filter.Field.ValueConverter) && filter.Field.ExpressionType() != ExpressionTypes.Expression)
                {
                    if ((filter.Field.EffectiveDataType == typeof(DateTime)) && filter.Operator is OperatorEquals && filter.IgnoreTimeComponent)
                    {
                        //Plugin can't support date/time comparison on date/time selection, so expand to date range
                        if ((filter.Type == ConditionValueTypes.Constant) || (filter.Type == ConditionValueTypes.Expression))
                        {
                            // The date condition is replaced in place: operator, values, field,
                            // negation and connection are copied from the expanded condition onto
                            // the same filter object, so the report keeps the expanded form.
                            var convertedCondition = filter.ConvertDateCondition();
                            filter.Operator = convertedCondition.Operator;
                            filter.Values.Clear();
                            filter.Values.AddValues(convertedCondition.Values);
                            filter.Field = convertedCondition.Field;
                            filter.Not = convertedCondition.Not;
                            filter.Connection = convertedCondition.Connection;
                        }
                    }
                    ApplyValueConverterToFilter(filter, report);
                }
            }
        }

        /// <summary>
        /// For a plain field X, converted values go into a new X_Converted column and then the
        /// names are swapped, X becoming X_Old and X_Converted becoming X, so later steps read
        /// converted values under the original alias while the raw ones stay in X_Old. For a
        /// calculated field the first involved field's column is the input and the field's own
        /// alias column receives the output. An existing X_Old or calculated column means the work
        /// was done, so the method returns.
        /// </summary>
        private void ApplyValueConverter(Field field, DataTable table, SQLStatementBuilder builder, string datasource, IReport report)
        {
            _logger.InfoFormat("Applying value converter {0} to {1} for datasource {2}", field.ValueConverter, field.Name, datasource);
            var plugin = _plugins.ValueConverters.FactoryInstances.Where(x => x.Metadata.Name == field.ValueConverter).SingleOrDefault();
            if (plugin == null)
            {
                _logger.ErrorFormat("Value converter {0} not found", field.ValueConverter);
                if (_localizer == null)
                {
                    throw new MissingMethodException("A plugin necessary for this operation was not found.");
                }
                throw new MissingMethodException(_localizer.LanguageResources["PLUGIN_NOT_FOUND_ERROR"]);
            }
            var oldfield = "";
            var newfield = "";
            var firstfield = "";
            var calculated = field.ExpressionType() == ExpressionTypes.Expression;
            if (calculated)
            {
                // A calculated field needs at least one involved field, because the first one
                // supplies the value handed to the converter.
                if (field.FieldList.Count == 0)
                {
                    _logger.Error("A calculated field with a value converter requires at least one involved field");
                    throw new ArgumentException(_localizer.LanguageResources["VALUE_CONVERTER_ERROR"]);
                }
                firstfield = builder.AliasList[field.FieldList[0]];
                newfield = builder.AliasList[field];
            }
            else
            {
                firstfield = builder.AliasList[field];
                newfield = firstfield + "_Converted";
                oldfield = firstfield + "_Old";
            }

            if (table.Columns.Contains(oldfield) || (calculated && table.Columns.Contains(newfield)))
            {
                return;
            }

            var instance = plugin.CreateExport();
            // The new column's type is the field's OutputDataType when set, otherwise the plugin's
            // declared target type.
            var targettype = field.OutputDataType ?? plugin.Metadata.TargetType;
            table.Columns.Add(newfield, targettype);

            instance.Value.Field = field;
            instance.Value.Report = report;
            instance.Value.AliasList = builder.AliasList;
            instance.Value.DataEngine = new DataEngine(_services);
            instance.Value.DatasourceName = datasource;
            _logger.InfoFormat("Calling Convert method of plugin {0}", plugin.Metadata.Name);
            try
            {
                foreach (DataRow row in table.Rows)
                {
                    var value = row[firstfield];
                    // Convert receives the raw value and the whole row, so a plugin can use other
                    // columns; a null result is stored as DBNull.Value.
                    var newvalue = instance.Value.Convert(value, row);
                    row[newfield] = newvalue ?? DBNull.Value;
                }
                _logger.Info("Plugin Convert finished");
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                throw;
            }

            if (!calculated)
            {
                table.Columns[firstfield].ColumnName = oldfield;
                table.Columns[newfield].ColumnName = firstfield;
            }
        }

        /// <summary>
        /// Runs filter values through ConvertBack, with an empty alias map and the current data
        /// source. For a blank operator the blank value is ConvertBack of an empty string when the
        /// target type is string, and of null otherwise. If a converted value compares equal to the
        /// original with ==, an error is logged but the filter keeps that value.
        /// </summary>
        private void ApplyValueConverterToFilter(IFilterCondition filter, IReport report)
        {
            _logger.InfoFormat("Finding value converter {0} of field {1}", filter.Field.ValueConverter, filter.Field.Name);
            var plugin = _plugins.ValueConverters.FactoryInstances.Where(x => x.Metadata.Name == filter.Field.ValueConverter).SingleOrDefault();
            if (plugin == null)
            {
                _logger.ErrorFormat("Plugin {0} was not found", filter.Field.ValueConverter);
                if (_localizer == null)
                {
                    throw new MissingMethodException("A plugin necessary for this operation was not found.");
                }
                throw new MissingMethodException(_localizer.LanguageResources["PLUGIN_NOT_FOUND_ERROR"]);
            }
            var instance = plugin.CreateExport();
            instance.Value.Field = filter.Field;
            instance.Value.Report = report;
            instance.Value.AliasList = new Dictionary<Field, string>();
            instance.Value.DataEngine = new DataEngine(_services);
            instance.Value.DatasourceName = _connectionmanager.DataSources.CurrentDatasource.Name;
            _logger.InfoFormat("Calling ConvertBack method of plugin {0}", plugin.Metadata.Name);
            try
            {
                Type targettype = filter.Field.OutputDataType ?? plugin.Metadata.TargetType;
                if (filter.Operator is OperatorBlank)
                {
                    if (targettype == typeof(string))
                    {
                        (filter.Operator as OperatorBlank).BlankValue = instance.Value.ConvertBack(String.Empty);
                    }
                    else
                    {
                        (filter.Operator as OperatorBlank).BlankValue = instance.Value.ConvertBack(null);
                    }
                }
                // Only applies when the first value is already a DateTime; both bounds are
                // adjusted before ConvertBack runs on them.
                if ((filter.Operator is OperatorBetween) && (targettype == typeof(DateTime)) 
                    && filter.IgnoreTimeComponent && (filter.Values[0].EvaluatedValue.GetType() == typeof(DateTime)))
                {
                    //Expand between condition to include entire day
                    filter.Values[0].EvaluatedValue = DateFunctions.SetMinTime((DateTime)filter.Values[0].EvaluatedValue);
                    filter.Values[1].EvaluatedValue = DateFunctions.SetMaxTime((DateTime)filter.Values[1].EvaluatedValue);
                }
                foreach (var val in filter.Values)
                {
                    var original = val.EvaluatedValue;
                    val.EvaluatedValue = instance.Value.ConvertBack(val.EvaluatedValue);
                    if (val.EvaluatedValue == original)
                    {
                        _logger.Error("A value conversion for filter condition {" + filter.Description + "} failed. This is likely because the lookup value doesn't exist in the database.");
                    }
                }
                _logger.Info("Plugin ConvertBack finished");
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Evaluates a calculated field row by row: the expression is rewritten to use result-set
        /// aliases, compiled once against the data source's expression context, then run with each
        /// row as CurrentRow and stored in the column named by the field's alias.
        /// </summary>
        private void ResolveCalculatedField(CalculatedField field, DataTable table, SQLStatementBuilder builder, string datasource, IReport report)
        {
            var context = GetExpressionContext(datasource, field, report);

            var calculatedfield = new SQCalculatedField(context)
            {
                Name = builder.AliasList[field],
                Expression = FixExpressionAliases(field.Expression, builder, report, context),
                Table = table,
                DataType = field.EffectiveDataType
            };

            _logger.InfoFormat("Resolving calculated field {0} using expression {1} with data type {2}", field.Name, calculatedfield.Expression, calculatedfield.DataType.Name);
            calculatedfield.CompileExpression();
            foreach (DataRow row in table.Rows)
            {
                calculatedfield.CurrentRow = row;
                row[calculatedfield.Name] = calculatedfield.Evaluator.Evaluate();
            }
        }

        /// <summary>
        /// Wraps the display expression in STR() so the result is text, and writes it to a
        /// companion X_Display column, where X is the field's ResultSetFieldName.
        /// </summary>
        private void ResolveDisplayExpression(IReportField field, DataTable table, SQLStatementBuilder builder, string datasource, IReport report)
        {
            var context = GetExpressionContext(datasource, field.Field, report);

            var calculatedfield = new SQCalculatedField(context)
            {
                Name = field.ResultSetFieldName + _displaycolumnsuffix,
                Expression = String.Concat("STR(", FixExpressionAliases(field.DisplayExpression, builder, report, context), ")"),
                Table = table,
                DataType = typeof(string)
            };
            _logger.InfoFormat("Resolving display expression {0}", calculatedfield.Expression);
            calculatedfield.CompileExpression();
            foreach (DataRow row in table.Rows)
            {
                calculatedfield.CurrentRow = row;
                row[calculatedfield.Name] = calculatedfield.Evaluator.Evaluate();
            }
        }

        /// <summary>
        /// The context comes from the factory for the field's database in the given data source,
        /// then gets SourceDatabase set to the data source name, NewLine, and one variable per
        /// report parameter by name, a later parameter overwriting an earlier one with the same
        /// name.
        /// </summary>
        private ExpressionContext GetExpressionContext(string datasource, Field field, IReport report)
        {
            ExpressionContext context = _evalcontextfactory.GetContext(_connectionmanager.DataSources[datasource][field.Table.Database]);
            context.Variables["SourceDatabase"] = datasource;

            context.Variables["NewLine"] = Environment.NewLine;
            if (report != null)
            {
                foreach (var parameter in report.Parameters)
                {
                    context.Variables[parameter.Name] = parameter.Value;
                }
            }
            return context;
        }

        /// <summary>
        /// Fills a grouping calculated field by running its own sub-report and mapping each group
        /// key to a value. The key is the grouping field values joined, quotes doubled: Region
        /// North and Year 2020 give North2020. Summary types other than None and Concatenate use
        /// DataTable.Compute over the sub-result filtered to that group; None takes the first row's
        /// value; Concatenate gathers distinct strings. Each main row then receives its group's
        /// value, or DBNull when the group is absent. Nothing happens if the column already exists.
        /// </summary>
        private void ResolveGroupingCalculatedField(GroupingCalculatedField field, DataTable table, SQLStatementBuilder builder, string datasource)
        {
            // A separate engine runs the sub-report, blocking on Result, so its Error and cache
            // are not this engine's.
            var engine = new DataEngine(_services);
            var currentcolumnname = builder.AliasList[field];
            if (!table.Columns.Contains(currentcolumnname))
            {
                var report = field.ToReport(datasource, _datadictionary, _evalcontextfactory, _localizer, _projectSettings, _applicationSettings, _users);
                
                var results = engine.RetrieveDataForReportAsync(report).Result;
                DataColumn groupedfield;
                if (field.SummaryType != SummaryTypes.Concatenate)
                {
                    groupedfield = table.Columns.Add(currentcolumnname, field.DataType);
                }
                else
                {
                    groupedfield = table.Columns.Add(currentcolumnname, typeof(string));
                }

                var datamap = new Dictionary<string, object>();
                var listmap = new Dictionary<string, HashSet<string>>();
                foreach (DataRow result in results.Rows)
                {
                    string filter = string.Empty;
                    string keyvalue = string.Empty;
                    var reportaggfield = report.GetField(field.Name);
                    string expression = CreateAggregateExpressionString(reportaggfield, reportaggfield.SummaryType);
                    foreach (var groupingfield in field.GroupingFields)
                    {
                        // Quotes are doubled because the value is also placed inside a quoted
                        // DataTable filter literal, for example O'Neil becomes Region='O''Neil'.
                        var groupingvalue = result[report.GetField(groupingfield.Name).ResultSetFieldName].ToString().Replace("'", "''").ToString();
                        keyvalue += groupingvalue;
                        if (!string.IsNullOrEmpty(filter))
                        {
                            filter += " AND ";
                        }
                        filter += report.GetField(groupingfield.Name).ResultSetFieldName + "='" + groupingvalue + "'";
                    }

                    if (field.SummaryType != SummaryTypes.Concatenate)
                    {
                        if (!datamap.ContainsKey(keyvalue))
                        {
                            if (field.SummaryType != SummaryTypes.None)
                            {
                                // Compute runs once per key, so a group with many rows is
                                // aggregated only when its first row is seen.
                                datamap.Add(keyvalue, results.Compute(expression, filter));
                            }
                            else
                            {
                                datamap.Add(keyvalue, result[report.GetField(field.Name).ResultSetFieldName]);    
                            }
                        }
                    }
                    else
                    {
                        // The HashSet keeps each distinct text once per group; repeats are
                        // dropped.
                        if (!listmap.ContainsKey(keyvalue))
                        {
                            listmap.Add(keyvalue, new HashSet<string>());
                            listmap[keyvalue].Add(result[report.GetField(field.Name).ResultSetFieldName].ToString());
                        }
                        else
                        {
                            listmap[keyvalue].Add(result[report.GetField(field.Name).ResultSetFieldName].ToString());
                        }
                    }
                }

                foreach (DataRow calcrow in table.Rows)
                {
                    string keyvalue = string.Empty;
                    foreach (var groupingfield in field.GroupingFields)
                    {
                        var reportgroupingfield = report.GetField(groupingfield.Name);
                        keyvalue += calcrow[reportgroupingfield.ResultSetFieldName].ToString().Replace("'", "''").ToString();
                    }
                    if (field.SummaryType != SummaryTypes.Concatenate)
                    {
                        if (datamap.ContainsKey(keyvalue))
                        {
                            calcrow[groupedfield] = datamap[keyvalue];
                        }
                        else
                        {
                            calcrow[groupedfield] = DBNull.Value;
                        }
                    }
                    else
                    {
                        if (listmap.TryGetValue(keyvalue, out HashSet<string> value))
                        {
                            calcrow[groupedfield] = ConvertHashSetToString(value);
                        }
                        else
                        {
                            calcrow[groupedfield] = DBNull.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An empty filter returns the same table instance; otherwise a new table with the same
        /// schema holds the rows matching the DataTable.Select expression.
        /// </summary>
        private static DataTable ResolveDataTableFilters(DataTable table, string datatablefilter)
        {
            if (string.IsNullOrEmpty(datatablefilter))
            {
                return table;
            }

            DataTable filteredtable = table.Clone();
            foreach (DataRow row in table.Select(datatablefilter))
            {
                filteredtable.ImportRow(row);
            }

            return filteredtable;
        }

        /// <summary>
        /// Projects the table to the columns the report asks for, in report order with duplicates
        /// removed, plus each field's X_Display column when present and any column whose name
        /// appears, ignoring case, inside a conditional format condition. That test is a substring
        /// match, so a column ID is kept when a condition mentions CUSTID. Duplicate rows are
        /// removed when distinct applies: always, or when the report asked for it on filters over a
        /// table missing from the query and the builder saw one.
        /// </summary>
        private DataTable RemoveUnrequestedColumnsAndDistinct(IReport report, SQLStatementBuilder builder, DataTable table)
        {
            var colstoinclude = GetFieldsCollectionForReport(report).Select(x => x.ResultSetFieldName).Distinct().ToList();
            var uservisiblecolstoinclude = colstoinclude.Where(x => table.Columns.Contains(x + _displaycolumnsuffix)).Select(y => y + _displaycolumnsuffix).ToList();
            colstoinclude.AddRange(uservisiblecolstoinclude);

            foreach (var format in GetConditionalFormatsForReport(report))
            {
                foreach (DataColumn col in table.Columns)
                {
                    if ((!colstoinclude.Contains(col.ColumnName)) && format.Condition.ToUpper().Contains(col.ColumnName.ToUpper()))
                    {
                        colstoinclude.Add(col.ColumnName);
                    }
                }
            }

            bool distinct = builder.DistinctType == AddDistinctType.Always ||
                   ((builder.DistinctType == AddDistinctType.WhenFilterOnNonQueryTable) && builder.FilterOnMissingTable);
            _logger.InfoFormat("Distinct was{0}applied to columns {1} for report {2}", distinct ? " " : " not ", colstoinclude, report.Name);
            var view = table.DefaultView;
            // ToTable with distinct false keeps every row and orders the columns as listed.
            DataTable resulttable = view.ToTable(false, colstoinclude.ToArray());
            if (distinct)
            {
                resulttable = DataFunctions.RemoveDuplicates(resulttable);
            }
            return resulttable;
        }

        /// <summary>
        /// Works in place on each cell of each report field. Trim removes leading as well as
        /// trailing whitespace. A field whose effective format is {0:d}, compared after ToLower so
        /// {0:D} matches too, has DateTime values cut to the date, dropping the time.
        /// </summary>
        private static void PerformDataTablePostProcessing(IReport report, DataTable table)
        {
            foreach (DataRow resultrow in table.Rows)
            {
                foreach (var field in report.GetFields())
                {
                    if (field.Field.TrimTrailingSpaces)
                    {
                        if (resultrow.Table.Columns[field.ResultSetFieldName].DataType == typeof(String))
                        {
                            resultrow[field.ResultSetFieldName] = resultrow[field.ResultSetFieldName].ToString().Trim();
                        }
                    }

                    if ((field.EffectiveFormat.ToLower() == "{0:d}") && (resultrow.Table.Columns[field.ResultSetFieldName].DataType == typeof(DateTime)))
                    {
                        if ((resultrow[field.ResultSetFieldName] != null) && (resultrow[field.ResultSetFieldName] != DBNull.Value))
                        {
                            resultrow[field.ResultSetFieldName] = ((DateTime)resultrow[field.ResultSetFieldName]).Date;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites an expression for in-memory evaluation: field references become result-set
        /// aliases without prefixes, Parameter calls become parameter names, and GetConditionValue
        /// calls become names whose values are copied into the given expression context. That
        /// context has to be the one later compiled, since those variables are only set here.
        /// </summary>
        private string FixExpressionAliases(String expression, SQLStatementBuilder builder, IReport report, ExpressionContext context)
        {
            var parsedexpression = SQLStatement.ParseExpression(expression);
            SQLOutputOptions outputoptions = new SQLOutputOptions
            {
                ReplaceFieldReferenceWithAlias = true,
                UseDatabasePrefix = false,
                UseSchemaPrefix = false,
                UseTablePrefix = false,
                AliasList = builder.AliasList
            };
            if (report != null)
            {
                outputoptions.ExpressionParameters = new List<Parameter>(report.Parameters);
            }

            outputoptions.ReplaceParameterFunctionWithParameterName = true;
            outputoptions.ReplaceGetConditionValueWithParameterName = true;
            var aliasvisitor = new HandleAliasesSQLStatementVisitor(outputoptions);
            parsedexpression.Accept(aliasvisitor);

            var getconditionvaluevisitor = new HandleGetConditionValueSQLStatementVisitor(outputoptions, report.FilterConditions, _datadictionary);
            parsedexpression.Accept(getconditionvaluevisitor);
            foreach (var parameter in getconditionvaluevisitor.ConditionValues.Keys)
            {
                context.Variables[parameter] = getconditionvaluevisitor.ConditionValues[parameter];
            }
            
            var visitor = new GenerateSQLStatementVisitor(outputoptions);
            parsedexpression.Accept(visitor);

            return visitor.SQLText.ToString();
        }

        /// <summary>
        /// Creates a new connection for the table's database in the named data source on every
        /// call.
        /// </summary>
        private IConnection GetConnectionForDatasource(string datasourcename, Table table)
        {
            return _connectionmanager.DataSources[datasourcename][table.Database].CreateConnection();
        }

        /// <summary>
        /// Runs one table's statement. A physical table goes through the connection. A virtual
        /// table is served by a plugin, found first by the table's Plugin name and otherwise by a
        /// plugin whose TableName matches the table name ignoring case. Every exception, including
        /// the missing-plugin MissingMethodException, is caught by the outer handler, stored in
        /// Error, and turned into a null return.
        /// </summary>
        private async Task<DataTable> RetrieveDataForNativeQuery(Table table, SQLStatement sql, SQLStatementBuilder builder, string datasource, IReport report, CancellationToken ct)
        {
            // Report parameters are handed to the statement's output options before it is run.
            if (report != null && report.Parameters != null)
            {
                sql.OutputOptions.ExpressionParameters = new List<Parameter>(report.Parameters);
            }
            IConnection connection = GetConnectionForDatasource(datasource, table);
            DataTable resultset = null;
            try
            {
                if (!table.Virtual)
                {
                    resultset = await connection.ExecuteSQLStatementAsync(sql, table.TableName, report, ct);
                    if (resultset == null)
                    {
                        Error = connection.Error;
                        return null;
                    }
                }
                else
                {
                    ExportFactory<IVirtualTablePlugin, IVirtualTablePluginMetaData> plugin = null;
                    if (!string.IsNullOrWhiteSpace(table.Plugin))
                    {
                        _logger.InfoFormat("Finding virtual table plugin {0} of table {1}", table.Plugin, table.Name);
                        plugin = _plugins.VirtualTables.FactoryInstances.Where(x => x.Metadata.Name == table.Plugin).SingleOrDefault();
                    }

                    if (plugin == null)
                    {
                        _logger.InfoFormat("Finding named virtual table plugin of table {0}", table.Name);
                        plugin = _plugins.VirtualTables.FactoryInstances.Where(x => x.Metadata.TableName.ToUpper() == table.Name.ToUpper()).SingleOrDefault();
                        if (plugin == null)
                        {
                            _logger.ErrorFormat("Plugin {0} was not found", table.Name + ".Select");
                            if (_localizer == null)
                            {
                                throw new MissingMethodException("A plugin necessary for this operation was not found.");
                            }
                            throw new MissingMethodException(_localizer.LanguageResources["PLUGIN_NOT_FOUND_ERROR"]);
                        }
                    }
                    _logger.InfoFormat("Calling virtual table plugin {0} Select method for {1}", plugin.Metadata.Name, table.Name);
                    try
                    {
                        // A concrete Connection is given the statement and, when security is
                        // available, output options set from it, before the plugin sees the
                        // connection.
                        if (connection is Connection)
                        {
                            if (_security != null)
                            {
                                (connection as Connection).OutputHelper.SetOutputOptions(sql, _security, _services.GetService<IProjectSettings>());
                            }

                            (connection as Connection).SQLStatement = sql;
                        }
                        resultset = plugin.CreateExport().Value.Select(connection, datasource, sql.ToString(), table.TableName, report, table);
                        if (resultset == null)
                        {
                            _logger.Info("Plugin Select returned null");
                            Error = connection.Error;
                            return null;
                        }

                        // Any column named after a field's raw name is renamed to the builder
                        // alias. Only the first character of each delimiter is stripped: with [
                        // and ], a FieldName of [Amount] and alias Amount1 rename column Amount to
                        // Amount1.
                        foreach (Field calcfield in builder.AliasList.Keys.Where(y => y.Table == table))
                        {
                            var alias = builder.AliasList[calcfield];
                            var fieldname = calcfield.FieldName.Replace(calcfield.Table.Database.BeginDelimiter[0].ToString(), "").Replace(calcfield.Table.Database.EndDelimiter[0].ToString(), "");;
                            if ((alias != calcfield.FieldName) && resultset.Columns.Contains(fieldname))
                            {
                                _logger.InfoFormat("Renaming column {0} to {1}", fieldname, alias);
                                resultset.Columns[fieldname].ColumnName = alias;
                            }
                        }
                        _logger.InfoFormat("Plugin Select returned {0} records", resultset.Rows.Count);
                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorFormat("Plugin method threw exception: {0}", ex);
                        Error = string.Format(@"An error occurred retrieving data from the virtual table {0}: {1}", table.Name, ex.ToString());
                        return null;
                    }

                    // The statement's WHERE predicate, if any, is applied to the plugin's rows in
                    // memory with the statement's parameter values.
                    if (((sql.QueryExpressions[0] as QueryExpression).Where != null) && ((sql.QueryExpressions[0] as QueryExpression).Where.Predicate != null))
                    {
                        resultset = ResolveDataTableFilters(resultset, builder.ConvertPredicateToDataTableSyntax((sql.QueryExpressions[0] as QueryExpression).Where.Predicate, sql.ParameterValues));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Exception occurred: {0}", ex);
                Error = ex.ToString();
                return null;
            }
            return resultset;
        }

        /// <summary>
        /// A single table is returned as is. Several tables are merged into a clone of the first's
        /// schema with constraints cleared, so a key repeated across data sources does not reject
        /// rows; rows are imported source by source in list order.
        /// </summary>
        private static DataTable MergeDataTables(List<DataTable> tablestomerge)
        {
            DataTable resultset;
            if (tablestomerge.Count == 1)
            {
                resultset = tablestomerge[0];
            }
            else
            {
                resultset = tablestomerge[0].Clone();
                resultset.Constraints.Clear();
                foreach (var table in tablestomerge)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        resultset.ImportRow(row);
                    }
                }
            }
            return resultset;
        }

        /// <summary>
        /// Sets each report field's ResultSetFieldName. Passthrough fields take the text after the
        /// PASSTHROUGHFIELD_ marker: Query.PASSTHROUGHFIELD_Total splits into Query. and Total,
        /// giving Total; RemoveEmptyEntries means the name needs text before the marker for index 1
        /// to exist. Other fields take the builder alias with the database's full begin and end
        /// delimiters removed, so [Order Total] becomes Order Total.
        /// </summary>
        private void UpdateReportAliases(IReport report, SQLStatementBuilder builder)
        {
            foreach (var field in GetFieldsCollectionForReport(report))
            {
                if (report.Passthrough)
                {
                    field.ResultSetFieldName = field.Field.Name.Split(new string[] { "PASSTHROUGHFIELD_" }, StringSplitOptions.RemoveEmptyEntries)[1];
                }
                else
                {
                    field.ResultSetFieldName = builder.AliasList[field.Field].Replace(field.Field.Table.Database.BeginDelimiter, "").Replace(field.Field.Table.Database.EndDelimiter, "");
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private SQLStatementBuilder ConvertReportToSQLStatementBuilder(IReport report, bool generateexclude, List<Field> keyfields)
        {
            // Converts a report into a builder in a fixed order: fields with their conditional
            // format and display expression dependencies, exclusion key fields, group-bys, sorts,
            // group sorting, custom joins, join statement, where conditions, TOP and native
            // statements. With generateexclude the exclude conditions form the WHERE clause
            // instead of the report filters, and no TOP is added.
            SQLStatementBuilder builder = new SQLStatementBuilder(_datadictionary, _projectSettings.DefaultHowToFilterUnfavoredTable);

            bool summaryreport = (report is QuickReport && (report as QuickReport).Summary) || report is ChartReport;
            // A grouping calculated field used as a sort key cannot be ordered in SQL, since the
            // sort loop below skips such fields; a SQL TOP would then pick rows by another order,
            // so TOP is withheld when this is true.
            bool groupedcalculatedfield = report.GetFields().Any(x => x.SortOrder > 0 && (x.Field is GroupingCalculatedField));
            // Summary queries are sent only when the application setting allows them and the
            // report is a summary quick report or a chart.
            builder.SendSummaryQueries = _applicationSettings.SendSummaryQueries && summaryreport;
            builder.QueryPerformsJoins = _projectSettings.QueryPerformsJoins;
            builder.DistinctType = report.AddDistinct;
            builder.Passthrough = report.Passthrough;

            foreach (var reportfield in GetFieldsCollectionForReport(report))
            {
                bool added = true;
                // An add that returns false is not raised until the conditional formats and
                // display expression for the field have been processed; it then throws the missing
                // relationship error.
                if (reportfield.Field is GroupingCalculatedField)
                {
                    added = builder.AddGroupingCalculatedField(reportfield.Field as GroupingCalculatedField);
                }
                else
                {
                    added = builder.AddField(reportfield.Field, reportfield.SummaryType.ToAggregateFunctionType());
                }

                //Fix-up ConditionalFormats
                foreach (var format in GetConditionalFormatsForReport(report))
                {
                    // All conditional formats are processed for every report field, inside this
                    // loop. Fields a condition mentions are added so their columns are selected,
                    // and the condition text is rewritten to use aliases; later passes parse the
                    // already rewritten text. A condition that fails to parse is left as it was,
                    // its exception swallowed.
                    try
                    {
                        var parsedexpression = SQLStatement.ParseExpression(format.Condition);
                        var fieldvisitor = new EnumerateInvolvedFieldsSQLStatementVisitor(_datadictionary);
                        parsedexpression.Accept(fieldvisitor);
                        foreach (var involvedfield in fieldvisitor.InvolvedFields)
                        {
                            builder.AddField(involvedfield, AggregateFunctionType.NONE);
                        }

                        SQLOutputOptions outputoptions = new SQLOutputOptions
                        {
                            ReplaceFieldReferenceWithAlias = true,
                            UseDatabasePrefix = false,
                            UseSchemaPrefix = false,
                            UseTablePrefix = false,
                            AliasList = builder.AliasList
                        };
                        var visitor = new HandleAliasesSQLStatementVisitor(outputoptions);
                        parsedexpression.Accept(visitor);

                        var genvisitor = new GenerateSQLStatementVisitor(outputoptions);
                        parsedexpression.Accept(genvisitor);
                        format.Condition = genvisitor.SQLText.ToString();
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    // Fields used by a display expression are selected too, so the expression can
                    // be evaluated in memory; a parse failure is ignored.
                    if (!string.IsNullOrEmpty(reportfield.DisplayExpression))
                    {
                        var parsedexpression = SQLStatement.ParseExpression(reportfield.DisplayExpression);
                        var fieldvisitor = new EnumerateInvolvedFieldsSQLStatementVisitor(_datadictionary);
                        parsedexpression.Accept(fieldvisitor);
                        foreach (var involvedfield in fieldvisitor.InvolvedFields)
                        {
                            builder.AddField(involvedfield, AggregateFunctionType.NONE);
                        }
                    }
                }
                catch (Exception)
                {
                }


                if (!added)
                {
                    _logger.ErrorFormat("One of the fields in this report ({0}) could not be retrieved. This is likely due to a missing relationship.", reportfield.Field.Name);
                    if (_localizer == null)
                    {
                        throw new ArgumentException(string.Format("One of the fields in this report ({0}) could not be retrieved. This is likely due to a missing relationship.", reportfield.Field.Name));
                    }
                    throw new ArgumentException(_localizer.LanguageResources["MISSING_RELATIONSHIP_ERROR"]);
                }
            }

            // Key fields carry the join columns for exclusion matching: parent keys in the main
            // query, child keys in the exclusion query.
            if (keyfields != null)
            {
                foreach (var key in keyfields)
                {
                    builder.AddField(key, AggregateFunctionType.NONE);
                }
            }

            //Do the group-bys
            foreach (var groupfield in GetFieldsCollectionForReport(report).OfType<QuickReportField>().Where(x => x.Group > 0).OrderBy(y => y.Group))
            {
                // Groups are added in ascending Group number and each is also ordered, descending
                // only when GroupDirection says so.
                builder.AddGroupByField(groupfield.Field);
                builder.AddOrderByField(groupfield.Field, (groupfield.GroupDirection == SortDirection.Descending) ? OrderType.DESC : OrderType.ASC);
            }
            // a chart is summed by its series and category
            if (report is ChartReport chartreport)
            {
                foreach (var groupfield in new[] { chartreport.SeriesField, chartreport.CategoryField }.Where(x => x != null))
                {
                    builder.AddGroupByField(groupfield.Field);
                }
            }

            //Do the sorts
            foreach (var sortfield in report.GetFields().Where(f => (f.SortOrder > 0) && (!(f.Field is GroupingCalculatedField))).OrderBy(f => f.SortOrder))
            {
                // The sort field is added as a selected column before its ORDER BY entry so the
                // ordering refers to a retrieved field; grouping calculated fields are excluded
                // because they are computed after the query.
                builder.AddField(sortfield.Field, AggregateFunctionType.NONE);
                builder.AddOrderByField(sortfield.Field, sortfield.SortDirection == SortDirection.Descending ? OrderType.DESC : OrderType.ASC);
            }
            //Include group sorting
            if (report is QuickReport)
            {
                var quickreport = report as QuickReport;
                if (quickreport.GroupSorting != null)
                {
                    builder.AddField(quickreport.GroupSorting.Field.Field, AggregateFunctionType.NONE);
                }
            }

            //Add custom joins
            builder.AddCustomJoins(report.CustomJoins.ToList());

            //Set any join statement
            if (!String.IsNullOrEmpty(report.JoinStatement))
            {
                builder.SetJoinSQLStatement(SQLStatement.ParseSQL(report.JoinStatement, _datadictionary));
            }

            //Finish with where/having clauses
            if (generateexclude)
            {
                // Value converters run on the conditions before they are added, so the where
                // clause is built from ConvertBack results. In exclusion mode the add result and
                // filter error messages are not checked.
                ApplyValueConvertersToFilters(report.ExcludeConditions, report);
                builder.AddWhereCondition(report.ExcludeConditions);
            }
            else
            {
                ApplyValueConvertersToFilters(report.FilterConditions, report);
                // A false return from AddWhereCondition is reported as a missing relationship for
                // one of the filters.
                if(!builder.AddWhereCondition(report.FilterConditions))
                {
                    _logger.Error("One of the filters in this report could not be retrieved. This is likely due to a missing relationship.");
                    if (_localizer == null)
                    {
                        throw new ArgumentException("One of the filters in this report could not be retrieved. This is likely due to a missing relationship.");
                    }
                    throw new ArgumentException(_localizer.LanguageResources["MISSING_FILTER_RELATIONSHIP_ERROR"]);
                }
                // Any filter carrying an ErrorMessage aborts the conversion with an
                // ArgumentException that includes that message.
                foreach(var filter in report.FilterConditions)
                {
                    if (!string.IsNullOrEmpty(filter.ErrorMessage))
                    {
                        _logger.Error("One of the filter conditions in this report has an invalid expression: " + filter.ErrorMessage);
                        if (_localizer == null)
                        {
                            throw new ArgumentException("One of the filter conditions in this report has an invalid expression: " + filter.ErrorMessage);
                        }
                        throw new ArgumentException(_localizer.LanguageResources["FILTER_EXPRESSION_ERROR"] + filter.ErrorMessage);
                    }
                }
            }

            // TOP goes into SQL only for detail reports, not for the exclusion query, and not when
            // a grouping calculated field is sorted.
            if ((report.TopOptions.Type != TopTypes.None) && (!summaryreport) && (!generateexclude) && (!groupedcalculatedfield))
            {
                builder.AddTopClause(report.TopOptions.Type == TopTypes.Percent, report.TopOptions.Value);
            }

            // Native SQL
            if (report.SQLStatements.Count > 0)
            {
                // Every evaluated value of every filter condition, flattened in filter order, is
                // attached as manual parameters to each native statement.
                var parameters = report.FilterConditions.SelectMany(y => y.Values);
                Dictionary<Table, SQLStatement> newstatements = new Dictionary<Table, SQLStatement>();
                foreach (var statement in report.SQLStatements)
                {
                    SQLStatement parsedstatement;
                    if (report.Passthrough)
                    {
                        // Passthrough text has multi-value parameters expanded against the
                        // statement's parameters before it is wrapped as a passthrough statement;
                        // other text is parsed against the data dictionary.
                        var manuallyparsedsql = statement.SQLStatement.ExpandMultiValueParameters(statement.Parameters.ToList());
                        parsedstatement = SQLStatement.CreatePassthroughStatement(manuallyparsedsql, _datadictionary);
                        parsedstatement.OutputOptions.ManualParameters.AddRange(parameters.Select(x => x.EvaluatedValue).ToArray());
                    }
                    else
                    {
                        parsedstatement = SQLStatement.ParseSQL(statement.SQLStatement, _datadictionary);
                        parsedstatement.OutputOptions.ManualParameters.AddRange(parameters.Select(x => x.EvaluatedValue).ToArray());
                    }
                    if (statement.Table.Database.ConnectionType == ConnectionTypes.ShareConnection)
                    {
                        parsedstatement.NeedDatabasePrefix = true;
                    }
                    
                    newstatements.Add(statement.Table, parsedstatement);
                }
                // The parsed statements, one per table, take the place of what the builder would
                // generate.
                builder.SetNativeSQLStatements(newstatements);
            }

            return builder;
        }

        /// <summary>
        /// Throws ArgumentException when the report has no fields, so each caller fails early on an
        /// empty report.
        /// </summary>
        private List<IReportField> GetFieldsCollectionForReport(IReport report)
        {
            var fields = report.GetFields();
            if (fields.Count == 0)
            {
                if (_localizer == null)
                {
                    throw new ArgumentException("Missing field list.");
                }
                throw new ArgumentException(_localizer.LanguageResources["MISSING_FIELD_LIST_ERROR"]);
            }
            return fields;
        }

        /// <summary>
        /// Only summary quick reports are checked: they need at least one grouped field, otherwise
        /// an ArgumentException carrying the raw resource key is thrown.
        /// </summary>
        private void ValidateReport(IReport report)
        {
            if (report is QuickReport)
            {
                var quickreport = report as QuickReport;
                if (quickreport.Summary)
                {
                    if (!quickreport.Fields.Where(x => x.Group > 0).Any())
                    {
                        _logger.ErrorFormat("Report {0} is a summary report but has no grouped fields", report.Name);
                        throw new ArgumentException(@"SUMMARY_REPORT_REQUIRES_GROUPED_FIELD");
                    }

                }
            }
        }

        /// <summary>
        /// Aggregates detail rows into one row per group, working on a copy so the caller's table
        /// is untouched. Aggregated fields are those with a summary type plus quick report fields
        /// shown in a group header, which use Max when they have no summary type. Summary quick
        /// reports then keep only the Top rows, by count or as a percentage of the summary rows,
        /// computed as in ApplyTop.
        /// </summary>
        public DataTable CreateSummaryDataForReport(DataTable detailresults, IReport report)
        {
            DataTable summaryresults = detailresults.Copy();
            var formattedcolumns = report.GetFields().Where(x => x.Group > 0).ToList<IReportField>();
            var aggregatefields = report.GetFields().Where(x => x.SummaryType != SummaryTypes.None).ToList<IReportField>();
            var userdefinedgroupfields = report.GetFields().Where(x => ((x as QuickReportField) != null) && ((x as QuickReportField).InGroupHeader != null));
            aggregatefields.AddRange(userdefinedgroupfields);
            summaryresults = CreateSummaryData(formattedcolumns, aggregatefields, summaryresults, report, true);

            if (report is QuickReport && (report as QuickReport).Summary)
            {
                var newrowcount = summaryresults.Rows.Count;
                if (report.TopOptions.Type != TopTypes.None)
                {
                    newrowcount = report.TopOptions.Type == TopTypes.Count ? report.TopOptions.Value : Convert.ToInt32((summaryresults.Rows.Count * 0.01) * report.TopOptions.Value);
                }
                if (newrowcount != summaryresults.Rows.Count)
                {
                    DataTable newtable = summaryresults;
                    summaryresults = newtable.Clone();
                    foreach (var row in newtable.Rows.Cast<DataRow>().Take(newrowcount))
                    {
                        summaryresults.ImportRow(row);
                    }
                }
            }
            return summaryresults;
        }

        /// <summary>
        /// Aggregates chart data by category and optional series. Aggregation keeps every detail
        /// row with its group's totals, missing series and category pairs are filled in, then a
        /// distinct projection on the data, category and series columns collapses the duplicates.
        /// Top is then applied to the chart rows. The report has to be a ChartReport, otherwise the
        /// cast throws InvalidCastException.
        /// </summary>
        public DataTable CreateSummaryDataForChart(DataTable detailresults, IReport report)
        {
            DataTable summaryresults = detailresults.Copy();
            var chartreport = (ChartReport)report;
            var formattedcolumns = new List<IReportField> { chartreport.CategoryField };
            if (chartreport.SeriesField != null)
            {
                formattedcolumns.Add(chartreport.SeriesField);
            }
            var aggregatefields = chartreport.DataFields.Where(x => x.SummaryType != SummaryTypes.None).Select(y => (y as IReportField)).ToList();
            summaryresults = CreateSummaryData(formattedcolumns, aggregatefields, summaryresults, report, false);
            summaryresults = AddMissingValuesForChartCategory(summaryresults, chartreport);

            var groupcolumns = chartreport.DataFields.Select(x => x.ResultSetFieldName).ToList();
            if (chartreport.CategoryField != null)
            {
                groupcolumns.Add(chartreport.CategoryField.ResultSetFieldName);
            }
            if (chartreport.SeriesField != null)
            {
                groupcolumns.Add(chartreport.SeriesField.ResultSetFieldName);
            }
            var groupcolumnarray = groupcolumns.Distinct().ToArray();
            summaryresults = summaryresults.DefaultView.ToTable(true, groupcolumnarray);

            var newrowcount = summaryresults.Rows.Count;
            if (report.TopOptions.Type != TopTypes.None)
            {
                newrowcount = report.TopOptions.Type == TopTypes.Count ? report.TopOptions.Value : Convert.ToInt32((summaryresults.Rows.Count * 0.01) * report.TopOptions.Value);
            }
            if (newrowcount != summaryresults.Rows.Count)
            {
                DataTable newtable = summaryresults;
                summaryresults = newtable.Clone();
                foreach (var row in newtable.Rows.Cast<DataRow>().Take(newrowcount))
                {
                    summaryresults.ImportRow(row);
                }
            }

            return summaryresults;
        }

        /// <summary>
        /// Makes sure every category has a row for one series value, the first found in the data.
        /// For each category without such a row, a copy of that category's first row is added with
        /// the series set to that value and the data fields emptied. With series A and B and
        /// categories Jan and Feb, rows Jan-A, Jan-B and Feb-B gain Feb-A with empty data. The
        /// table is re-sorted only when rows were added.
        /// </summary>
        private static DataTable AddMissingValuesForChartCategory(DataTable missingdata, ChartReport chartReport)
        {
            if ((chartReport.SeriesField == null) || missingdata.Rows.Count == 0)
            {
                return missingdata;
            }
            DataTable filleddata = missingdata.Copy();
            string seriesfield = chartReport.SeriesField.ResultSetFieldName;
            object targetseriesvalue = missingdata.DefaultView.ToTable(true, [seriesfield]).Rows[0][seriesfield];
            string categoryfield = chartReport.CategoryField.ResultSetFieldName;
            foreach (DataRow categoryrow in missingdata.DefaultView.ToTable(true, [categoryfield]).Rows)
            {
                object categoryvalue = categoryrow[categoryfield];
                string categoryfilter;
                string filterwithvalues;
                // String categories have quotes doubled and an empty value also matches null;
                // DateTime values are compared through their ToString text in quotes; other types
                // are written bare.
                if (missingdata.Columns[categoryfield].DataType == typeof(string))
                {
                    var compareable = categoryvalue.ToString().Replace("'", "''");
                    string thepredicate = categoryfield + "='" + compareable + "'";
                    if (string.IsNullOrEmpty(compareable))
                    {
                        thepredicate = "(" + categoryfield + "='' OR " + categoryfield + " is null)";
                    }
                    categoryfilter = thepredicate;
                    filterwithvalues = thepredicate;
                }
                else if(missingdata.Columns[categoryfield].DataType == typeof(DateTime))
                {
                    var compareable = categoryvalue.ToString();
                    categoryfilter = categoryfield + "='" + compareable + "'";
                    filterwithvalues = categoryfilter;
                }
                else
                {
                    categoryfilter = categoryfield + "=" + categoryvalue;
                    filterwithvalues = categoryfield + "=" + categoryvalue;
                }

                // The series value is quoted whatever the series column's type.
                categoryfilter = categoryfilter + " AND " + seriesfield;
                if (missingdata.Columns[seriesfield].DataType == typeof(string))
                {
                    var compareable = targetseriesvalue.ToString().Replace("'", "''");
                    categoryfilter = categoryfilter + "='" + compareable + "'";
                }
                else
                {
                    categoryfilter = categoryfilter + "='" + targetseriesvalue + "'";
                }

                // filterwithvalues tests only the category, so its first match supplies the
                // template row's values.
                if (missingdata.Select(categoryfilter).Length == 0)
                {
                    var valueslist = new List<object>(missingdata.Select(filterwithvalues)[0].ItemArray);
                    AddCategorySeriesToData(filleddata, chartReport, targetseriesvalue, valueslist);
                }
            }
            if(filleddata.Rows.Count != missingdata.Rows.Count)
            {
                return SortSummaryDataTable(chartReport, filleddata);    
            }
            return missingdata;
        }

        /// <summary>
        /// Copies the template values by column position, replacing the series column with the
        /// target value and each chart data column with DBNull for value types or null otherwise,
        /// then appends the row. The table has the same column order as the template row because it
        /// is a copy of the source table.
        /// </summary>
        private static void AddCategorySeriesToData(DataTable table, ChartReport chartReport, object targetseries, List<object> valueslist)
        {
            for (var count = 0; count < table.Columns.Count; count++)
            {
                DataColumn col = table.Columns[count];
                if (col.ColumnName == chartReport.SeriesField.ResultSetFieldName)
                {
                    valueslist[count] = targetseries;
                }
                else if(chartReport.DataFields.Any(x => x.ResultSetFieldName == col.ColumnName))
                {
                    if(col.DataType.IsValueType)
                    {
                        valueslist[count] = DBNull.Value;    
                    }
                    else
                    {
                        valueslist[count] = null;    
                    }
                    
                }
            }
            table.Rows.Add(valueslist.ToArray());
        }

        /// <summary>
        /// For charts the grouping columns are the series, when set, then the category. For other
        /// reports they are the grouped fields in Group order with duplicates removed, followed by
        /// any existing sort companions, so summary rows also split on the sortable value.
        /// </summary>
        private static string[] GetReportGroupColumns(IReport report, DataTable table)
        {
            List<string> groupcolumns = new List<string>();
            if (report is ChartReport)
            {
                var chartreport = report as ChartReport;
                if (chartreport.SeriesField != null)
                {
                    groupcolumns.Add(chartreport.SeriesField.ResultSetFieldName);
                }
                groupcolumns.Add(chartreport.CategoryField.ResultSetFieldName);
            }
            else
            {
                groupcolumns = report.GetFields().Where(x => x.Group > 0).OrderBy(y => y.Group).Select(z => z.ResultSetFieldName).Distinct().ToList();

                var sortablecols = new List<string>();
                foreach (var groupcolumn in groupcolumns)
                {
                    if (table.Columns.Contains(groupcolumn + _sortcolumnsuffix))
                    {
                        sortablecols.Add(groupcolumn + _sortcolumnsuffix);
                    }
                }
                groupcolumns.AddRange(sortablecols);
            }

            return groupcolumns.ToArray();
        }

        /// <summary>
        /// Chart sort keys are the series first, then every field with a direction in SortOrder
        /// order, including SortOrder 0. Summary quick reports put explicit sorts before the
        /// groups; detail quick reports put groups before sorts; other reports use explicit sorts
        /// with a positive SortOrder.
        /// </summary>
        private static IEnumerable<IReportField> GetReportSortFields(IReport report)
        {
            if (report is ChartReport)
            {
                var chartreport = report as ChartReport;
                var sortfields = new List<IReportField>();
                if (chartreport.SeriesField != null)
                {
                    sortfields.Add(chartreport.SeriesField);
                }
                sortfields.AddRange(report.GetFields().Where(x => x.SortDirection != SortDirection.None).OrderBy(y => y.SortOrder));
                return sortfields;
            }
            else if (report is QuickReport)
            {
                var sortfields = new List<IReportField>();
                if ((report as QuickReport).Summary)
                {
                    sortfields.AddRange(report.GetFields().Where(x => (x.SortDirection != SortDirection.None) && (x.SortOrder > 0)).OrderBy(y => y.SortOrder));
                    sortfields.AddRange(report.GetFields().Where(x => x.Group > 0).OrderBy(y => y.Group));
                }
                else
                {
                    sortfields.AddRange(report.GetFields().Where(x => x.Group > 0).OrderBy(y => y.Group));
                    sortfields.AddRange(report.GetFields().Where(x => (x.SortDirection != SortDirection.None) && (x.SortOrder > 0)).OrderBy(y => y.SortOrder));
                }

                return sortfields;
            }

            return report.GetFields().Where(x => x.SortDirection != SortDirection.None && x.SortOrder > 0).OrderBy(y => y.SortOrder);
        }

        /// <summary>
        /// CaseSensitive is switched on so groups differing only in case stay apart in Select and
        /// Compute, and restored at the end. Group columns are formatted with renaming, so grouping
        /// uses the formatted text: a date shown as month and year groups by month. The filter
        /// template quotes string and date columns: groups Region and Year give Region='{0}' AND
        /// Year={1}, filled per row as Region='North' AND Year=2020.
        /// </summary>
        private DataTable CreateSummaryData(List<IReportField> formatcolumns, List<IReportField> aggregatefields, DataTable detailresults, IReport report, Boolean distinct)
        {
            var casesensitive = detailresults.CaseSensitive;
            detailresults.CaseSensitive = true;
            ApplyFieldFormatsToDataTable(detailresults, report, formatcolumns, true);

            var groupcolumns = GetReportGroupColumns(report, detailresults);

            DataTable summaryresults;
            // With distinct, one row per group combination is made; without it, every detail row
            // is kept and its aggregate columns replaced, as charts need.
            if (distinct)
            {
                summaryresults = detailresults.DefaultView.ToTable(true, groupcolumns);
            }
            else
            {
                summaryresults = detailresults.Copy();
            }

            var filter = string.Empty;
            for (var ctr = 0; ctr < groupcolumns.Length; ctr++)
            {
                if (ctr > 0)
                {
                    filter += " AND ";
                }

                var type = summaryresults.Columns[groupcolumns[ctr]].DataType;
                if (type == typeof(String) || type == typeof(DateTime))
                {
                    filter += summaryresults.Columns[groupcolumns[ctr]].ColumnName + "='{" + ctr.ToString() + "}'";
                }
                else
                {
                    filter += summaryresults.Columns[groupcolumns[ctr]].ColumnName + "={" + ctr.ToString() + "}";
                }
            }

            foreach (var aggfield in aggregatefields)
            {
                // With distinct, a field whose column is already present, such as a group column,
                // is skipped; without distinct, the detail column is removed and re-added with the
                // aggregate's type so each row holds its group's value.
                if (!(summaryresults.Columns.Contains(aggfield.ResultSetFieldName) & distinct))
                {
                    if (!distinct)
                    {
                        summaryresults.Columns.Remove(aggfield.ResultSetFieldName);
                    }
                    var type = GetAggDataType(aggfield);
                    summaryresults.Columns.Add(aggfield.ResultSetFieldName, type);

                    var expression = string.Empty;
                    if (aggfield.SummaryType == SummaryTypes.None)
                    {
                        //if no sumtotal, we use maximum to get a mox aggregate function without group fields 
                        aggfield.SummaryType = SummaryTypes.Max;
                        // SummaryType is set back to None right after building the expression, so
                        // the report field ends unchanged.
                        expression = CreateAggregateExpressionString(aggfield, aggfield.SummaryType);
                        aggfield.SummaryType = SummaryTypes.None;
                    }
                    else
                    {
                        expression = CreateAggregateExpressionString(aggfield, aggfield.SummaryType);
                    }
                    foreach (DataRow row in summaryresults.Rows)
                    {
                        var tempfilter = filter;
                        var targetvalues = groupcolumns.Select(x => row[x].ToString().Replace("'", "''")).ToArray();
                        var finalfilter = string.Format(tempfilter, targetvalues);
                        // Distinct counts are made by copying the group's detail rows and counting
                        // the distinct values of the column.
                        if (aggfield.SummaryType == SummaryTypes.CountDistinct)
                        {
                            var datarows = detailresults.Select(finalfilter);
                            var table = detailresults.Clone();
                            foreach (DataRow row2 in datarows)
                            {
                                table.ImportRow(row2);
                            }

                            row[aggfield.ResultSetFieldName] = table.DefaultView.ToTable(true, aggfield.ResultSetFieldName).Rows.Count;
                        }
                        else
                        {
                            row[aggfield.ResultSetFieldName] = detailresults.Compute(expression, finalfilter);
                        }
                    }
                }
            }
            // The grouped field with the highest Group number gets an X_GroupCount column counting
            // its detail rows per summary row.
            var groupingfields = report.GetFields().Where(f => f.Group > 0).OrderByDescending(f => f.Group);
            if (groupingfields.Any())
            {
                var groupedfield = groupingfields.First();
                var resultsetfieldname = groupedfield.ResultSetFieldName;
                // the subtotal display the subtotal for the grouping fields
                summaryresults.Columns.Add(resultsetfieldname + "_GroupCount", typeof(int));
                var expression = CreateAggregateExpressionString(groupedfield, SummaryTypes.Count);
                foreach (DataRow row in summaryresults.Rows)
                {
                    var tempfilter = filter;
                    var targetvalues = groupcolumns.Select(x => row[x].ToString().Replace("'", "''")).ToArray();
                    var finalfilter = string.Format(tempfilter, targetvalues);
                    row[resultsetfieldname + "_GroupCount"] = detailresults.Compute(expression, finalfilter);
                }
            }
            detailresults.CaseSensitive = casesensitive;
            return SortSummaryDataTable(report, summaryresults);
        }

        /// <summary>
        /// Count types give Int32. An average over an int field becomes decimal so fractions
        /// survive: the average of 1 and 2 stays 1.5. Other types keep the field's effective type,
        /// Int64 averages included.
        /// </summary>
        private static Type GetAggDataType(IReportField aggfield)
        {
            if (aggfield.SummaryType == SummaryTypes.Count || aggfield.SummaryType == SummaryTypes.CountDistinct)
            {
                return typeof(Int32);
            }
            if (aggfield.SummaryType == SummaryTypes.Average && aggfield.Field.EffectiveDataType == typeof(int))
            {
                return typeof(decimal);
            }
            return aggfield.Field.EffectiveDataType;
        }

        /// <summary>
        /// Builds a DataTable sort string from the report's sort fields, using the sort companion
        /// when it exists and skipping fields missing from the table: Date descending with
        /// Date_Sort present and Name ascending give Date_Sort DESC,Name ASC. An empty sort string
        /// keeps the current order. The result is always a new table.
        /// </summary>
        private static DataTable SortSummaryDataTable(IReport report, DataTable summaryresults)
        {
            var sortfields = GetReportSortFields(report);
            var sortstring = new StringBuilder();
            if (sortfields.Any())
            {
                foreach (var sortfield in sortfields)
                {
                    var direction = sortfield.SortDirection == SortDirection.Descending ? "DESC" : "ASC";
                    string columnname = null;
                    if (summaryresults.Columns.Contains(sortfield.ResultSetFieldName + _sortcolumnsuffix))
                    {
                        columnname = sortfield.ResultSetFieldName + _sortcolumnsuffix;
                    }
                    else if (summaryresults.Columns.Contains(sortfield.ResultSetFieldName))
                    {
                        columnname = sortfield.ResultSetFieldName;
                    }
                    if (columnname != null)
                    {
                        sortstring.Append(columnname + " " + direction + ",");
                    }
                }
                if (sortstring.Length > 0)
                {
                    sortstring.Remove(sortstring.Length - 1, 1);
                }
            }

            DataTable summaryresult = summaryresults.Clone();
            foreach (var row in summaryresults.Select(string.Empty, sortstring.ToString()))
            {
                summaryresult.ImportRow(row);
            }

            return summaryresult;
        }

        /// <summary>
        /// A field is formatted when it uses the default format and its data field has one, when it
        /// has its own format and does not use the default, or when it has a display expression.
        /// </summary>
        private void ApplyFieldFormatsToDataTable(DataTable table, IReport report, List<IReportField> groupFields, bool renameColumns)
        {
            foreach (var reportfield in groupFields)
            {
                var shoulduserformat = (reportfield.UseDefaultFormat) && (!string.IsNullOrEmpty(reportfield.Field.Format));
                var shoulduselocalformat = (!reportfield.UseDefaultFormat) && (!string.IsNullOrEmpty(reportfield.Format));
                var shouldconvertdisplaycolumn = !string.IsNullOrEmpty(reportfield.DisplayExpression);
                if (shoulduserformat || shoulduselocalformat || shouldconvertdisplaycolumn)
                {
                    ApplyFieldFormatToDataTable(reportfield, table, report, renameColumns);
                }
            }
        }

        /// <summary>
        /// Writes a formatted string copy of a column. The source is X, or X_Original when an
        /// earlier pass already renamed it. The new column is X_n, n being this field's position
        /// among report fields sharing its data field, so a second Date field writes Date_1. With
        /// renaming, X becomes X_Original, X_n takes the name X and its sort column becomes X_Sort;
        /// without it, the sort column is named after the source column and X_n stays beside X.
        /// Only DateTime fields and display expressions get a sort column.
        /// </summary>
        private void ApplyFieldFormatToDataTable(IReportField field, DataTable table, IReport report, bool renameColumns)
        {
            bool shouldconvertdisplaycolumn = !String.IsNullOrEmpty(field.DisplayExpression);
            var currentcolumnname = field.ResultSetFieldName;
            if(table.Columns.Contains(currentcolumnname + "_Original"))
            {
                currentcolumnname = currentcolumnname + "_Original";
            }

            var duplicates = string.Empty;
            var reportfieldindex = 0;
            foreach (var reportfield in report.GetFields().Where(x => x.Field == field.Field))
            {
                if (field == reportfield)
                {
                    duplicates = reportfieldindex.ToString();
                }
                reportfieldindex++;
            }
            var newcolumnname = currentcolumnname + "_" + duplicates;
            var sortablecolumnname = newcolumnname + _sortcolumnsuffix;
            if(!renameColumns)
            {
                sortablecolumnname = currentcolumnname + _sortcolumnsuffix;
            }

            var format = field.UseDefaultFormat ? field.Field.Format : field.Format;

            if (!table.Columns.Contains(newcolumnname))
            {
                table.Columns.Add(newcolumnname, typeof(string));
            }

            if ((field.Field.EffectiveDataType == typeof(DateTime)) || shouldconvertdisplaycolumn)
            {
                table.Columns.Add(sortablecolumnname, typeof(string));
            }

            try
            {
                foreach (DataRow row in table.Rows)
                {
                    // Display-expression fields take the already evaluated X_Display text; null
                    // and DBNull become an empty string.
                    if (shouldconvertdisplaycolumn)
                    {
                        //Display column already converted
                        row[newcolumnname] = row[currentcolumnname + _displaycolumnsuffix];
                    }
                    else if (row[currentcolumnname] == null || row[currentcolumnname] is DBNull)
                    {
                        row[newcolumnname] = string.Empty;
                    }
                    else
                    {
                        if ((field.Field.EffectiveDataType == typeof(DateTime)) && (!(row[currentcolumnname] is DateTime)))
                        {
                            //There's a bug with some DataSources that are assuming all parameters are strings
                            row[newcolumnname] = string.Format(format, DateTime.Parse(row[currentcolumnname].ToString()));
                        }
                        else
                        {
                            // string.Format takes the field's composite format, such as {0:MMM
                            // yyyy}, with the cell as its single argument.
                            row[newcolumnname] = string.Format(format, row[currentcolumnname]);
                        }
                    }

                    //Calculate the sortable value -these always come back as type string, so we don't need to worry about missing column mapping problems
                    if (field.Field.EffectiveDataType == typeof(DateTime))
                    {
                        if (row[currentcolumnname] == null || row[currentcolumnname] is DBNull)
                        {
                            row[sortablecolumnname] = String.Empty;
                        }
                        else
                        {
                            var convertedsortvalue = string.Empty;
                            if (row[currentcolumnname] is DateTime)
                            {
                                convertedsortvalue = GetSortFormatString(format, (DateTime)row[currentcolumnname]);
                            }
                            else
                            {
                                convertedsortvalue = GetSortFormatString(format, DateTime.Parse(row[currentcolumnname].ToString()));
                            }
                            row[sortablecolumnname] = convertedsortvalue;
                        }
                    }
                    else if (shouldconvertdisplaycolumn)
                    {
                        row[sortablecolumnname] = row[currentcolumnname];
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Error converting column {0} with format {1}: {2}", currentcolumnname, format, ex);
                throw;
            }

            if (renameColumns)
            {
                // When the source was X_Original, removing that marker from X_Original_n leaves
                // X_n, so the field's ResultSetFieldName changes to X_n and the formatted column
                // is named after it.
                if (currentcolumnname.Contains("_Original"))
                {
                    field.ResultSetFieldName = newcolumnname.Replace("_Original", "");
                    table.Columns[newcolumnname].ColumnName = field.ResultSetFieldName;
                    if (table.Columns.Contains(newcolumnname + _sortcolumnsuffix))
                    {
                        table.Columns[newcolumnname + _sortcolumnsuffix].ColumnName = field.ResultSetFieldName + _sortcolumnsuffix;
                    }
                }
                else
                {
                    table.Columns[field.ResultSetFieldName].ColumnName = field.ResultSetFieldName + "_Original";
                    table.Columns[newcolumnname].ColumnName = field.ResultSetFieldName;
                    if (table.Columns.Contains(newcolumnname + _sortcolumnsuffix))
                    {
                        table.Columns[newcolumnname + _sortcolumnsuffix].ColumnName = field.ResultSetFieldName + _sortcolumnsuffix;
                    }
                }
            }
        }

        /// <summary>
        /// Maps common date display formats to text that sorts chronologically: {0:d} gives the ISO
        /// form 2021-03-05T00:00:00, day formats give 05, weekday formats give the day number from
        /// 0 for Sunday, month names give 03, and year-month formats give 202103. Months thus sort
        /// 01 to 12 rather than alphabetically as Apr, Aug, Dec. Any other format sorts by its own
        /// formatted text.
        /// </summary>
        private static string GetSortFormatString(string formatstring, DateTime value)
        {
            if (formatstring == "{0:d}")
            {
                return value.ToString("s");
            }
            if (formatstring == "{0:dd}")
            {
                return value.Day.ToString().PadLeft(2, '0');
            }
            if (formatstring == "{0:dddd}")
            {
                return value.DayOfWeek.ToString("D");
            }
            if (formatstring == "{0:ddd}")
            {
                return value.DayOfWeek.ToString("D");
            }
            if (formatstring == "{0:MMMM}")
            {
                return value.Month.ToString().PadLeft(2, '0');
            }
            if (formatstring == "{0:MMM}")
            {
                return value.Month.ToString().PadLeft(2, '0');
            }
            if (formatstring == "{0:y}")
            {
                return value.Year.ToString() + value.Month.ToString().PadLeft(2, '0');
            }
            if (formatstring == "{0:MMM yyyy}")
            {
                return value.Year.ToString() + value.Month.ToString().PadLeft(2, '0');
            }
            return string.Format(formatstring, value);
        }

        /// <summary>
        /// Creates a blank QuickReport wired with this engine's services; several references are
        /// passed as null.
        /// </summary>
        private QuickReport CreateTempQuickReport()
        {
            var quickreport = new QuickReport();
            quickreport.SetReferences(_security, _localizer, _plugins, null, null, null, _evalcontextfactory, _logger, _datadictionary, _projectSettings, _applicationSettings, null, null, _users);
            return quickreport;
        }

        /// <summary>
        /// For each group filter, adds a column named grouped field, aggregate field and function,
        /// for example Customer_Amount_Sum, holding the aggregate over all rows sharing the grouped
        /// value, or the comma-joined distinct texts for Concatenate. Aggregates are computed once
        /// per key through DataTable.Compute, and an existing column is reused. Rows are then
        /// filtered by one predicate built from all group filters into a new table; the added
        /// columns stay until column pruning.
        /// </summary>
        private DataTable ApplyGroupFilter(DataTable table, IReport report)
        {
            foreach (var groupfilter in report.GroupFilterConditions)
            {
                var newfieldname = groupfilter.GroupedField.ResultSetFieldName + "_" + groupfilter.AggregateField.ResultSetFieldName + "_" + groupfilter.AggregateFunction.ToString();
                DataColumn groupedfield = null;
                if (!table.Columns.Contains(newfieldname))
                {
                    if (groupfilter.AggregateFunction != SummaryTypes.Concatenate)
                    {
                        groupedfield = table.Columns.Add(newfieldname, groupfilter.AggregateField.Field.DataType);
                    }
                    else
                    {
                        groupedfield = table.Columns.Add(newfieldname, typeof(String));
                    }
                    
                    var expression = CreateAggregateExpressionString(groupfilter.AggregateField, groupfilter.AggregateFunction);
                    if (groupfilter.AggregateFunction != SummaryTypes.Concatenate)
                    {
                        var datamap = new Dictionary<String, Object>();
                        foreach (DataRow row in table.Rows)
                        {
                            var keyvalue = row[groupfilter.GroupedField.ResultSetFieldName].ToString().Replace("'", "''").ToString();
                            var filter = groupfilter.GroupedField.ResultSetFieldName + "='" + keyvalue + "'";
                            if (!datamap.ContainsKey(keyvalue))
                            {
                                datamap.Add(keyvalue, table.Compute(expression, filter));
                            }
                        }

                        foreach (DataRow row in table.Rows)
                        {
                            var keyvalue = row[groupfilter.GroupedField.ResultSetFieldName].ToString().Replace("'", "''").ToString();
                            row[groupedfield] = datamap[keyvalue];
                        }
                    }
                    else
                    {
                        var listmap = new Dictionary<String, HashSet<string>>();
                        foreach (DataRow row in table.Rows)
                        {
                            var keyvalue = row[groupfilter.GroupedField.ResultSetFieldName].ToString().Replace("'", "''").ToString();
                            var concatenatingField = row[groupfilter.AggregateField.ResultSetFieldName].ToString();
                            if (!listmap.ContainsKey(keyvalue))
                            {
                                listmap.Add(keyvalue, new HashSet<string>());
                                listmap[keyvalue].Add(concatenatingField);
                            }
                            else
                            {
                                listmap[keyvalue].Add(concatenatingField);
                            }
                        }

                        foreach (DataRow row in table.Rows)
                        {
                            var keyvalue = row[groupfilter.GroupedField.ResultSetFieldName].ToString().Replace("'", "''").ToString();
                            row[groupedfield] = ConvertHashSetToString(listmap[keyvalue]);
                        }
                    }
                }
            }

            // The predicate combines all group filters through their connections, so a row is kept
            // only if the combined condition holds.
            var predicate = CreateGroupPredicate(report.GroupFilterConditions.ToList());
            DataTable filteredtable = table.Clone();
            foreach (DataRow row in table.Select(predicate))
            {
                filteredtable.ImportRow(row);
            }
            _logger.InfoFormat("Report {0} had groupfilter {1} applied, reducing records from {2} to {3}", report.Name, predicate, table.Rows.Count, filteredtable.Rows.Count);
            return filteredtable;
        }

        /// <summary>
        /// Joins values with comma and space in the set's enumeration order, then trims: a and b
        /// give a, b. An empty set gives an empty string.
        /// </summary>
        private static string ConvertHashSetToString(HashSet<string> values)
        {
            var stringbuilder = new StringBuilder();
            foreach (var value in values)
            {
                if (stringbuilder.Length > 0) { stringbuilder.Append(", "); }
                stringbuilder.Append(value);
            }

            return stringbuilder.ToString().Trim();
        }

        /// <summary>
        /// Only the first character of each database delimiter is used.
        /// </summary>
        private static string CreateAggregateExpressionString(IReportField field, SummaryTypes summaryfunction)
        {
            char bdelim = field.Field.Table.Database.BeginDelimiter[0];
            char edelim = field.Field.Table.Database.EndDelimiter[0];
            return CreateAggregateExpressionString(field.ResultSetFieldName, bdelim, edelim, summaryfunction);
        }

        /// <summary>
        /// Builds aggregate text for DataTable.Compute: COUNT and COUNTDISTINCT become a count
        /// function, with DISTINCT for the latter, NONE becomes the bare delimited column, and any
        /// other type becomes a function named by the enum value with the column as its argument.
        /// The text is produced with default output options.
        /// </summary>
        private static string CreateAggregateExpressionString(string fieldname, char bdelim, char edelim, SummaryTypes summaryfunction)
        {
            AggregateFunctionType aggtype = summaryfunction.ToAggregateFunctionType();
            var expression = new DbObject() { Field = fieldname.ToIdentifier(bdelim, edelim) };
            SQLServices.IExpression parsedexpression;
            if (aggtype == AggregateFunctionType.COUNT || aggtype == AggregateFunctionType.COUNTDISTINCT)
            {
                parsedexpression = new CountFunction { HasDistinct = aggtype == AggregateFunctionType.COUNTDISTINCT, CountExpression = expression };
            }
            else if (aggtype == AggregateFunctionType.NONE)
            {
                parsedexpression = expression;
            }
            else
            {
                parsedexpression = new GenericFunction() { FunctionName = aggtype.ToString(), Arguments = { expression } };
            }
            GenerateSQLStatementVisitor visitor = new GenerateSQLStatementVisitor(new SQLOutputOptions());
            parsedexpression.Accept(visitor);
            return visitor.SQLText.ToString();
        }

        /// <summary>
        /// The first condition's Connection is cleared so the predicate does not begin with a
        /// connector, and this change stays on the condition. Output uses the MSACCESS date format
        /// and forced square-bracket delimiters without prefixes, for use with DataTable.Select.
        /// </summary>
        private static string CreateGroupPredicate(List<IGroupFilterCondition> filterconditions)
        {
            filterconditions[0].Connection = null;
            IPredicate builtpredicate = filterconditions.ToPredicate();
            GenerateSQLStatementVisitor outputvisitor = new GenerateSQLStatementVisitor(new SQLOutputOptions
            {
                DateTimeOutputFormat = DateTimeFormat.MSACCESS,
                DefaultDelimiters = @"[]",
                ForceDelimiters = true,
                UseDatabasePrefix = false,
                UseSchemaPrefix = false,
                UseTablePrefix = false
            });
            builtpredicate.Accept(outputvisitor);
            return outputvisitor.SQLText.ToString();
        }

        /// <summary>
        /// Collects the child-key strings of the distinct exclusion rows, then keeps main rows
        /// whose parent-key string is absent. Values are compared by ToString, so an int 7 and a
        /// string 7 match: a main row with key 7 is dropped when the exclusion query returned 7.
        /// </summary>
        private static DataTable ApplyExcludeFilter(DataTable table, DataTable excludetable, List<string> parentkeylist, List<string> childkeylist)
        {
            var excludetablekeylist = new HashSet<string>();
            foreach (DataRow row in excludetable.DefaultView.ToTable(true).Rows)
            {
                string key = GetRowKeyValue(childkeylist, row);
                if (!excludetablekeylist.Contains(key))
                {
                    excludetablekeylist.Add(key);
                }
            }

            var newtable = table.Clone();
            foreach (DataRow row in table.Rows)
            {
                string key = GetRowKeyValue(parentkeylist, row);
                if (!excludetablekeylist.Contains(key))
                {
                    newtable.ImportRow(row);
                }
            }
            return newtable;
        }

        /// <summary>
        /// A null character follows each value, so the keys AB with C and A with BC build different
        /// strings.
        /// </summary>
        private static string GetRowKeyValue(List<string> keylist, DataRow row)
        {
            var keystringbuilder = new StringBuilder();
            foreach (var key in keylist)
            {
                keystringbuilder.Append(row[key].ToString()).Append('\0');
            }
            return keystringbuilder.ToString();
        }

        /// <summary>
        /// Finds the first join on the path from the focus table toward the exclusion condition's
        /// table and records its field pairs, the focus-table side in parentkeys and the other side
        /// in childkeys. Same-table exclusions and joins with a complex expression are logged and
        /// leave both lists empty.
        /// </summary>
        private void FillKeyCollections(Table destination, Table focustable, List<Field> parentkeys, List<Field> childkeys)
        {
            if (destination.ID == focustable.ID)
            {
                _logger.Error("Data engine does not support exclude filters on same table as attach point table");
                return;
            }

            var fromclausebuilder = new FromClauseBuilder(true, _datadictionary, _projectSettings.DefaultHowToFilterUnfavoredTable, null);
            Join table1join = fromclausebuilder.GetFirstJoinInPath(focustable, destination);

            if (!string.IsNullOrEmpty(table1join.ComplexExpression))
            {
                _logger.Error("Data engine does not support exclude filters on tables with complex join expressions");
                return;
            }

            foreach (IJoinExpression joinexpression in table1join.Expressions)
            {
                if (table1join.ParentTable == focustable)
                {
                    parentkeys.Add(joinexpression.ParentField);
                    childkeys.Add(joinexpression.ChildField);
                }
                else
                {
                    parentkeys.Add(joinexpression.ChildField);
                    childkeys.Add(joinexpression.ParentField);
                }
            }
        }

        /// <summary>
        /// With caching, the first call for a report sets every parameter condition to Ignore, adds
        /// each parameter field as a hidden field when missing, runs the report unfiltered, stores
        /// the table and re-enables the conditions. Each cached call then filters that table in
        /// memory with the current parameter values. Without caching the report runs with its
        /// conditions on every call. Both paths block on Result.
        /// </summary>
        public DataTable RetrieveDataForLinkedReport(ILinkedReport linkedreport, bool cacheresults)
        {
            DataTable subresults = null;
            if (cacheresults)
            {
                DataTable results;
                if (_cachedsubreports.ContainsKey(linkedreport.Report.ID))
                {
                    results = _cachedsubreports[linkedreport.Report.ID];
                }
                else
                {
                    linkedreport.Parameters.ForEach(x => x.Condition.Ignore = true);
                    foreach (var parameter in linkedreport.Parameters)
                    {
                        parameter.Condition.Ignore = true;
                        if (linkedreport.Report.GetField(parameter.Condition.Field.Name) == null)
                        {
                            linkedreport.Report.AddField(parameter.Condition.Field).Display = false;
                        }
                    }
                    results = RetrieveDataForReportAsync(linkedreport.Report).Result;
                    _cachedsubreports.Add(linkedreport.Report.ID, results);
                    linkedreport.Parameters.ForEach(x => x.Condition.Ignore = false);
                }
                // The ResultSetFieldName values set during the cached run are the column names the
                // filter refers to.
                var aliaslist = CreateAliasListForReport(linkedreport.Report);
                var filter = ConvertParametersToDataTableSyntax(linkedreport.Parameters.Select(x => x.Condition).ToList(), aliaslist);
                _logger.InfoFormat("Using filter {0}", filter);
                subresults = results.Clone();
                foreach (DataRow result in results.Select(filter))
                {
                    subresults.ImportRow(result);
                }
                _logger.InfoFormat("{0} rows in result set", subresults.Rows.Count);
            }
            else
            {
                subresults = RetrieveDataForReportAsync(linkedreport.Report).Result;
            }

            return subresults;
        }

        /// <summary>
        /// Builds a DataTable filter from the parameter conditions. The first connection is cleared
        /// for the build and restored after; later conditions without a connection are given AND, a
        /// change that stays. Values are queued in condition order and written into the text in
        /// place of variable references.
        /// </summary>
        private static string ConvertParametersToDataTableSyntax(List<IFilterCondition> parameters, Dictionary<Field, string> aliaslist)
        {
            if (parameters.Count == 0)
            {
                return string.Empty;
            }

            var originalfirstconnection = parameters[0].Connection;
            parameters[0].Connection = null;
            for (int i = 1; i < parameters.Count; i++)
            {
                if (parameters[i].Connection == null)
                {
                    parameters[i].Connection = new AndConnection();
                }
            }

            IPredicate builtpredicate = parameters.ToPredicate();
            SQLOutputOptions outputoptions = new SQLOutputOptions
            {
                AliasList = aliaslist,
                ReplaceFieldReferenceWithAlias = true,
                DateTimeOutputFormat = DateTimeFormat.MSACCESS,
                DefaultDelimiters = @"[]",
                ForceDelimiters = true,
                UseDatabasePrefix = false,
                UseSchemaPrefix = false,
                UseTablePrefix = false,
                ReplaceVariableReferenceWithValue = true,
                VariableReferenceValues = new Queue<object>()
            };
            foreach (var parameter in parameters)
            {
                foreach (var value in parameter.Values)
                {
                    // For fields with a value converter the table holds converted values under the
                    // alias, since ApplyValueConverter renames the converted column, so the
                    // condition's Value is compared rather than EvaluatedValue, which
                    // ApplyValueConverterToFilter replaces with ConvertBack results.
                    if (!string.IsNullOrEmpty(parameter.Field.ValueConverter))
                    {
                        outputoptions.VariableReferenceValues.Enqueue(value.Value);
                    }
                    else
                    {
                        outputoptions.VariableReferenceValues.Enqueue(value.EvaluatedValue);
                    }

                }
            }
            HandleAliasesSQLStatementVisitor visitor = new HandleAliasesSQLStatementVisitor(outputoptions);
            builtpredicate.Accept(visitor);

            GenerateSQLStatementVisitor outputvisitor = new GenerateSQLStatementVisitor(outputoptions);
            builtpredicate.Accept(outputvisitor);

            parameters[0].Connection = originalfirstconnection;
            return outputvisitor.SQLText.ToString();
        }

        /// <summary>
        /// Maps each data field to the ResultSetFieldName of the first report field using it.
        /// </summary>
        private Dictionary<Field, string> CreateAliasListForReport(IReport report)
        {
            Dictionary<Field, string> aliaslist = new Dictionary<Field, string>();
            foreach (var field in GetFieldsCollectionForReport(report))
            {
                if (!aliaslist.ContainsKey(field.Field))
                {
                    aliaslist.Add(field.Field, field.ResultSetFieldName);
                }
            }
            return aliaslist;
        }

        /// <summary>
        /// Counts one for the field plus the depth of each involved field that is itself an
        /// expression, summed rather than maximised: a field using two plain expression fields
        /// scores 1 + 1 + 1 = 3.
        /// </summary>
        private int CalculateNestedExpressionDepth(CalculatedField field)
        {
            var totalexpressions = 1;
            foreach (Field involvedfield in field.FieldList)
            {
                if ((involvedfield is CalculatedField) && (involvedfield.ToCalculatedField().ExpressionType == ExpressionTypes.Expression))
                {
                    totalexpressions += CalculateNestedExpressionDepth(involvedfield.ToCalculatedField());
                }
            }
            return totalexpressions;
        }

        /// <summary>
        /// Gathers the conditional formats of label and quick report fields. The list is new but
        /// the format objects are the report's own, so condition rewrites in
        /// ConvertReportToSQLStatementBuilder persist on the report.
        /// </summary>
        private List<ConditionalFormat> GetConditionalFormatsForReport(IReport report)
        {
            var formats = new List<ConditionalFormat>();
            foreach (IReportField reportfield in GetFieldsCollectionForReport(report))
            {
                if (reportfield is LabelField)
                {
                    formats.AddRange((reportfield as LabelField).ConditionalFormats);
                }
                if (reportfield is QuickReportField)
                {
                    formats.AddRange((reportfield as QuickReportField).ConditionalFormats);
                }
            }
            return formats;
        }
    }
}
