using DrasaLio.ConfigurationManager;
using DrasaLio.ConnectionManagement;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.DataEngine;
using DrasaLio.EFModels;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Data;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// The report engine: the reports, templates and tags of the project, and running reports with the data the data engine retrieves.
    /// </summary>
    public class ReportEngine : IReportEngine
    {
        private readonly IDataEngineManager _dataEngineManager;
        private readonly IPluginRepository _plugins;
        private readonly IDataDictionary _dataDictionary;
        private readonly ILogger<ReportEngine> _logger;
        private readonly Lazy<IReportCollection> _reports;

        public ReportEngine(IDataDictionary dataDictionary, ISecurity security, ILocalizer localizer, IPluginRepository plugins, IContextFactory context,
            ILogger<ReportEngine> logger, IProjectSettings projsettings, IApplicationSettings appsettings, IEnvironmentSettings environment, ILicenseManager licenseManager,
            IUserSettingsCollection users, IDbContextFactory<DrasaLioAppContext> contextFactory, ISubreportProvider subreportStorage, IDataEngineManager dataEngineManager)
        {
            _dataDictionary = dataDictionary;
            _plugins = plugins;
            _logger = logger;
            _dataEngineManager = dataEngineManager;
            SubreportStorage = subreportStorage;
            Templates = new TemplateCollection(contextFactory, environment, appsettings);
            var tags = new TagCollection(security, localizer, contextFactory);
            tags.LoadCollection();
            tags.CreateDefaultTags(localizer);
            Tags = tags;
            // The reports are loaded on first use: loading a report sets references back to this engine.
            _reports = new Lazy<IReportCollection>(() => new ReportCollection(dataDictionary, security, localizer, plugins, Templates, Tags, context, logger,
                projsettings, appsettings, licenseManager, this, users, contextFactory));
        }

        public IReportCollection Reports => _reports.Value;

        public ITemplateCollection Templates { get; }

        public ITagCollection Tags { get; }

        public ISubreportProvider SubreportStorage { get; }

        public string Error { get; private set; }

        private IDataEngine GetDataEngine(IReport report)
        {
            if (report.DataEngine == null)
            {
                report.DataEngine = _dataEngineManager.GetDataEngine();
            }
            return report.DataEngine;
        }

        public async Task<bool> RetrieveDataForReportAsync(IReport report, CancellationToken ct = default)
        {
            Error = null;
            IDataEngine engine = GetDataEngine(report);
            _logger.InfoFormat("Retrieving data for report {0}", report.Name);
            report.ResultSet = await engine.RetrieveDataForReportAsync(report, ct);
            if (report.ResultSet == null)
            {
                Error = engine.Error;
                _logger.ErrorFormat("Retrieving data for report {0} failed: {1}", report.Name, Error);
                return false;
            }

            foreach (IReport appended in report.AppendedReports)
            {
                if (!await RetrieveDataForReportAsync(appended, ct))
                {
                    return false;
                }
            }
            return true;
        }

        public bool RetrieveDataForLinkedReport(IReport report, ILinkedReport linkedReport, bool cacheResults)
        {
            Error = null;
            IDataEngine engine = GetDataEngine(report);
            linkedReport.Report.DataEngine = engine;
            linkedReport.Report.ResultSet = engine.RetrieveDataForLinkedReport(linkedReport, cacheResults);
            if (linkedReport.Report.ResultSet == null)
            {
                Error = engine.Error;
                return false;
            }
            return true;
        }

        public async Task<bool> RunReportAsync(IReport report)
        {
            if (!await RetrieveDataForReportAsync(report))
            {
                return false;
            }

            ReportResult result = report.CreateLayout(CancellationToken.None);
            if (result != ReportResult.Success)
            {
                Error = result.ToString();
                _logger.ErrorFormat("Creating the layout of report {0} returned {1}", report.Name, result);
                return false;
            }
            return true;
        }

        public async Task<IReport> CreateSQLPassThroughReportAsync(string sqlstatement, ReportTypes reporttype, Database database, IDataSource datasource,
            List<Parameter> parameters = null, CancellationToken ct = default)
        {
            Error = null;
            parameters ??= new List<Parameter>();
            IDataEngine engine = _dataEngineManager.GetDataEngine();

            // Run the statement once to learn the columns it returns.
            DataTable schema = await Task.Run(() => engine.RetrieveDataForSQLStatement(sqlstatement, parameters.Select(p => p.Value).ToArray(), datasource.Name), ct);
            if (schema == null)
            {
                Error = engine.Error;
                return null;
            }

            var table = new Table("SQLPassthrough") { Database = database };
            if (Reports.New(reporttype) is not Report report)
            {
                Error = $"A report of type {reporttype} can't run an SQL statement.";
                return null;
            }
            report.Passthrough = true;
            report.DataEngine = engine;
            var statement = new TableSQLStatement(_dataDictionary.Tables) { SQLStatement = sqlstatement, Table = table, Parameters = new ParameterCollection() };
            foreach (Parameter parameter in parameters)
            {
                statement.Parameters.Add(parameter);
                report.Parameters.Add(parameter);
                // the statement's placeholders are filled, in order, with the values of the report's pass-through parameter filters
                var condition = new Filtering.FilterCondition(new Field(table.Name + ".PASSTHROUGHPARAMETER_" + parameter.Name) { DataType = parameter.Type, Table = table },
                    parameter.MultiValue ? new Filtering.OperatorOneOf() : new Filtering.OperatorEquals());
                foreach (object value in parameter.MultiValue ? parameter.Value.ToString().Split(',') : new[] { parameter.Value })
                {
                    condition.Values.Add(value);
                }
                report.FilterConditions.Add(condition);
            }
            report.SQLStatements.Add(statement);

            foreach (DataColumn column in schema.Columns)
            {
                var field = new Field(table.Name + ".PASSTHROUGHFIELD_" + column.ColumnName) { Caption = column.ColumnName, DataType = column.DataType, Table = table };
                report.AddField(field);
            }
            return report;
        }

        public void ExecuteLinkAction(object value, IReport report, string linkPluginID)
        {
            var pluginID = Guid.Parse(linkPluginID);
            var plugin = _plugins.LinkActions.Instances.FirstOrDefault(x => Guid.TryParse(x.Metadata.Guid, out Guid guid) && guid == pluginID);
            if (plugin == null)
            {
                _logger.ErrorFormat("Link action plugin {0} was not found", linkPluginID);
                return;
            }
            _logger.InfoFormat("Calling link action plugin {0} for report {1}", plugin.Metadata.Name, report.Name);
            plugin.Value.PerformLinkAction(value, report, report.ResultSet);
        }
    }
}
