using DevExpress.XtraReports.UI;
using DrasaLio.Collections;
using DrasaLio.ConfigurationManager;
using DrasaLio.DataDictionary;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.Filtering;
using DrasaLio.Licensing;
using DrasaLio.Localization;
using DrasaLio.Plugins;
using DrasaLio.Security;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace DrasaLio.ReportEngine
{
    public class BatchReport : ReportBase, IBatchReport, IExportable
    {
        public List<IBatchReportTask> BatchReportTasks { get; set; }
        public IReportExportOptions ExportOptions { get; set; }

        private IReport _mainreport;

        public BatchReport()
        {
            BatchReportTasks = [];
            ExportOptions = new ReportExportOptions();
        }

        protected override void SaveReportTypeSpecificProperties(XmlElement root)
        {
            var doc = root.OwnerDocument;
            var tasksElement = doc.CreateElement("batchreporttasks");
            root.AppendChild(tasksElement);
            foreach (var task in BatchReportTasks)
            {
                var taskElement = doc.CreateElement("batchreporttask");
                task.Serialize(taskElement);
                tasksElement.AppendChild(taskElement);
            }
            ExportOptions.Serialize(root);
        }

        protected override void LoadReportTypeSpecificProperties(XmlNode root)
        {
            var tasksElements = root.SelectNodes("batchreporttasks/batchreporttask");
            BatchReportTasks.Clear();
            foreach (XmlNode taskElement in tasksElements)
            {
                var task = new BatchReportTask(_dataDictionary.Fields, _localizer, _contextFactory, _dataDictionary.Tables, _reports);
                task.Deserialize(taskElement);
                BatchReportTasks.Add(task);
            }
            ExportOptions = new ReportExportOptions();
            ExportOptions.Deserialize(root);
        }

        public override void SetReferences(ISecurity security, ILocalizer localizer, IPluginRepository plugins, ITemplateCollection templates, IReportCollection reports, ITagCollection tags, IContextFactory context, ILogger logger, IDataDictionary dataDictionary, IProjectSettings projsettings, IApplicationSettings appsettings, ILicenseManager licenseManager, IReportEngine reportEngine, IUserSettingsCollection users)
        {
            base.SetReferences(security, localizer, plugins, templates, reports, tags, context, logger, dataDictionary, projsettings, appsettings, licenseManager, reportEngine, users);
        }

        private void SetupMainReport()
        {
            _mainreport = BatchReportTasks[0].Report.Clone() as IReport;
            SetReportFilterValues(BatchReportTasks[0].AskAtRuntimeFilterValues, _mainreport);
            foreach (var task in BatchReportTasks.Skip(1))
            {
                var report = task.Report.Clone() as IReport;
                SetReportFilterValues(task.AskAtRuntimeFilterValues, report);
                _mainreport.AppendedReports.Add(report);
            }
            _mainreport.ExportOptions = ExportOptions;
            _ = _reportEngine.RetrieveDataForReportAsync(_mainreport).Result;
            if (_mainreport.ResultSet == null || _mainreport.ResultSet.Rows.Count == 0)
            {
                if (!_mainreport.AllowEmptyResultSet) throw new Exception("Error retrieving data from scheduled task run");
            }
        }

        private static void SetReportFilterValues(IFilterConditions filters, IReport report)
        {
            foreach (var filter in filters)
            {
                var reportfilter = report.FilterConditions[filter.ID];
                reportfilter.Values.Clear();
                reportfilter.Values.AddValues(filter.Values);
            }
        }

        public IBatchReportTask NewTask(IReport report)
        {
            return new BatchReportTask(_dataDictionary.Fields, _localizer, _contextFactory, _dataDictionary.Tables, _reports) { Report = report };
        }

        public ReportResult Email(CancellationToken ct)
        {
            SetupMainReport();
            return _mainreport.Email(ct);
        }

        public async Task<ReportResult> Export(CancellationToken ct)
        {
            SetupMainReport();
            return await ((IExportable)_mainreport).Export(ct);
        }

        public async Task<ReportResult> Export(Stream stream, CancellationToken ct)
        {
            SetupMainReport();
            return await ((IExportable)_mainreport).Export(stream, ct);
        }

        public ReportResult UploadExport(CancellationToken ct)
        {
            SetupMainReport();
            return _mainreport.UploadExport(ct);
        }

        protected override void CloneReportTypeSpecificProperties(ReportBase clone)
        {

        }
    }
}
