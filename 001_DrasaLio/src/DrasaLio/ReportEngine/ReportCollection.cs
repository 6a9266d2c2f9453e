/*
 * Keeps an in-memory set of reports in step with the Reports table of the database and with .sfx
 * files in the reports data folder, and filters reads through a per-user access check. On
 * construction it imports legacy .sfx files only when the table is empty. It then loads every
 * stored row into the collection, merges report formulas into the data dictionary, and copies the
 * table to disk once. New, CopyReport, Import and SaveReport wire each report to the shared
 * services, write it to the database and to a file, and notify report engine plugins before and
 * after. Access results are cached per user and report in AccessCache, which SaveReport empties.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using DrasaLio.Library;
using System.Reflection;
using DrasaLio.ExpressionEvaluator;
using DrasaLio.DataDictionary;
using DrasaLio.Security;
using DrasaLio.ConfigurationManager;
using DrasaLio.Collections;
using System.Linq.Expressions;
using System.Collections;
using DrasaLio.Plugins;
using DrasaLio.Localization;
using DrasaLio.Licensing;
using System.Xml;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

namespace DrasaLio.ReportEngine
{
    /// <summary>
    /// The overrides below apply CanUserAccess on top of the base collection, so Count, CopyTo,
    /// Contains, the indexers, Where, Except and Any expose only reports the current user may see.
    /// Lookups by Guid go to the base keyed collection.
    /// </summary>
    public class ReportCollection : BaseKeyedCollection<IReportBase>, IReportCollection
    {
        /// <summary>
        /// These services are handed to every report through SetReferences. They are assigned once
        /// in the constructor and shared by all reports.
        /// </summary>
        private readonly ITemplateCollection _templates;
        private readonly ITagCollection _tags;
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the report currently being evaluated in GetReportsForTag. It is overwritten for
        /// each report and keeps the last one afterwards.
        /// </summary>
        private IReportBase Report;
        /// <summary>
        /// The extension is stored without the dot. It is used as "*." + ReportExtension for folder
        /// scans and with Path.ChangeExtension for random names.
        /// </summary>
        public const string ReportExtension = "sfx";
        private readonly ISecurity _security = null;
        private readonly IDataDictionary _dataDictionary = null;
        private readonly ILocalizer _localizer = null;
        private readonly IPluginRepository _plugins = null;
        private readonly IProjectSettings _projsettings = null;
        private readonly IApplicationSettings _appsettings = null;
        private readonly IUserSettingsCollection _users = null;
        private readonly ILicenseManager _licenseManager = null;
        private readonly IReportEngine _reportEngine = null;
        /// <summary>
        /// Creates short-lived EF Core contexts. Each method that touches the Reports table opens
        /// and disposes its own context, so no context is shared between calls.
        /// </summary>
        private readonly IDbContextFactory<DrasaLioAppContext> _contextFactory;

        /// <summary>
        /// This factory is separate from _contextFactory. It is passed to reports and to
        /// EvaluatorFactory for tag expressions, and is not used for the Reports table here.
        /// </summary>
        public IContextFactory ContextFactory { get; set; }

        /// <summary>
        /// Gives an item every shared service plus this collection as its owner. Report and
        /// ReportBase each have their own SetReferences, hence the type test. LoadReport calls this
        /// before item.Load, so the references exist while the XML is read.
        /// </summary>
        protected override void SetItemProperties(IReportBase item)
        {
            if (item is Report)
            {
                ((Report)item).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
            }
            else
            {
                ((ReportBase)item).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
            }
        }
        /// <summary>
        /// Renames the item only when some row already holds its name under a different ID; a row
        /// with the same name and ID is the report itself. The rename is checked against every name
        /// in the table, not just the clashing one.
        /// </summary>
        private void HandleDuplicateName(StoredReport item)
        {
            // This context is opened independently of the one SaveReport holds, so it sees only
            // rows already saved.
            using (var context = _contextFactory.CreateDbContext())
            {

                var report = context.Reports.FirstOrDefault(x => x.Name == item.Name);
                if (report != null && report.ID != item.ID && report.Name == item.Name)
                {
                    var names = new List<string>();
                    names = context.Reports.Select(x => x.Name).ToList();
                    this.CreateUniqueName(item, names);
                }
            }
        }
        /// <summary>
        /// Appends a rising number to the cleaned base name until the result is not in names.
        /// Example: "Sales.sfx" with "Sales.sfx" and "Sales 1.sfx" taken tries "Sales 1.sfx", then
        /// settles on "Sales 2.sfx".
        /// </summary>
        private void CreateUniqueName(StoredReport item, List<string> names)
        {
            var name = item.Name;
            var nameIdx = 1;
            // The base name drops the extension and goes through StringFunctions.ValidFileName, so
            // candidates are always rebuilt with ".sfx" whatever the original extension was.
            var baseName = StringFunctions.ValidFileName(Path.GetFileNameWithoutExtension(item.Name));
            while (names.Contains(name))
            {
                name = baseName + " " + nameIdx.ToString() + ".sfx";
                nameIdx++;
            }
            item.Name = name;
        }
        /// <summary>
        /// Enumerable.Any is called explicitly, so the check runs over the base enumeration. This
        /// class's own Any would skip reports the current user cannot access and could miss a
        /// clash.
        /// </summary>
        private void HandleDuplicateReport(IReportBase item)
        {
            //See if we need to change the report ID to make it unique
            if (Enumerable.Any(this, x => x.ID == item.ID))
            {
                // The permissions are captured before the ID changes. Each one is then added again
                // so it is recorded against the new ID.
                var permissions = item.Permissions.ToList();
                item.ID = Guid.NewGuid();
                //Add permissions against the new ID, otherwise user is locked out of the new report
                foreach (var perm in permissions)
                {
                    item.AddPermission(perm);
                }
            }
        }

        #region Editable Status
        /// <summary>
        /// Exposes the live list. Callers reading it do not take the lock used by EditReport and
        /// DoneEditingReport.
        /// </summary>
        public List<IReportBase> ReportsBeingEdited => _reportsBeingEdited;
        private readonly List<IReportBase> _reportsBeingEdited = new List<IReportBase>();
        /// <summary>
        /// Acts as an edit claim. The first caller gets true and the report is added to the list;
        /// later callers get false until DoneEditingReport removes it. Matching uses List.Contains,
        /// so it follows the report type's Equals.
        /// </summary>
        public bool EditReport(IReportBase report)
        {
            bool CanEdit = false;
            lock (_reportsBeingEdited)
            {
                if (!_reportsBeingEdited.Contains(report))
                {
                    _reportsBeingEdited.Add(report);
                    CanEdit = true;
                }
            }
            return CanEdit;
        }

        /// <summary>
        /// Releases a claim made by EditReport. A report that is not in the list is ignored.
        /// </summary>
        public void DoneEditingReport(IReportBase report)
        {
            lock (_reportsBeingEdited)
            {
                if (_reportsBeingEdited.Contains(report))
                {
                    _reportsBeingEdited.Remove(report);
                }
            }
        }
        #endregion
        /// <summary>
        /// The key is the current user name followed by the report ID string, and the value is the
        /// last CanUserAccess result for that pair. SaveReport clears it.
        /// </summary>
        public ConcurrentDictionary<string, bool> AccessCache { get; set; } = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// The order of steps matters. Legacy files go into the table first, LoadReports then reads
        /// the table into the collection, and only after that is the table copied to disk.
        /// </summary>
        public ReportCollection(IDataDictionary dataDictionary, ISecurity security,
             ILocalizer localizer, IPluginRepository plugins, ITemplateCollection templates,
             ITagCollection tags, IContextFactory context, ILogger logger,
             IProjectSettings projsettings, IApplicationSettings appsettings, ILicenseManager licenseManager,
             IReportEngine reportEngine, IUserSettingsCollection users, IDbContextFactory<DrasaLioAppContext> contextFactory)
        {
            _licenseManager = licenseManager;
            _reportEngine = reportEngine;
            _templates = templates;
            _tags = tags;
            // Gives the tag collection a back-reference to this collection before any report is
            // loaded.
            _tags.Reports = this;
            _security = security;
            _dataDictionary = dataDictionary;
            _localizer = localizer;
            _plugins = plugins;
            _projsettings = projsettings;
            _appsettings = appsettings;
            _users = users;
            this.ContextFactory = context;
            _logger = logger;
            _contextFactory = contextFactory;
            // This is set before LoadReports, so the inherited setting already applies when stored
            // reports are added.
            _allowDuplicateNames = true;
            // Registers the code page encodings, which .NET Core does not provide by default,
            // before any report text is read.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            ImportLegacyReports();
            LoadReports();
            SetupReportDiskStorage();
        }

        // Ensure that stored report XML is always persisted in the report file persistance directory
        // To protect against data loss of some form - particularly in the case of cloud scenarios
        private void SetupReportDiskStorage()
        {
            // The marker file makes the disk copy a one-time job per folder. Once the marker
            // exists, later constructions skip the export.
            var storageTestFile = System.IO.Path.Combine(_appsettings.ReportsDataFolder, "storagesync.txt");
            try
            {
                if (!System.IO.Directory.Exists(_appsettings.ReportsDataFolder))
                {
                    System.IO.Directory.CreateDirectory(_appsettings.ReportsDataFolder);
                }
                if (!System.IO.File.Exists(storageTestFile))
                {
                    _logger?.InfoFormat("Backing up reports to {0}", _appsettings.ReportsDataFolder);

                    using (var context = _contextFactory.CreateDbContext())
                    {
                        // Every row in the table is written, whatever the current user's access,
                        // because this loop reads the database directly.
                        foreach (var report in context.Reports)
                        {
                            // Each row is written under its Name, so two rows with the same name
                            // end up in one file, and the last one written wins.
                            var storedReportName = report.Name;
                            var storedReportFilename = System.IO.Path.Combine(_appsettings.ReportsDataFolder, storedReportName);
                            _logger?.InfoFormat("Backing up report {0} to file {1}", report.Name, storedReportFilename);
                            System.IO.File.WriteAllText(storedReportFilename, report.ReportXml);
                        }
                    }
                    // The marker is written last. If any report write throws, no marker exists and
                    // the whole export runs again on the next construction.
                    System.IO.File.WriteAllText(storageTestFile, DateTime.Now.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a folder that cannot be written, is only logged, and
                // construction carries on.
                _logger?.Error("Unable to persist stored reports to disk.", ex);
            }
        }

        #region New Reports
        /// <summary>
        /// Builds an unsaved report of the requested type, with references, owner, an optional
        /// tenant and an optional data group. It is not added to the collection or stored; callers
        /// do that.
        /// </summary>
        public IReportBase New(ReportTypes reportType)
        {
            IReportBase report = null;
            switch (reportType)
            {
                // The four Report-based types get a template through SetTemplateForReport.
                // Dashboard and BatchReport take the ReportBase path and get no template.
                case ReportTypes.QuickReport:
                    report = new QuickReport();
                    (report as Report).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
                    SetTemplateForReport(report as IReport);
                    break;
                case ReportTypes.CrossTabReport:
                    report = new CrossTabReport();
                    (report as Report).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
                    SetTemplateForReport(report as IReport);
                    break;
                case ReportTypes.Label:
                    report = new LabelReport();
                    (report as Report).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
                    SetTemplateForReport(report as IReport);
                    break;
                case ReportTypes.Chart:
                    report = new ChartReport();
                    (report as Report).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
                    SetTemplateForReport(report as IReport);
                    break;
                case ReportTypes.Dashboard:
                    report = new Dashboard();
                    (report as ReportBase).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
                    break;
                case ReportTypes.BatchReport:
                    report = new BatchReport();
                    (report as ReportBase).SetReferences(_security, _localizer, _plugins, _templates, this, _tags, ContextFactory, _logger, _dataDictionary, _projsettings, _appsettings, _licenseManager, _reportEngine, _users);
                    break;
            }
            // DefaultDataGroup holds a GUID string. Guid.Parse throws FormatException on any other
            // non-blank text, and only IReport types receive a data group.
            var defaultDataGroup = _projsettings.DefaultDataGroup;
            if (!string.IsNullOrWhiteSpace(defaultDataGroup) && report is IReport)
            {
                (report as IReport).DataGroup = _dataDictionary.DataGroups[Guid.Parse(defaultDataGroup)];
            }
            // With tenants enabled, the report takes the user's first tenant. A user with no
            // tenants leaves the report's tenant unset.
            if (_projsettings.SupportTenants && _security.CurrentUser != null && _security.CurrentUser.Tenants.Count > 0)
            {
                report.Tenant = _security.CurrentUser.Tenants[0];
            }
            report.Owner = _security.CurrentUser.Name;
            // Plugins may adjust the new report. A plugin exception is logged and rethrown, so New
            // returns nothing and the caller sees the plugin's error.
            foreach (var plugin in _plugins.ReportEngine.Instances)
            {
                _logger?.InfoFormat("Calling ReportCreated method of plugin {0} for report {1}", plugin.Metadata.Name, report.Name);
                try
                {
                    plugin.Value.ReportCreated(report);
                }
                catch (Exception ex)
                {
                    _logger?.ErrorFormat("Plugin method threw exception: {0}", ex);
                    throw;
                }
            }
            return report;
        }

        /// <summary>
        /// Picks a template in three steps: the user's per-type default when it is set, then a
        /// named built-in template for the type, then the first template in the collection. Each
        /// step runs only while Template is still null.
        /// </summary>
        private void SetTemplateForReport(IReport report)
        {
            if (_security.CurrentUser != null && _users != null)
            {
                // User settings are looked up by the current user's name. A user with no settings
                // entry skips straight to the built-in fallbacks.
                var userSettings = _users[_security.CurrentUser.Name];
                if (userSettings != null)
                {
                    Guid? templateId = null;
                    if (report is QuickReport)
                    {
                        templateId = userSettings.DefaultQuickTemplate;
                    }
                    else if (report is CrossTabReport)
                    {
                        templateId = userSettings.DefaultCrossTabTemplate;
                    }
                    else if (report is ChartReport)
                    {
                        templateId = userSettings.DefaultChartTemplate;
                    }
                    else if (report is LabelReport)
                    {
                        templateId = userSettings.DefaultLabelTemplate;
                    }
                    // Guid.Empty means no default was chosen. A GUID with no matching template
                    // leaves Template as the indexer returned it, and the fallback below handles
                    // the case where that is null.
                    if (templateId.HasValue && templateId != Guid.Empty)
                    {
                        report.Template = _templates[templateId.Value];
                    }
                }
            }
            if (report.Template == null)
            {
                if (report is QuickReport)
                {
                    report.Template = _templates["Standard"];
                }
                else if (report is CrossTabReport)
                {
                    report.Template = _templates["CrossTab Standard"];
                }
                else if (report is ChartReport)
                {
                    // Charts try their own template first, then fall back to "Standard".
                    report.Template = _templates["Standard Chart"];
                    if (report.Template == null)
                    {
                        report.Template = _templates["Standard"];
                    }
                }
                else if (report is LabelReport)
                {
                    report.Template = _templates["Standard"];
                }
                // As a last resort the report takes the first template, if the collection has any;
                // with none, Template stays null.
                if (report.Template == null && _templates.Count > 0)
                {
                    report.Template = _templates[0];
                }
            }
        }
        #endregion

        #region Load Reports
        /// <summary>
        /// Imports .sfx files into the database only when the Reports table is empty and the top
        /// level of the data folder holds at least one .sfx file. Subfolders are then walked as
        /// well. Elapsed time is logged in ms in every case.
        /// </summary>
        private void ImportLegacyReports()
        {
            var sw = new Diagnostics();
            sw.Start();
            using (var context = _contextFactory.CreateDbContext())
            {
                if (Directory.Exists(_appsettings.ReportsDataFolder))
                {
                    var reportFiles = System.IO.Directory.GetFiles(_appsettings.ReportsDataFolder, "*." + ReportExtension);
                    if (!context.Reports.Any() && reportFiles.Any())
                    {
                        LoadLegacyFolders(_appsettings.ReportsDataFolder); //If the repository is completely empty, it must be legacy based
                    }
                }
            }
            sw.End();
            _logger?.InfoFormat("Reports imported in {0} ms", sw.ElapsedTime);

        }
        /// <summary>
        /// Every row becomes a report. A row that fails to load is logged and skipped, so one bad
        /// report does not stop the rest. Formulas are loaded only after all reports are in.
        /// </summary>
        private void LoadReports()
        {
            using (var context = _contextFactory.CreateDbContext())
            {
                // Rows are read straight from the table, so every stored report is added
                // regardless of who the current user is.
                foreach (var storedReport in context.Reports)
                {
                    try
                    {
                        IReportBase item = LoadReport(storedReport);
                        this.Add(item);
                    }
                    catch (Exception ex)
                    {
                        _logger?.Error("Error loading report " + storedReport.Name, ex);
                    }
                }
            }
            LoadFormulas();
        }

        /// <summary>
        /// Merges each report's formulas into the data dictionary fields. A formula replaces a
        /// field with the same ID when that field is older, is added when no field has that ID, and
        /// is otherwise ignored. Example: a field updated at 10:00 is replaced by a formula whose
        /// Updated converts to 10:30 local time.
        /// </summary>
        private void LoadFormulas()
        {
            //Load Formulas after loading all the reports
            //This is now common to both loading legacy reports from disk and reports from the database
            foreach (var report in this.Select(x => x as IReport).Where(x => x != null))
            {
                if (report != null && report.Formulas != null && report.Formulas.Count > 0)
                {
                    foreach (var formula in report.Formulas)
                    {
                        Field formField = _dataDictionary.Fields[formula.ID];
                        try
                        {
                            // The formula's time is converted to local before comparing, so the
                            // dictionary's Updated value is treated as local time.
                            if (formField != null && formField.Updated < formula.Updated.ToLocalTime())
                            {
                                //Changes have been made to the formula from the report designer.
                                _dataDictionary.Fields.Remove(formField);
                                _dataDictionary.Fields.Add(formula);
                                _dataDictionary.Fields.SaveItem(formula);
                            }
                            else
                            {
                                if (formField == null)
                                {
                                    // A newly added formula field takes the current user's first
                                    // tenant when there is one.
                                    if (_security != null)
                                    {
                                        if (_security.CurrentUser != null)
                                        {
                                            if (_security.CurrentUser.Tenants.Count > 0)
                                            {
                                                formula.Tenant = _security.CurrentUser.Tenants[0];
                                            }
                                        }
                                    }
                                    _dataDictionary.Fields.Add(formula);
                                    _dataDictionary.Fields.SaveItem(formula);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged per formula, and the loop continues with the next
                            // one.
                            _logger?.ErrorFormat("Error adding formula to data dictionary:\r\n{0}", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Empties the collection and reads the table again. AccessCache is left as it is.
        /// </summary>
        public void ReloadReports()
        {
            _logger?.Info("Reloading reports");
            this.Clear();
            LoadReports();
        }
        /// <summary>
        /// A null item yields false here, whereas CanUserAccess on its own returns true for null.
        /// </summary>
        public bool UserHasAccess(IReportBase item)
        {
            if (item == null)
            {
                //We don't know which report, and whether the user has access to it, so return false
                return false;
            }
            else
            {
                return CanUserAccess(item);
            }
        }
        /// <summary>
        /// Walks depth-first: every subfolder is handled before the files of the folder itself.
        /// </summary>
        private void LoadLegacyFolders(string folder)
        {
            var folders = Directory.GetDirectories(folder);
            foreach (var childFolder in folders)
            {
                LoadLegacyFolders(childFolder);
            }
            LoadLegacyReportsInFolder(folder);
        }

        private void LoadLegacyReportsInFolder(string folder)
        {
            var reportFiles = System.IO.Directory.GetFiles(folder, "*." + ReportExtension);
            foreach (var reportFile in reportFiles)
            {
                try
                {
                    System.Console.WriteLine("Loading report " + reportFile);
                    this.LoadLegacyReport(reportFile);
                }
                catch (Exception ex)
                {
                    // An AggregateException leaves the loop with its first inner exception, which
                    // stops the rest of the import. Other failures are logged and the next file is
                    // tried; from LoadLegacyReport these are only ArgumentException and
                    // InvalidOperationException.
                    if (ex is AggregateException)
                    {
                        throw ((AggregateException)ex).InnerExceptions.FirstOrDefault();
                    }
                    _logger?.ErrorFormat("Adding report {0} failed . This usually means a report with ID already exists in the collection.", ex, reportFile);
                }
            }
        }

        /// <summary>
        /// Reads a file into a StoredReport and writes it to the table in its own context. XML that
        /// is empty or whitespace is skipped without error.
        /// </summary>
        private void LoadLegacyReport(string fileName)
        {
            try
            {
                var storedReport = GetStoredReportFromFile(fileName);
                using (var context = _contextFactory.CreateDbContext())
                {
                    if (!string.IsNullOrWhiteSpace(storedReport.ReportXml))
                    {
                        context.Update(storedReport);
                        context.SaveChanges();
                    }
                }
            }
            catch (ArgumentException)
            {
                // ArgumentException and InvalidOperationException are passed up to the folder
                // loop, which logs them. Every other exception is logged here.
                throw;
            }
            catch (InvalidOperationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger?.Error("Error loading report " + fileName, ex);
            }
        }
        /// <summary>
        /// The stored name is the file name with extension and without folder. File read errors
        /// propagate. The ID comes from /report/id; if the XML does not parse, the node is missing
        /// or the text is not a GUID, the ID keeps the value the new StoredReport gave it.
        /// </summary>
        private StoredReport GetStoredReportFromFile(string fileName)
        {
            StoredReport storedReport = new StoredReport();
            storedReport.Name = System.IO.Path.GetFileName(fileName);
            storedReport.ReportXml = System.IO.File.ReadAllText(fileName);
            try
            {
                System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                xml.LoadXml(storedReport.ReportXml);
                storedReport.ID = Guid.Parse(xml.SelectSingleNode("/report/id").InnerText);
            }
            catch (Exception)
            {
                //Just use the default ID if something goes wrong.
            }
            return storedReport;
        }
        /// <summary>
        /// Creates a report of the class named by /report/type and fills it from the XML. The
        /// result is not added to the collection here.
        /// </summary>
        public IReportBase LoadReport(StoredReport storedReport)
        {
            IReportBase item;
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(storedReport.ReportXml);
            // A document without a root report element is rejected with ArgumentException after
            // logging.
            var reportnode = xmlDoc.SelectSingleNode("report");
            if (reportnode != null)
            {
                var reporttype = reportnode.SelectSingleNode("type").InnerText;
                // The type text is turned into a full class name by
                // ObjectFunctions.GetFullClassName. Type.GetType returns null for an unknown name,
                // which falls into the invalid-type branch.
                var type = System.Type.GetType(ObjectFunctions.GetFullClassName(reporttype, this.GetType()));
                if (type == typeof(QuickReport))
                {
                    item = new QuickReport();
                }
                else if (type == typeof(CrossTabReport))
                {
                    item = new CrossTabReport();
                }
                else if (type == typeof(LabelReport))
                {
                    item = new LabelReport();
                }
                else if (type == typeof(ChartReport))
                {
                    item = new ChartReport();
                }
                else if (type == typeof(Dashboard))
                {
                    item = new Dashboard();
                }
                else if (type == typeof(BatchReport))
                {
                    item = new BatchReport();
                }
                else
                {
                    _logger?.ErrorFormat("Error loading report {0}: {1} is not a valid report type", storedReport.Name, reporttype);
                    throw new InvalidOperationException(reporttype + " is not a valid report type.");
                }
                // References are set before Load so the report can use the shared services while
                // it reads its XML.
                this.SetItemProperties(item);
                try
                {
                    // A failing Load is only logged. The partly loaded report is still returned,
                    // and LoadReports and Import add it.
                    item.Load(xmlDoc);
                }
                catch (Exception ex)
                {
                    _logger?.Error("A deserialization occurred when loading report: " + storedReport.Name, ex);
                }
            }
            else
            {
                _logger?.ErrorFormat("Error loading report {0}: invalid format", storedReport.Name);
                throw new ArgumentException("Invalid report format");
            }
            return item;
        }
        #endregion
        #region Copy, Delete and Save Reports
        /// <summary>
        /// Copies the report, resets export options on IReport copies, adds the copy and saves it.
        /// SaveReport then requires CanSave and runs the save plugins.
        /// </summary>
        public IReportBase CopyReport(IReportBase report, string name)
        {
            var newReport = report.Copy(name);
            if (newReport is IReport)
            {
                ((IReport)newReport).ExportOptions = new ReportExportOptions();
            }
            // While Loading is true, CanUserAccess returns true for the copy without checking or
            // caching.
            newReport.Loading = true;
            this.Add(newReport);
            newReport.Loading = false;
            this.SaveReport(newReport);
            return newReport;
        }

        /// <summary>
        /// Selects reports for a tag in one of four ways. A null tag gives reports with no tags,
        /// and the expression "true" gives all reports. Any other non-blank expression is evaluated
        /// for each report, and a blank expression gives the reports whose Tags contain the tag.
        /// Nulls are then dropped and the result is sorted by Name.
        /// </summary>
        public List<IReportBase> GetReportsForTag(ITag tag)
        {
            List<IReportBase> reports = new List<IReportBase>();
            if (tag == null)
            {
                // this.Where is the instance method of this class, so these two branches return
                // only reports the current user can access.
                reports.AddRange(this.Where(r => r.Tags.Count == 0));
            }
            else if (tag.Expression == "true")
            {
                reports.AddRange(this.Where(r => true));
            }
            else if (!string.IsNullOrWhiteSpace(tag.Expression))
            {
                EvaluatorFactory<bool> factory = new EvaluatorFactory<bool>(this.ContextFactory);
                IEvaluator<bool> evaluator = null;
                bool evalEachTime = true;
                // An expression that mentions "REPORT." in any letter case gets one evaluator
                // built on the collection. Otherwise a new evaluator is built for each report,
                // with that report as its context.
                if (tag.Expression.ToUpper().Contains("REPORT."))
                {
                    evaluator = factory.GetEvaluator(this);
                    evalEachTime = false; //No Report context available
                }
                foreach (IReportBase report in this)
                {
                    if (evalEachTime)
                    {
                        evaluator = factory.GetEvaluator(report);
                    }
                    //Don't like using a class level variable, but is only way that I could find to allow access to the report in the options dialog 
                    Report = report;
                    bool blnResult = false;
                    // A single invalid evaluation aborts the whole query. The error is logged and
                    // an empty list is returned, not a partial one.
                    try
                    {
                        blnResult = evaluator.Evaluate(tag.Expression);
                    }
                    catch (Exception)
                    {
                        _logger?.ErrorFormat("The expression for tag {0} ({1}) is invalid", tag.Name, tag.Expression);
                        return new List<IReportBase>();
                    }
                    if (blnResult)
                    {
                        reports.Add(report);
                    }
                }
            }
            else
            {
                // Membership is decided by the report's Tags.Contains for this tag.
                var col = new List<IReportBase>();
                foreach (IReportBase r in this)
                {
                    if (r.Tags.Contains(tag))
                    {
                        col.Add(r);
                    }
                }
                reports.AddRange(col);
            }

            reports = reports.Where(r => r != null).ToList();
            reports = reports.OrderBy(r => r.Name).ToList();
            return reports;
        }

        /// <summary>
        /// Serialises Remove calls, so the checks, database delete and collection removal for one
        /// report do not interleave with another delete.
        /// </summary>
        private object _deleteLockObject = new object();
        /// <summary>
        /// Runs in this order: protection check, full-rights check, BeforeReportDeleted plugins,
        /// database row delete, collection removal, link and permission cleanup, then
        /// AfterReportDeleted with the removal result.
        /// </summary>
        public override bool Remove(IReportBase item)
        {

            lock (_deleteLockObject)
            {
                //Defense-in-depth: this method is reached directly, bypassing IReportBase.CanDelete()
                //and DrasaLio.Actions.DeleteReport's EditableIDs check, so a standalone caller
                //that removes a report pinned by a scheduled job would otherwise be allowed through.
                if (item.IsProtected())
                {
                    throw new InvalidOperationException(I18N.Localize("ReportProtectedCannotDelete", "This report cannot be deleted because it is a component of a data integration pipeline. Modify the data integration first."));
                }
                //This must be checked separately from any GUI or action, since reports can be deleted through code
                if (this._security.GetCurrentUserAccess(item.Permissions) != AccessRights.Full)
                {
                    // Anything short of AccessRights.Full, including read or edit rights, blocks
                    // the delete with an exception.
                    throw new System.InvalidOperationException("The user does not have sufficient rights to remove the report.");
                }
                // A plugin that returns false stops the delete, and Remove returns false with
                // nothing changed. A plugin that throws aborts the delete, and its exception
                // propagates.
                if (_plugins.ReportEngine.Instances.Count > 0)
                {
                    foreach (var plugin in _plugins.ReportEngine.Instances)
                    {
                        _logger?.InfoFormat("Calling BeforeReportDeleted method of plugin {0} for report {1}", plugin.Metadata.Name, item.Name);
                        try
                        {
                            var blnContinue = plugin.Value.BeforeReportDeleted(item);
                            _logger?.InfoFormat("Plugin BeforeReportDeleted returned {0}", blnContinue);
                            if (!blnContinue)
                            {
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger?.ErrorFormat("Plugin method threw exception: {0}", ex);
                            throw;
                        }
                    }
                }
                //Get the form, if any for this report
                using (var context = _contextFactory.CreateDbContext())
                {

                    // The database row is removed before base.Remove, so the row is gone even when
                    // the collection removal returns false.
                    var report = context.Reports.FirstOrDefault(x => x.ID == item.ID);
                    context.Reports.Remove(report);
                    context.SaveChanges();
                }

                // Cleanup runs only when the report was actually in the collection. The
                // linked-report scan uses this class's Where, so it covers only QuickReports the
                // current user can access. Each changed report is saved, which needs save rights.
                bool blnReturn = base.Remove(item);
                if (blnReturn)
                {
                    //Check if any other reports use this one as a linked report & remove
                    foreach (var r in this.Where(r => r is QuickReport && ((QuickReport)r).LinkedReports.Any(l => l.Report == item)).Cast<QuickReport>())
                    {
                        foreach (var l in r.LinkedReports.Where(l => l.Report == item || l.Report == item).ToList())
                        {
                            r.LinkedReports.Remove(l);
                        }
                        this.SaveReport(r);
                    }
                    //Remove the report from security
                    foreach (var perm in item.Permissions)
                    {
                        item.RemovePermission(perm);
                    }
                }
                if (_plugins.ReportEngine.Instances.Count > 0)
                {
                    foreach (var plugin in _plugins.ReportEngine.Instances)
                    {
                        _logger?.InfoFormat("Calling AfterReportDeleted method of plugin {0}", plugin.Metadata.Name);
                        try
                        {
                            // Plugins are told whether the collection removal succeeded.
                            plugin.Value.AfterReportDeleted(item, blnReturn);
                            _logger?.Info("Plugin AfterReportDeleted finished");

                        }
                        catch (Exception ex)
                        {
                            _logger?.ErrorFormat("Plugin method threw exception: {0}", ex);
                            throw;
                        }
                    }
                }
                return blnReturn;
            }
        }

        /// <summary>
        /// Writes the report to its database row and to a file in the reports data folder, with
        /// BeforeReportSaved and AfterReportSaved plugins around it. The CanSave check and the
        /// Before plugins run only when _security is set. An exception is thrown when CanSave is
        /// false.
        /// </summary>
        public IReportBase SaveReport(IReportBase report)
        {
            if (_security != null)
            {
                if (!report.CanSave())
                {
                    throw new System.InvalidOperationException("The user does not have sufficient rights to save the report.");
                }
                if (_plugins.ReportEngine.Instances.Count > 0)
                {
                    foreach (var plugin in _plugins.ReportEngine.Instances)
                    {
                        _logger?.InfoFormat("Calling BeforeReportSaved method of plugin {0}", plugin.Metadata.Name);
                        try
                        {
                            plugin.Value.BeforeReportSaved(report);
                            _logger?.Info("Plugin BeforeReportSaved finished");

                        }
                        catch (Exception ex)
                        {
                            _logger?.ErrorFormat("Plugin method threw exception: {0}", ex);
                            throw;
                        }
                    }
                }
            }
            using (var context = _contextFactory.CreateDbContext())
            {

                // CreatedAt is set only for a report that has no row yet. ModifiedAt and
                // ModifiedBy are set on every save.
                if (context.Reports.Any(x => x.ID == report.ID) == false)
                {
                    report.CreatedAt = DateTime.Now;
                }
                report.ModifiedAt = DateTime.Now;
                report.ModifiedBy = _security.CurrentUser.Name;
                var res = new StoredReport();
                // FileName becomes the row name. A report without one gets a random file name with
                // its extension changed to .sfx.
                res.Name = report.FileName;
                if (string.IsNullOrEmpty(res.Name))
                {
                    res.Name = Path.ChangeExtension(Path.GetRandomFileName(), ReportExtension);
                }
                // An existing row is reused as the tracked entity, so Update modifies it rather
                // than inserting a new one. Its name is refreshed from FileName.
                if (context.Reports.Any(x => x.ID == report.ID) == true)
                {
                    res = context.Reports.FirstOrDefault(x => x.ID == report.ID);
                    res.Name = report.FileName;
                }
                res.ID = report.ID;
                // The XML comes from the report's own ToStoredReport; only that text is copied
                // into the row.
                res.ReportXml = report.ToStoredReport().ReportXml;
                // May rename res so that no other row shares its name. The file below is written
                // under the final name.
                this.HandleDuplicateName(res);
                context.Update(res);
                context.SaveChanges();
                // Copies the saved XML to disk under the row name, matching the files written by
                // SetupReportDiskStorage.
                report.SaveToFile(Path.Combine(_appsettings.ReportsDataFolder, res.Name));
            }
            var item = report as ReportBase;
            if (item != null)
            {
                // Records the permissions as they stood at this save on the ReportBase.
                item._storedPermissions = report.Permissions.ToList();
            }
            if (_plugins.ReportEngine.Instances.Count > 0)
            {
                foreach (var plugin in _plugins.ReportEngine.Instances)
                {
                    _logger?.InfoFormat("Calling AfterReportSaved method of plugin {0}", plugin.Metadata.Name);
                    try
                    {
                        plugin.Value.AfterReportSaved(report);
                        _logger?.Info("Plugin AfterReportSaved finished");

                    }
                    catch (Exception ex)
                    {
                        _logger?.ErrorFormat("Plugin method threw exception: {0}", ex);
                        throw;
                    }
                }
            }
            // Saved permissions can change who may see this report, so every cached access result
            // is dropped.
            AccessCache.Clear();
            return report;
        }

        /// <summary>
        /// Reads a .sfx file, builds the report and merges its formulas into the data dictionary as
        /// LoadFormulas does. It gives the report a fresh ID if the ID is taken, sets the tenant
        /// and filters tags for the current user, then adds and saves it. SaveReport may also
        /// rename it if the name is taken.
        /// </summary>
        public IReportBase Import(string fileName)
        {
            var storedReport = this.GetStoredReportFromFile(fileName);
            var item = this.LoadReport(storedReport);
            if (item is IReport)
            {
                var rep = item as IReport;
                if (rep.Formulas != null && rep.Formulas.Count > 0)
                {
                    foreach (var formula in rep.Formulas)
                    {
                        Field formField = _dataDictionary.Fields[formula.ID];
                        try
                        {
                            if (formField != null && formField.Updated < formula.Updated.ToLocalTime())
                            {
                                //Changes have been made to the formula from the report designer.
                                _dataDictionary.Fields.Remove(formField);
                                _dataDictionary.Fields.Add(formula);
                                _dataDictionary.Fields.SaveItem(formula);
                            }
                            else
                            {
                                if (formField == null)
                                {
                                    if (_security.CurrentUser != null)
                                    {
                                        if (_security.CurrentUser.Tenants.Count > 0)
                                        {
                                            formula.Tenant = _security.CurrentUser.Tenants[0];
                                        }
                                    }
                                    _dataDictionary.Fields.Add(formula);
                                    _dataDictionary.Fields.SaveItem(formula);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger?.ErrorFormat("Error adding formula to data dictionary:\r\n{0}", ex);
                        }
                    }
                }
            }
            // This runs before Add and SaveReport, so any new ID is the one that gets stored.
            HandleDuplicateReport(item);
            //Checks for tag vs tenant issue:
            //When a report is imported, need to add TenantTags based on the tenant chosen in the report designer, not the TenantTags in the imported report
            if (_security.CurrentUser != null)
            {
                if (_security.CurrentUser.Tenants.Count > 0)
                {
                    // The imported report takes the importing user's first tenant, replacing
                    // whatever tenant the file carried.
                    item.Tenant = _security.CurrentUser.Tenants[0];
                    if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                    {
                        // Non-administrators keep only tags with no tenant or with one of their
                        // own tenants. Administrators keep all imported tags.
                        var tags = item.Tags.Where(x => x.Tenant == null || _security.CurrentUser.Tenants.Select(a => a.ID).ToList().Contains(x.Tenant.ID)).ToList();
                        item.Tags.Clear();
                        foreach (ITag tag in tags)
                        {
                            item.Tags.Add(tag);
                        }
                    }
                }
            }
            this.Add(item);
            this.SaveReport(item);
            return item;
        }
        #endregion

        #region Access to Collection Items
        /// <summary>
        /// Returns true for null, for a report still Loading, and when there is no security
        /// service. Otherwise it returns false when there is no user. For non-administrators it
        /// uses a cached answer when one exists, or else runs the checks below in order. Plugins
        /// run for everyone who passes, and the result is cached. Administrators' results are
        /// written to the cache but never read from it.
        /// </summary>
        private bool CanUserAccess(IReportBase item)
        {
            bool blnCanUserAccess = true;
            if (item != null)
            {
                if (!item.Loading && _security != null)
                {
                    if (_security.CurrentUser == null)
                    {
                        return false;
                    }
                    if (!_security.CurrentUser.IsInRole(_security.AdministratorRole))
                    {
                        bool blnCanAccess;
                        // The key example: user "ann" and report ID g give "ann" immediately
                        // followed by g's string form, with no separator.
                        if (AccessCache.TryGetValue(_security.CurrentUser.Name + item.ID.ToString(), out blnCanAccess))
                        {
                            return blnCanAccess;
                        }
                        ObservableCollection<Permission> Permissions = new ObservableCollection<Permission>(item.Permissions);
                        // Passes when the user owns the report, the report has no permissions at
                        // all, or the security service grants any right other than None.
                        blnCanUserAccess = _security.CurrentUser != null && (_security.CurrentUser.Name == item.Owner || item.Permissions.Count == 0 || _security.GetCurrentUserAccess(Permissions) != AccessRights.None);
                        if (blnCanUserAccess)
                        {
                            if (item is IReport)
                            {
                                IReport rpt = item as IReport;
                                // A report with a data group requires access to that group; a
                                // report without one passes.
                                blnCanUserAccess = rpt.DataGroup == null || rpt.DataGroup.CanUserAccess();
                            }
                        }
                        // The tenant check applies only when both the user and the report have
                        // tenants. The user must then hold the report's tenant, matched by ID.
                        if (blnCanUserAccess && _security.CurrentUser != null && _security.CurrentUser.Tenants.Count > 0 && item.Tenant != null)
                        {
                            blnCanUserAccess = _security.CurrentUser.Tenants.Exists(x => x.ID == item.Tenant.ID);
                        }
                        if (blnCanUserAccess)
                        {
                            // With AllowAccessToReportsWhenNoAccessToFields off and roles in use
                            // on fields or tables, every field must resolve in the data
                            // dictionary. In addition, each table that has data groups must have
                            // at least one group the user can access.
                            if (_projsettings.AllowAccessToReportsWhenNoAccessToFields == false)
                            {
                                if (_dataDictionary.Fields.UsingRoles || _dataDictionary.Tables.UsingRoles)
                                {
                                    if (item is IReport)
                                    {
                                        var fields = (item as IReport).GetFields();
                                        // Access is denied if any field's Field or Table is null,
                                        // or if the dictionary returns null for its ID under the
                                        // current user.
                                        blnCanUserAccess = !fields.Any(f => f.Field == null || _dataDictionary.Fields[f.Field.ID] == null || f.Field.Table == null || _dataDictionary.Tables[f.Field.Table.ID] == null);
                                        if (blnCanUserAccess)
                                        {
                                            // processed ensures each table is checked once, and
                                            // accessed memoises CanUserAccess per data group
                                            // across tables. Example: for table A with groups G1
                                            // and G2 where the user may use only G2, G1 fails, G2
                                            // succeeds and A passes. A table with no data groups
                                            // is not checked.
                                            List<Guid> processed = new List<Guid>();
                                            Dictionary<Guid, bool> accessed = new Dictionary<Guid, bool>();

                                            foreach (IReportField field in fields)
                                            {
                                                if (field.Field.Table.DataGroups.Count > 0 && !processed.Contains(field.Field.Table.ID))
                                                {
                                                    //This may give back a false positive if user had access to another table (and that Table has the same data group)
                                                    //However it will likely give back a correct answer mostly of the time
                                                    //Better to have this check in place than not
                                                    processed.Add(field.Field.Table.ID);
                                                    bool success = false;
                                                    foreach (var dataGroup in field.Field.Table.DataGroups)
                                                    {
                                                        if (!accessed.ContainsKey(dataGroup.ID))
                                                        {
                                                            accessed.Add(dataGroup.ID, dataGroup.CanUserAccess());
                                                        }
                                                        if (accessed[dataGroup.ID]==true)
                                                        {
                                                            success = true;
                                                            break;
                                                        }
                                                    }
                                                    if (success == false)
                                                    {
                                                        blnCanUserAccess = false;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Plugins are consulted only when every earlier check passed.
                    if (blnCanUserAccess && _plugins != null && _plugins.ReportEngine != null && _plugins.ReportEngine.Instances.Count > 0)
                    {
                        foreach (var plugin in _plugins.ReportEngine.Instances)
                        {
                            _logger?.InfoFormat("Calling CanUserAccessReport method of plugin {0} for report {1}", plugin.Metadata.Name, item.Name);
                            try
                            {
                                // Each plugin can only narrow the result. Once it is false, later
                                // plugins are not called, because the && short-circuits.
                                blnCanUserAccess = blnCanUserAccess && plugin.Value.CanUserAccessReport(item);
                                _logger?.InfoFormat("Plugin CanUserAccessReport returned {0}", blnCanUserAccess);
                            }
                            catch (Exception ex)
                            {
                                _logger?.ErrorFormat("Plugin method threw exception: {0}", ex);
                                throw;
                            }
                        }
                    }
                    // TryAdd leaves an existing entry for the key unchanged.
                    AccessCache.TryAdd(_security.CurrentUser.Name + item.ID.ToString(), blnCanUserAccess);
                }
            }
            return blnCanUserAccess;
        }

        /// <summary>
        /// Matches names case-insensitively by upper-casing both sides. Returns null when no report
        /// has the name or the user cannot access it.
        /// </summary>
        public IReportBase this[string name]
        {
            get
            {
                string upperName = name.ToUpper();
                var item = this.Where(r => r.Name.ToUpper() == upperName).FirstOrDefault();
                if (!CanUserAccess(item))
                {
                    item = null;
                }
                return item;
            }
        }
        /// <summary>
        /// The index is a position in the base collection, which includes reports the user cannot
        /// access; such positions yield null.
        /// </summary>
        public IReportBase this[int index]
        {
            get
            {
                var item = base[index];
                if (!CanUserAccess(item))
                {
                    item = null;
                }
                return item;
            }
        }
        /// <summary>
        /// Looks up the report by ID in the base collection and hides it when access is denied.
        /// </summary>
        public IReportBase this[Guid ID]
        {
            get
            {
                var item = base[ID];
                if (!CanUserAccess(item))
                {
                    item = null;
                }
                return item;
            }
        }

        /// <summary>
        /// The number of reports the current user can access: those CopyTo copies, so a copy (ToList) holds only them.
        /// </summary>
        public override int Count
        {
            get
            {
                // Runs CanUserAccess on every report, so each read costs one access check per
                // report, served from the cache for non-administrators.
                return Enumerable.Count(this, CanUserAccess);
            }
        }

        /// <summary>
        /// Writes only accessible reports, packed one after another from arrayIndex. The array
        /// needs Count free slots from that position.
        /// </summary>
        public override void CopyTo(IReportBase[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                if (CanUserAccess(item))
                {
                    array.SetValue(item, arrayIndex);
                    arrayIndex++;
                }
            }
        }

        /// <summary>
        /// A report that is in the collection still gives false when the current user cannot access
        /// it.
        /// </summary>
        public override bool Contains(IReportBase item)
        {
            bool blnResult = base.Contains(item);
            if (blnResult == true && CanUserAccess(item) == false)
            {
                blnResult = false;
            }
            return blnResult;
        }

        /// <summary>
        /// Calls made through a ReportCollection reference bind to this method instead of
        /// Enumerable.Where. this.ToList() goes through Count and CopyTo, and each match is checked
        /// for access again. The result is a materialised list, not a lazy sequence.
        /// </summary>
        public IEnumerable<IReportBase> Where(Func<IReportBase, bool> predicate)
        {
            var col = this.ToList();
            var recs = col.Where(predicate).ToList();
            IList<IReportBase> lst = new List<IReportBase>();
            foreach (var item in recs)
            {
                if (CanUserAccess(item))
                {
                    lst.Add(item);
                }
            }
            return lst;
        }

        /// <summary>
        /// Starts from the base enumeration of this collection, removes the items in col using
        /// default equality, then keeps only accessible reports.
        /// </summary>
        public IEnumerable<IReportBase> Except(IEnumerable<IReportBase> col)
        {
            IEnumerable<IReportBase> recs = this;
            recs = recs.Except(col);
            IList<IReportBase> lst = new List<IReportBase>();
            foreach (var item in recs)
            {
                if (CanUserAccess(item))
                {
                    lst.Add(item);
                }
            }
            return lst;
        }

        /// <summary>
        /// Uses the instance Where, so the result is true only when an accessible report matches.
        /// HandleDuplicateReport calls Enumerable.Any directly so it sees every report instead.
        /// </summary>
        public bool Any(Func<IReportBase, bool> predicate)
        {
            return this.Where(predicate).Any();
        }
        #endregion
    }
}
